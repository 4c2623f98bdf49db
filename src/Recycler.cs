/*
 * Runs a recycling station. At Awake it gathers the inventory ids whose labels mark them as
 * recyclable and counts every RecyclableItem in the scene by type. At Start it finds the two AC
 * global variables it reads and writes. EventManager inventory events record the selected item and
 * retexture newly picked-up recyclables, while container scripts call a Used*Item method to set
 * the pending type and then RecycleItem to accept or reject it. Update runs an animation state
 * machine keyed on _currentAnimation, and landing and leaving move the object and scale its shadow
 * with iTween.
 */
using System.Collections.Generic;
using UnityEngine;
using AC;

public class Recycler : MonoBehaviour
{
    /// <summary>
    /// Labels of AC global variables; Start scans the global list for them and stores their list
    /// positions in the index fields below.
    /// </summary>
    private const string _ALL_ITEMS_RECYCLED_AC_VAR = "AllItemsRecycled";
    private const string _RECYCLABLE_ITEMS_IN_INVENTORY_AC_VAR = "RecyclableItemsInInventory";

    /// <summary>
    /// Item labels that Awake treats as recyclable; Awake turns the matching definitions into ids,
    /// and every later check goes through IsRecyclableItem by id.
    /// </summary>
    private const string _BATTERY_RECYCLABLE_ITEM_LABEL = "Battery Item";
    private const string _GLASS_RECYCLABLE_ITEM_LABEL = "Glass Item";
    private const string _METALPLASTIC_RECYCLABLE_ITEM_LABEL = "Metal Plastic Item";
    private const string _PAPER_RECYCLABLE_ITEM_LABEL = "Paper Item";

    // Animations
    private const string _CHEERS_STATE = "Merchant_Cheers R";
    /// <summary>
    /// Animator state names. _currentAnimation always holds one of these or the cheers name above,
    /// and Update and RecycleItem switch on it, so each must match a state on layer 0 of the child
    /// Animator.
    /// </summary>
    private const string _FLY_TAKE_OFF_STATE = "Merchant_FlyTakeoff R";
    private const string _FLY_LOOP_STATE = "Merchant_FlyLoop R";
    private const string _FLY_LAND_STATE = "Merchant_FlyLand R";
    private const string _IDLE_STATE = "Merchant_Idle R";
    private const string _RECYCLE_START_STATE = "Merchant_RecycleStart R";
    private const string _RECYCLE_LOOP_STATE = "Merchant_RecycleLoop R";
    private const string _RECYCLE_STOP_STATE = "Merchant_RecycleStop R";

    /// <summary>
    /// Seconds the recycle loop runs before Update switches to the stop clip; only
    /// PlayRecycleLoopAnimation resets the countdown to this value.
    /// </summary>
    private const float _RECYCLE_ITEM_DURATION = 3f;
    private readonly Vector3 _DROP_ITEM_DISPLACEMENT = new Vector3(0f, -1f, 0f);

    /// <summary>
    /// Leave settings: the Oilrig and Shipyard scenes use the big pair (rise 150 units over 9 s),
    /// and every other scene uses the small pair (50 units over 3 s).
    /// </summary>
    private const float _SMALL_FLY_AND_LEAVE_DURATION = 3f;
    private const float _BIG_FLY_AND_LEAVE_DURATION = 9f;
    private const float _SMALL_LEAVE_HEIGHT = 50f;
    private const float _BIG_LEAVE_HEIGHT = 150f;

    /// <summary>
    /// Per-scene landing settings read by Land: descent distance, descent time, and the shadow's
    /// final scale before it is multiplied by the recycler's own x scale.
    /// </summary>
    private const float _CRUISE_LAND_DURATION = 8f;
    private const float _CRUISE_LAND_HEIGHT = 25f;
    private readonly Vector3 _CRUISE_SHADOW_SCALE = new Vector3(6.75f, 6.75f, 0f);

    private const float _WHALEBONEYARD_LAND_DURATION = 8f;
    private const float _WHALEBONEYARD_LAND_HEIGHT = 25f;
    private readonly Vector3 _WHALEBONEYARD_SHADOW_SCALE = new Vector3(6.75f, 6.75f, 0f);

    /// <summary>
    /// Example: with an x scale of 0.5 in the Oilrig scene, the shadow grows to (3.5, 2.5, 0) over
    /// 30 s while the object sinks 88 units.
    /// </summary>
    private const float _OILRIG_LAND_DURATION = 30f;
    private const float _OILRIG_LAND_HEIGHT = 88f;
    private readonly Vector3 _OILRIG_SHADOW_SCALE = new Vector3(7f, 5f, 0f);

    /// <summary>
    /// Water granted through WaterManager for each item dropped into its matching container.
    /// </summary>
    private const int _RECYCLE_ITEM_WATER_REWARD = 1;


    // Components
    public RecycleContainer batteryContainer;
    /// <summary>
    /// When an item of another type is dropped into a container, that container is asked to show
    /// its wrong-container dialog.
    /// </summary>
    public RecycleContainer glassContainer;
    public RecycleContainer metalPlasticsContainer;
    public RecycleContainer paperContainer;
    /// <summary>
    /// Update pins this object's position while landing or taking off, and iTween animates its
    /// scale.
    /// </summary>
    public GameObject shadow;
    /// <summary>
    /// Toggled only by EnableTalkingHotspot and DisableTalkingHotspot.
    /// </summary>
    public GameObject talkingHotspot;
    /// <summary>
    /// Parent of the WaterEffect components that make up the pool; if left unset, the pool is empty
    /// and recycling plays no effect.
    /// </summary>
    public GameObject waterParticles;
    /// <summary>
    /// Run from index 0 after each cheers clip finishes.
    /// </summary>
    public ActionList goodByeActionList;

    /// <summary>
    /// Every RecyclableItem found at Awake; its count is the total that AllItemsRecycled compares
    /// the recycled count against.
    /// </summary>
    private List<RecyclableItem> _allItems;
    /// <summary>
    /// Items still left per type, filled from _allItems at Awake and decremented on each correct
    /// drop; all four must reach zero.
    /// </summary>
    private Dictionary<EITEM_RECYCLE_TYPE, int> _levelRecyclableItems;

    /// <summary>
    /// Positions in GlobalVariables.GetAllVars(), set in Start; if a label is not found, the index
    /// stays 0 and the first global variable is used.
    /// </summary>
    private int _allItemsRecycledACVarIndex;
    private int _recyclableItemsInInventoryACVarIndex;
    private int _recycledItemsCount;
    private Animator _animator;

    // Animations
    private EITEM_RECYCLE_TYPE _currentRecyclingItemType;
    private EITEM_RECYCLE_TYPE _lastRecycledItemType;
    /// <summary>
    /// Name of the state last requested through a Play method. Update uses it to choose which
    /// finish check to run, rather than reading the Animator's state.
    /// </summary>
    private string _currentAnimation;
    /// <summary>
    /// Countdown for the recycle loop, decreased by Time.deltaTime only while the loop state is
    /// current.
    /// </summary>
    private float _recyclingItemTimeLeft;
    /// <summary>
    /// The x scale captured at Awake, used to size the shadow to match the recycler.
    /// </summary>
    private float _recyclerScale;
    /// <summary>
    /// While either flag is set, Update puts the shadow back at _shadowPosition every frame, so it
    /// stays where it was when the movement began.
    /// </summary>
    private bool _isLanding;
    private bool _isTakingOff;

    private List<int> _recyclableItemsACIds;
    /// <summary>
    /// Set when RecycleItem rejects an item; InventoryItemAdded then skips the next recyclable add
    /// event once and clears the flag.
    /// </summary>
    private bool _lastItemAddedWasRejected;
    /// <summary>
    /// Source of the sprite texture applied to the next recyclable item added to the inventory.
    /// </summary>
    private RecyclableItem _lastPickedUpItem;
    /// <summary>
    /// Looked up again whenever it is null and on every player change.
    /// </summary>
    private ShowInventoryAfterPickup _showItemPickup;
    private Vector3 _lastContainerHolePos;
    private Vector3 _shadowPosition;

    /// <summary>
    /// Menus are fetched by name, lazily, in ShowInventory and HideInventory; Update refreshes the
    /// recycle inventory only after it has been found.
    /// </summary>
    private Menu _recyclableInventory;
    private Menu _inventoryBagMenu;
    private Menu _recycleInventoryBagMenu;

    /// <summary>
    /// Pool of idle water effects; RecycleItem takes from the front and WaterEffectDone appends.
    /// </summary>
    private List<WaterEffect> _availableWaterEffects;


    #region Public Properties
    /// <summary>
    /// Set on every OnInventorySelect event; RecycleItem removes this item from the inventory,
    /// whichever container it is dropped into.
    /// </summary>
    public AC.InvItem LastSelectedItem { get; set; }
    /// <summary>
    /// Backed by an AC integer global so action lists can read it. It rises by 1 on each pickup and
    /// on each rejection, and falls by 1 on every RecycleItem call.
    /// </summary>
    public int RecyclableItemsInInventoryCount
    {
        get { return GlobalVariables.GetIntegerValue(_recyclableItemsInInventoryACVarIndex); }
        set { GlobalVariables.SetIntegerValue(_recyclableItemsInInventoryACVarIndex, value); }
    }
    #endregion


    #region Private methods

    private void Awake()
    {
        _isLanding = false;
        _isTakingOff = false;
        _lastItemAddedWasRejected = false;
        _recycledItemsCount = 0;
        _allItems = new List<RecyclableItem>(FindObjectsOfType<RecyclableItem>());
        _recyclableItemsACIds = new List<int>();
        // These are the inventory manager's item definitions, not the player's runtime items; only
        // definitions with one of the four recyclable labels contribute their id.
        List<InvItem> inventoryItems = KickStarter.inventoryManager.items;

        if (inventoryItems != null)
        {
            for (int i = 0; i < inventoryItems.Count; i++)
            {
                switch (inventoryItems[i].label)
                {
                    case _BATTERY_RECYCLABLE_ITEM_LABEL:
                        {
                            _recyclableItemsACIds.Add(inventoryItems[i].id);
                            break;
                        }
                    case _GLASS_RECYCLABLE_ITEM_LABEL:
                        {
                            _recyclableItemsACIds.Add(inventoryItems[i].id);
                            break;
                        }
                    case _METALPLASTIC_RECYCLABLE_ITEM_LABEL:
                        {
                            _recyclableItemsACIds.Add(inventoryItems[i].id);
                            break;
                        }
                    case _PAPER_RECYCLABLE_ITEM_LABEL:
                        {
                            _recyclableItemsACIds.Add(inventoryItems[i].id);
                            break;
                        }
                }
            }
        }

        // Starting all four types at zero means the increments below never meet a missing key, so
        // every item's recycleType must be one of these keys.
        _levelRecyclableItems = new Dictionary<EITEM_RECYCLE_TYPE, int>
        {
            { EITEM_RECYCLE_TYPE.BATTERY, 0 },
            { EITEM_RECYCLE_TYPE.GLASS, 0 },
            { EITEM_RECYCLE_TYPE.METAL_AND_PLASTIC, 0 },
            { EITEM_RECYCLE_TYPE.PAPER, 0 },
        };

        // Example: three paper and two glass items in the scene give PAPER 3, GLASS 2, and 0 for
        // the other two types.
        foreach (RecyclableItem item in _allItems)
            _levelRecyclableItems[item.recycleType]++;

        Debug.Log("TOTAL items: " + _allItems.Count + " | batery: " + _levelRecyclableItems[EITEM_RECYCLE_TYPE.BATTERY]
                                + " | glass: " + _levelRecyclableItems[EITEM_RECYCLE_TYPE.GLASS]
                                + " | metal & plastic: " + _levelRecyclableItems[EITEM_RECYCLE_TYPE.METAL_AND_PLASTIC]
                                + " | paper: " + _levelRecyclableItems[EITEM_RECYCLE_TYPE.PAPER]);

        _animator = GetComponentInChildren<Animator>();
        _showItemPickup = FindObjectOfType<ShowInventoryAfterPickup>();
        // These may still be null later; ShowInventory and HideInventory look them up again when
        // they are.
        _inventoryBagMenu = PlayerMenus.GetMenuWithName("InvIcon");
        _recycleInventoryBagMenu = PlayerMenus.GetMenuWithName("RecycleInvIcon");
        _recyclerScale = transform.localScale.x;
        // Without waterParticles the pool is an empty list rather than null, so the Count check in
        // RecycleItem stays valid.
        _availableWaterEffects = waterParticles != null ? new List<WaterEffect>(waterParticles.GetComponentsInChildren<WaterEffect>()) : new List<WaterEffect>();
    }

    private void Start()
    {
        // Runs after every Awake. If a label appears more than once, the last matching position
        // wins.
        List<GVar> globalVars = GlobalVariables.GetAllVars();

        if (globalVars != null)
        {
            for (int i = 0; i < globalVars.Count; i++)
            {
                if (globalVars[i].label == _ALL_ITEMS_RECYCLED_AC_VAR)
                    _allItemsRecycledACVarIndex = i;
                else if (globalVars[i].label == _RECYCLABLE_ITEMS_IN_INVENTORY_AC_VAR)
                    _recyclableItemsInInventoryACVarIndex = i;
            }
        }
        // Reset once the real index is known.
        RecyclableItemsInInventoryCount = 0;
        
        // Idle is the state from which RecycleItem starts the recycle sequence.
        PlayIdleAnimation();
    }

    /// <summary>
    /// Paired with OnDisable, so a disabled recycler receives no inventory or player events.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnInventoryAdd += InventoryItemAdded;
        EventManager.OnInventorySelect += InventoryItemSelected;
        EventManager.OnSetPlayer += ChangeInventoryComponent;
    }

    private void OnDisable()
    {
        EventManager.OnInventoryAdd -= InventoryItemAdded;
        EventManager.OnInventorySelect -= InventoryItemSelected;
        EventManager.OnSetPlayer -= ChangeInventoryComponent;
    }

    /// <summary>
    /// Each frame this refreshes the open recycle inventory and then advances the state machine.
    /// Start goes to loop, loop goes to stop when the timer ends, stop goes to cheers or idle,
    /// landing goes to idle, take-off goes to leave, and cheers goes to idle plus the goodbye list.
    /// A clip counts as finished once its normalized time passes 1 and no transition is running.
    /// </summary>
    private void Update()
    {
        if (_recyclableInventory != null)
        {
            _recyclableInventory.ResetVisibleElements();
        }
        switch (_currentAnimation)
        {
            case _RECYCLE_START_STATE:
                {
                    // Animator.Play takes effect on the Animator's next update, so until the
                    // requested state is reported, normalizedTime still belongs to the previous
                    // clip and must not trigger the next step.
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_RECYCLE_START_STATE))
                    {
                        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f
                            && !_animator.IsInTransition(0))
                        {
                            PlayRecycleLoopAnimation();
                        }
                    }
                    break;
                }
            case _RECYCLE_LOOP_STATE:
                {
                    // The loop length comes from this timer, not from the clip, so the loop clip
                    // repeats until the timer runs out.
                    _recyclingItemTimeLeft -= Time.deltaTime;

                    if (_recyclingItemTimeLeft <= 0f)
                    {
                        PlayRecycleStopAnimation();
                    }
                    break;
                }
            case _RECYCLE_STOP_STATE:
                {
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_RECYCLE_STOP_STATE))
                    {
                        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f
                            && !_animator.IsInTransition(0))
                        {
                            // If the player holds no recyclables when the stop clip ends, the
                            // recycler cheers; otherwise it idles and waits for the next item.
                            if (RecyclableItemsInInventoryCount == 0)
                            {
                                PlayCheersAnimation();
                            }
                            else
                            {
                                PlayIdleAnimation();
                            }
                        }
                    }
                    break;
                }
            case _FLY_LAND_STATE:
                {
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_FLY_LAND_STATE))
                    {
                        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f
                            && !_animator.IsInTransition(0))
                        {
                            PlayIdleAnimation();
                        }
                    }
                    break;
                }
            case _FLY_TAKE_OFF_STATE:
                {
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_FLY_TAKE_OFF_STATE))
                    {
                        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f
                            && !_animator.IsInTransition(0))
                        {
                            PlayFlyLeaveAnimation();
                        }
                    }
                    break;
                }
            case _CHEERS_STATE:
                {
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_CHEERS_STATE))
                    {
                        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f
                            && !_animator.IsInTransition(0))
                        {
                            PlayIdleAnimation();
                            // _currentAnimation has just become idle, so this branch cannot fire
                            // again and the list starts once per cheers.
                            goodByeActionList.RunFromIndex(0);
                        }
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        // Runs after the state switch, so a take-off started this frame already pins the shadow.
        if (_isLanding || _isTakingOff)
        {
            shadow.transform.position = _shadowPosition;
        }

    }
    #endregion

    #region Inventory Public Methods
    /// <summary>
    /// Each Used method declares the type of the item being dropped, ahead of RecycleItem, which
    /// compares it with the container's type.
    /// </summary>
    public void UsedBatteryItem()
    {
        _currentRecyclingItemType = EITEM_RECYCLE_TYPE.BATTERY;
    }

    public void UsedGlassItem()
    {
        _currentRecyclingItemType = EITEM_RECYCLE_TYPE.GLASS;
    }

    public void UsedMetalPlasticItem()
    {
        _currentRecyclingItemType = EITEM_RECYCLE_TYPE.METAL_AND_PLASTIC;
    }

    public void UsedPaperItem()
    {
        _currentRecyclingItemType = EITEM_RECYCLE_TYPE.PAPER;
    }

    /// <summary>
    /// First removes the selected item from the inventory. If the types match, it counts the item,
    /// plays a free water effect, advances the animation, updates the counts and the global, grants
    /// water, and returns true. On a mismatch it shows the container's dialog, restores the held
    /// count, shows the item returning at the hole position, and returns false. Example: a GLASS
    /// item dropped in the PAPER container drops the held count by 1 and raises it back, and
    /// paperContainer speaks.
    /// </summary>
    public bool RecycleItem(EITEM_RECYCLE_TYPE containerType, Vector3 containerHolePosition)
    {
        // remove item from inventory
        ReceivedItemFromPlayer(LastSelectedItem);
        
        if (_currentRecyclingItemType == containerType)
        {
            _recycledItemsCount++;

            // An effect returns itself through WaterEffectDone when its clip ends; if none is
            // free, no effect plays but recycling still goes on.
            if (_availableWaterEffects.Count > 0)
            {
                WaterEffect effect = _availableWaterEffects[0];
                _availableWaterEffects.RemoveAt(0);
                effect.PlayEffect();
            }

            // From idle the full start, loop and stop sequence begins; during start it jumps to
            // the loop and restarts the 3 s timer. In the loop or stop state nothing changes, so
            // the timer is not extended.
            switch (_currentAnimation)
            {
                case _IDLE_STATE:
                    {
                        PlayRecycleStartAnimation();
                        break;
                    }
                case _RECYCLE_START_STATE:
                    {
                        PlayRecycleLoopAnimation();
                        break;
                    }
            }
            _levelRecyclableItems[_currentRecyclingItemType]--;

            if (_recycledItemsCount <= 0 || _lastRecycledItemType != _currentRecyclingItemType)
            {
                _lastRecycledItemType = _currentRecyclingItemType;
            }

            // The global is set true only here; only ResetRecycledItems sets it back to false.
            if(AllItemsRecycled())
            {
                GlobalVariables.SetBooleanValue(_allItemsRecycledACVarIndex, true);
            }

            WaterManager.Instance.CollectWater(_RECYCLE_ITEM_WATER_REWARD);

            return true;
        }
        else
        {
            switch (containerType)
            {
                case EITEM_RECYCLE_TYPE.BATTERY:
                    {
                        batteryContainer.WrongContainerDialog();
                        break;
                    }
                case EITEM_RECYCLE_TYPE.GLASS:
                    {
                        glassContainer.WrongContainerDialog();
                        break;
                    }
                case EITEM_RECYCLE_TYPE.METAL_AND_PLASTIC:
                    {
                        metalPlasticsContainer.WrongContainerDialog();
                        break;
                    }
                case EITEM_RECYCLE_TYPE.PAPER:
                    {
                        paperContainer.WrongContainerDialog();
                        break;
                    }
            }
            _lastRecycledItemType = _currentRecyclingItemType;
            _lastContainerHolePos = containerHolePosition;
            // Undoes the decrement made by ReceivedItemFromPlayer above, so a rejected item leaves
            // the held count unchanged.
            RecyclableItemsInInventoryCount++;

            if (_showItemPickup == null)
            {
                _showItemPickup = FindObjectOfType<ShowInventoryAfterPickup>();
            }

            // The rejected item's own texture is shown, starting from the hole position passed in
            // by the container.
            _showItemPickup.ShowInventoryRejectedRecyclableItem(LastSelectedItem, LastSelectedItem.tex, _lastContainerHolePos);
            // Makes InventoryItemAdded ignore the next recyclable add event once.
            _lastItemAddedWasRejected = true;

            return false;
        }
    }
    #endregion

    /// <summary>
    /// InventoryItemAdded takes its texture from whichever item was last passed here, so this must
    /// run before that item's add event.
    /// </summary>
    public void PlayerPickedUpItem(RecyclableItem pickedUpItem)
    {
        _lastPickedUpItem = pickedUpItem;
        RecyclableItemsInInventoryCount++;
    }

    #region Inventory Private Methods
    /// <summary>
    /// Removes item from player's inventory.
    /// </summary>
    /// <param name="receivedInventoryItem"></param>
    private void ReceivedItemFromPlayer(InvItem receivedInventoryItem)
    {
        RecyclableItemsInInventoryCount--;
        KickStarter.runtimeInventory.Remove(receivedInventoryItem);
    }

    /// <summary>
    /// Handles OnInventoryAdd. It ignores items that are not recyclable and skips one event after a
    /// rejection. Otherwise it shows the pickup with the sprite texture of the last picked-up item,
    /// and gives the last entry of the runtime localItems that texture and an empty label.
    /// </summary>
    private void InventoryItemAdded(InvItem item, int value)
    {
        if (!IsRecyclableItem(item))
            return;

        if (_lastItemAddedWasRejected)
        {
            _lastItemAddedWasRejected = false;
            return;
        }

        Texture2D itemTexture = _lastPickedUpItem.itemSpriteRenderer.sprite.texture;

        if (_showItemPickup == null)
        {
            _showItemPickup = FindObjectOfType<ShowInventoryAfterPickup>();
        }

        _showItemPickup.ShowInventoryRecyclableItem(item, itemTexture);

        // Writes to the last entry of localItems, so the new item must be at the end of the list
        // when this event fires.
        KickStarter.runtimeInventory.localItems[KickStarter.runtimeInventory.localItems.Count - 1].tex = itemTexture;
        KickStarter.runtimeInventory.localItems[KickStarter.runtimeInventory.localItems.Count - 1].label = string.Empty;
    }

    private void InventoryItemSelected(InvItem item)
    {
        LastSelectedItem = item;
    }
    #endregion

    /// <summary>
    /// True only when the recycled count equals the scene total and every per-type count is zero.
    /// Example: 5 items, 5 recycled, and all four counts at 0 gives true.
    /// </summary>
    private bool AllItemsRecycled()
    {
        return (_allItems.Count == _recycledItemsCount && _levelRecyclableItems[EITEM_RECYCLE_TYPE.BATTERY] == 0 && _levelRecyclableItems[EITEM_RECYCLE_TYPE.GLASS] == 0
                                                       && _levelRecyclableItems[EITEM_RECYCLE_TYPE.METAL_AND_PLASTIC] == 0 && _levelRecyclableItems[EITEM_RECYCLE_TYPE.PAPER] == 0);
    }

    /// <summary>
    /// Clears the held count and the all-recycled global; the per-type counts and the recycled
    /// count keep their values.
    /// </summary>
    public void ResetRecycledItems()
    {
        RecyclableItemsInInventoryCount = 0;

        GlobalVariables.SetBooleanValue(_allItemsRecycledACVarIndex, false);
    }

    #region FlyBehaviour
    /// <summary>
    /// Take-off starts here; Update calls PlayFlyLeaveAnimation once the take-off clip finishes.
    /// </summary>
    public void FlyAway()
    {
        PlayFlyTakeOffAnimation();
    }

    /// <summary>
    /// Lands from above. It records the shadow position for Update to pin, plays the fly loop, and
    /// moves down by the scene's height over the scene's duration. iTween's oncomplete callback
    /// then calls PlayFlyLandAnimation by name. The shadow grows from zero to its scene scale over
    /// the same time. In an unlisted scene the height, duration and shadow scale all stay zero.
    /// </summary>
    public void Land()
    {
        _shadowPosition = shadow.transform.position;
        _isLanding = true;
        PlayFlyLoopAnimation();

        float animationDuration = 0f;
        float flyHeight = 0f;
        Vector3 shadowScale = Vector3.zero;
        // switch over animation
        switch (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
        {
            case "WhaleBoneyard":
                {
                    animationDuration = _WHALEBONEYARD_LAND_DURATION;
                    flyHeight = _WHALEBONEYARD_LAND_HEIGHT;
                    shadowScale = _WHALEBONEYARD_SHADOW_SCALE;
                    break;
                }
            case "Shipyard_Cruise":
                {
                    animationDuration = _CRUISE_LAND_DURATION;
                    flyHeight = _CRUISE_LAND_HEIGHT;
                    shadowScale = _CRUISE_SHADOW_SCALE;
                    break;
                }
            case "Oilrig":
                {
                    animationDuration = _OILRIG_LAND_DURATION;
                    flyHeight = _OILRIG_LAND_HEIGHT;
                    shadowScale = _OILRIG_SHADOW_SCALE;
                    break;
                }
        }


        // Stopping every running tween on this object first keeps an earlier take-off or landing
        // from stacking with this move.
        iTween.Stop(this.gameObject);
        // MoveBy is relative, so the object must start exactly flyHeight above where it should end
        // up.
        iTween.MoveBy(gameObject, iTween.Hash("y", -flyHeight,
                                             "time", animationDuration,                                            
                                             "easeType", iTween.EaseType.easeInOutSine,
                                             "oncomplete", "PlayFlyLandAnimation"));

        shadow.transform.localScale = Vector3.zero;
        iTween.Stop(shadow.gameObject);
        // Multiplying by _recyclerScale keeps the shadow in proportion to the recycler. Example:
        // Cruise at scale 2 ends at (13.5, 13.5, 0).
        iTween.ScaleTo(shadow.gameObject, iTween.Hash("scale", shadowScale * _recyclerScale,
                                                      "time", animationDuration,
                                                      "easeType", iTween.EaseType.easeInOutSine));
    }
    #endregion

    /// <summary>
    /// Matches by id against the recyclable definitions gathered in Awake.
    /// </summary>
    public bool IsRecyclableItem(InvItem item)
    {
        return _recyclableItemsACIds.Contains(item.id);
    }

    public void EnableTalkingHotspot()
    {
        this.talkingHotspot.SetActive(true);
    }

    public void DisableTalkingHotspot()
    {
        this.talkingHotspot.SetActive(false);
    }

    /// <summary>
    /// Player changes can swap the pickup display, so it is fetched again on every OnSetPlayer
    /// event.
    /// </summary>
    private void ChangeInventoryComponent(Player newPlayer)
    {
        _showItemPickup = FindObjectOfType<ShowInventoryAfterPickup>();
    }

    /// <summary>
    /// Swaps the normal bag icon for the recycle one and opens the recycle inventory; hotspots then
    /// react to the mouse. HideInventory reverses each of these steps.
    /// </summary>
    public void ShowInventory()
    {
        if (_inventoryBagMenu == null)
        {
            _inventoryBagMenu = PlayerMenus.GetMenuWithName("InvIcon");
        }
        _inventoryBagMenu.TurnOff(false);
        if (_recycleInventoryBagMenu == null)
        {
            _recycleInventoryBagMenu = PlayerMenus.GetMenuWithName("RecycleInvIcon");
        }
        _recycleInventoryBagMenu.TurnOn(false);
        if (_recyclableInventory == null)
        {
            _recyclableInventory = PlayerMenus.GetMenuWithName("RecycleInventory");
        }
        _recyclableInventory.TurnOn(true);

        KickStarter.settingsManager.hotspotDetection = HotspotDetection.MouseOver;
    }

    public void HideInventory()
    {
        if (_inventoryBagMenu == null)
        {
            _inventoryBagMenu = PlayerMenus.GetMenuWithName("InvIcon");
        }
        _inventoryBagMenu.TurnOn(false);
        if (_recycleInventoryBagMenu == null)
        {
            _recycleInventoryBagMenu = PlayerMenus.GetMenuWithName("RecycleInvIcon");
        }
        _recycleInventoryBagMenu.TurnOff(false);
        if (_recyclableInventory == null)
        {
            _recyclableInventory = PlayerMenus.GetMenuWithName("RecycleInventory");
        }
        _recyclableInventory.TurnOff(true);

        // Returns hotspot detection to player vicinity, the mode used while the recycle inventory
        // is hidden.
        KickStarter.settingsManager.hotspotDetection = HotspotDetection.PlayerVicinity;
    }
    #region Animations
    /// <summary>
    /// Every Play method sets _currentAnimation before Animator.Play, so Update's next check
    /// targets the new state.
    /// </summary>
    public void PlayIdleAnimation()
    {
        _currentAnimation = _IDLE_STATE;
        _animator.Play(_IDLE_STATE);
    }

    /// <summary>
    /// Records the shadow position so Update keeps the shadow in place while the object rises.
    /// </summary>
    public void PlayFlyTakeOffAnimation()
    {
        _shadowPosition = shadow.transform.position;
        _isTakingOff = true;
        _currentAnimation = _FLY_TAKE_OFF_STATE;
        _animator.Play(_FLY_TAKE_OFF_STATE);
    }

    /// <summary>
    /// Called by Update when take-off finishes. It loops the fly clip, rises by the scene's leave
    /// height, and shrinks the shadow from its scene scale to zero over the same time. Example: in
    /// Oilrig at recycler scale 1, the shadow starts at (7, 5, 0) and the object rises 150 units in
    /// 9 s.
    /// </summary>
    public void PlayFlyLeaveAnimation()
    {
        _currentAnimation = _FLY_LOOP_STATE;
        _animator.Play(_FLY_LOOP_STATE);
        
        float animationDuration = 0f;
        float flyHeight = 0f;
        Vector3 shadowScale = Vector3.zero;

        switch (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
        {
            case "WhaleBoneyard":
                {
                    shadowScale = _WHALEBONEYARD_SHADOW_SCALE;
                    break;
                }
            case "Oilrig":
                {
                    shadowScale = _OILRIG_SHADOW_SCALE;
                    break;
                }
        }
        
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Oilrig"
            || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Shipyard")
        {
            animationDuration = _BIG_FLY_AND_LEAVE_DURATION;
            flyHeight = _BIG_LEAVE_HEIGHT;
        }
        else
        {
            animationDuration = _SMALL_FLY_AND_LEAVE_DURATION;
            flyHeight = _SMALL_LEAVE_HEIGHT;
        }

        iTween.Stop(this.gameObject);
        iTween.MoveBy(gameObject, iTween.Hash("y", flyHeight,                                            
                                             "time", animationDuration,
                                             "easeType", iTween.EaseType.easeInSine));

        shadow.transform.localScale = shadowScale * _recyclerScale;
        iTween.Stop(shadow.gameObject);
        iTween.ScaleTo(shadow.gameObject, iTween.Hash("scale", Vector3.zero,
                                                      "time", animationDuration,
                                                      "easeType", iTween.EaseType.easeInSine));
    }

    public void PlayFlyLoopAnimation()
    {
        _currentAnimation = _FLY_LOOP_STATE;
        _animator.Play(_FLY_LOOP_STATE);
    }

    /// <summary>
    /// Runs as iTween's oncomplete when the descent ends; clearing _isLanding stops Update from
    /// pinning the shadow.
    /// </summary>
    public void PlayFlyLandAnimation()
    {
        _isLanding = false;
        _currentAnimation = _FLY_LAND_STATE;
        _animator.Play(_FLY_LAND_STATE);
    }

    public void PlayCheersAnimation()
    {
        _currentAnimation = _CHEERS_STATE;
        _animator.Play(_CHEERS_STATE);
    }

    private void PlayRecycleStartAnimation()
    {

        _currentAnimation = _RECYCLE_START_STATE;
        _animator.Play(_RECYCLE_START_STATE);
    }

    /// <summary>
    /// Resets the countdown on every call, including when RecycleItem jumps here from the start
    /// state.
    /// </summary>
    private void PlayRecycleLoopAnimation()
    {
        _currentAnimation = _RECYCLE_LOOP_STATE;
        _recyclingItemTimeLeft = _RECYCLE_ITEM_DURATION;
        _animator.Play(_RECYCLE_LOOP_STATE);
    }

    private void PlayRecycleStopAnimation()
    {
        _currentAnimation = _RECYCLE_STOP_STATE;
        _animator.Play(_RECYCLE_STOP_STATE);
    }
    #endregion

    /// <summary>
    /// Called by WaterEffect.Update when its clip ends, making the effect available again at the
    /// end of the pool.
    /// </summary>
    public void WaterEffectDone(WaterEffect effect)
    {
        _availableWaterEffects.Add(effect);
    }

}
