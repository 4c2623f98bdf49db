/*
 * Shows a popup of look and use buttons over one hotspot, which SetHotspot must supply before Show
 * does anything. Each frame, Update moves the popup onto the hotspot and scales it with the
 * camera's orthographic size. It also decides, depending on whether an inventory item is selected,
 * whether the buttons, or the popup's own collider sized to the hotspot, take clicks. Show picks
 * one of three Animation clips by the hotspot's look and use contexts and plays it forward; Hide
 * makes the same choice and plays that clip backward. The click handlers pass the hotspot to the
 * AC KickStarter interaction calls.
 */
using UnityEngine;
using AC;

public class ItemPopup : MonoBehaviour
{
    public enum PopupState
    {
        Hidden,
        Show
    }
    
    
    /// <summary>
    /// Orthographic size at which the popup keeps its initial scale. For example, an initial scale
    /// of 1 at size 6 gives a zoom of 6 / 4 = 1.5.
    /// </summary>
    private const float _BASE_ZOOM_SCALE = 4f;
    /// <summary>
    /// World gap above the hotspot collider's top edge, multiplied by zoom so it grows as the
    /// camera zooms out.
    /// </summary>
    private const float _BUTTONS_OFFSET_Y = 0.1f;
    private const string _SHOW_VIEW_ANIMATION = "ShowView";
    private const string _SHOW_INTERACT_ANIMATION = "ShowInteraction";
    private const string _SHOW_INTERACT_SOLO_ANIMATION = "ShowInteractionSolo";
    /// <summary>
    /// Halves the ShowView clip's speed as read in Awake; the result is used for all three clips,
    /// with a negative sign when hiding.
    /// </summary>
    private const float _ANIM_SPEED_MULTIPLIER = .5f;
    /// <summary>
    /// Hotspots with this tag keep the buttons at the popup's centre instead of above the hotspot.
    /// </summary>
    private const string _MID_ITEM_POPUP = "MidItemPopup";
    
    public Transform buttonsContainer;
    public Transform useButton;
    public Transform lookButton;
    public BoxCollider2D thisCollider;
    public Sprite[] lookSprites;
    public Sprite[] useSprites;
    public Sprite[] talkSprites;
    public Sprite[] recyclableSprites;
    public Sound clickItemSound;
    
    /// <summary>
    /// Starts as Hidden, the enum's first value. The Show* methods set it to Show and the Hide*
    /// methods set it to Hidden, so repeated Show or Hide calls do nothing.
    /// </summary>
    public PopupState State { get; private set; }

    
    private Hotspot _hotspot;
    private float _initZoom;
    private Camera _mainCam;
    private BoxCollider2D _hotspotCollider2D;
    private SpriteRenderer _useSpriteRenderer;
    private Animation _animation;
    private float _animSpeed;
    private bool _usingTalkSprites;
    private int _spriteIndex;
    private bool _isMidItemPopup;

    //***** Private Methods *****\\

    void Awake()
    {
        // The x scale is taken as the uniform base scale that zoom multiplies.
        _initZoom = transform.localScale.x;
        _mainCam = Camera.main;
        _useSpriteRenderer = useButton.GetComponent<SpriteRenderer>();
        _animation = GetComponent<Animation>();
        _animSpeed = _animation[_SHOW_VIEW_ANIMATION].speed * _ANIM_SPEED_MULTIPLIER;
        // Replaces any inspector value. The scene needs a GameObject named ClickItemSound with a
        // Sound component, otherwise this line throws.
        clickItemSound = GameObject.Find("ClickItemSound").GetComponent<Sound>();
    }
    void Update()
    {
        if (_hotspot == null)
        {
            return;
        }
        
        var zoom = _initZoom * (_mainCam.orthographicSize / _BASE_ZOOM_SCALE);
        transform.position = new Vector2(_hotspot.transform.position.x, _hotspot.transform.position.y);
        // Normal popups place the buttons half the hotspot collider's world height above its
        // centre, plus the scaled offset.
        buttonsContainer.position = !_isMidItemPopup
            ? transform.position +
              Vector3.up * _hotspotCollider2D.bounds.size.y / 2f +
              Vector3.up * _BUTTONS_OFFSET_Y * zoom
            : transform.position;
        
        if (_hotspot != null && State != PopupState.Hidden)
        {
            // The buttons show only when no item is selected, no gameplay-blocking action list is
            // running, and no conversation is active.
            buttonsContainer.gameObject.SetActive(
                KickStarter.runtimeInventory.selectedItem == null &&
                !(KickStarter.actionListManager.IsActiveList &&
                       KickStarter.actionListManager.IsGameplayBlocked()) &&
                KickStarter.playerInput.activeConversation == null);
            // While an item is selected and no action list runs, the popup's collider takes the
            // click instead of the buttons. Its size is the hotspot's world size divided by the
            // popup scale, so it covers the same area: 3 world units at scale 1.5 gives 2.
            thisCollider.enabled = KickStarter.runtimeInventory.selectedItem != null && !KickStarter.actionListManager.IsActiveList;
            thisCollider.size = _hotspotCollider2D.bounds.size / transform.localScale.x;
            thisCollider.offset = _hotspotCollider2D.offset / transform.localScale.x;
            // Layer 2 is Unity's built-in Ignore Raycast layer. It hides the hotspot collider from
            // raycasts while no item is held, and layer 0 (Default) restores it.
            _hotspotCollider2D.gameObject.layer = KickStarter.runtimeInventory.selectedItem == null ? 2 : 0;
            if (!_hotspot.IsOn())
            {
                Hide();
            }
            else
            {
                transform.localScale = Vector3.one * zoom;
            }
        }

        // A hotspot switched off releases the popup. A hide clip still playing is left to finish;
        // otherwise ShowView is played backwards from its start.
        if (_hotspot != null && !_hotspot.IsOn())
        {
            _hotspot = null;
            if (!_animation.isPlaying)
            {
                _animation.Stop();
                _animation[_SHOW_VIEW_ANIMATION].speed = -_animSpeed;
                _animation[_SHOW_VIEW_ANIMATION].normalizedTime = 0f;
                _animation.Play(_SHOW_VIEW_ANIMATION);
            }
        }
        
    }

    //***** Show State *****\\

    /// <summary>
    /// Shows the popup with the contexts the current hotspot provides.
    /// </summary>
    public void Show()
    {
        // Needs a hotspot that is switched on. A hotspot with neither context plays nothing and
        // leaves State as Hidden.
        if (State == PopupState.Show || _hotspot == null || !_hotspot.IsOn())
        {
            return;
        }

        if (_hotspot.HasContextLook() && !_hotspot.HasContextUse()) // View
        {
            ShowView();
        }
        else if (!_hotspot.HasContextLook() && _hotspot.HasContextUse()) // Interact
        {
            ShowInteract();
        }
        else if (_hotspot.HasContextLook() && _hotspot.HasContextUse()) // Both {View, Interact}
        {
            ShowViewAndInteract();
        }
    }
    /// <summary>
    /// Show only the View context.
    /// </summary>
    private void ShowView()
    {
        State = PopupState.Show;
        _animation.Stop();
        _animation[_SHOW_VIEW_ANIMATION].speed = _animSpeed;
        _animation[_SHOW_VIEW_ANIMATION].normalizedTime = 0f;
        _animation.Play(_SHOW_VIEW_ANIMATION);
    }
    /// <summary>
    /// Show only the Interact context.
    /// </summary>
    private void ShowInteract()
    {
        State = PopupState.Show;
        if (_hotspot.GetFirstUseButton() != null)
        {
            // Only the Interact-only path checks the recyclable tag; in both paths just the first
            // sprite of each array is used.
            if (_hotspot.tag == "RecyclableItem")
            {
                _useSpriteRenderer.sprite = recyclableSprites[0];
            }
            else
            {
                // A first use button with a non-zero iconID switches the use button to the talk
                // sprite.
                _usingTalkSprites = _hotspot.GetFirstUseButton().iconID != 0;
                _useSpriteRenderer.sprite = !_usingTalkSprites ? useSprites[0] : talkSprites[0];
            }
        }
        _animation.Stop();
        _animation[_SHOW_INTERACT_SOLO_ANIMATION].speed = _animSpeed;
        _animation[_SHOW_INTERACT_SOLO_ANIMATION].normalizedTime = 0f;
        _animation.Play(_SHOW_INTERACT_SOLO_ANIMATION);
    }
    /// <summary>
    /// Show both the View and the Interact contexts.
    /// </summary>
    private void ShowViewAndInteract()
    {
        State = PopupState.Show;
        if (_hotspot.GetFirstUseButton() != null)
        {
            _usingTalkSprites = _hotspot.GetFirstUseButton().iconID != 0;
            _useSpriteRenderer.sprite = !_usingTalkSprites ? useSprites[0] : talkSprites[0];
        }

        _animation.Stop();
        _animation[_SHOW_INTERACT_ANIMATION].speed = _animSpeed;
        _animation[_SHOW_INTERACT_ANIMATION].normalizedTime = 0f;
        _animation.Play(_SHOW_INTERACT_ANIMATION);
    }

    //***** Hide State *****\\

    /// <summary>
    /// Hides the popup's contexts for the current hotspot.
    /// </summary>
    public void Hide()
    {
        // Does nothing when already hidden; the context check must match Show so the same clip is
        // reversed, also for a hotspot switched off while shown.
        if (State == PopupState.Hidden || _hotspot == null)
        {
            return;
        }

        if (_hotspot.HasContextLook() && !_hotspot.HasContextUse()) // View
        {
            HideView();
        }
        else if (!_hotspot.HasContextLook() && _hotspot.HasContextUse()) // Interact
        {
            HideInteract();
        }
        else if (_hotspot.HasContextLook() && _hotspot.HasContextUse()) // Both {View, Interact}
        {
            HideViewAndInteract();
        }
    }
    /// <summary>
    /// Hide only the View context.
    /// </summary>
    private void HideView()
    {
        // Starting at normalizedTime 1 with a negative speed plays the show clip backward to its
        // first frame.
        State = PopupState.Hidden;
        _animation.Stop();
        _animation[_SHOW_VIEW_ANIMATION].speed = -_animSpeed;
        _animation[_SHOW_VIEW_ANIMATION].normalizedTime = 1f;
        _animation.Play(_SHOW_VIEW_ANIMATION);
    }
    /// <summary>
    /// Hide only the Interact context.
    /// </summary>
    private void HideInteract()
    {
        State = PopupState.Hidden;
        _animation.Stop();
        _animation[_SHOW_INTERACT_SOLO_ANIMATION].speed = -_animSpeed;
        _animation[_SHOW_INTERACT_SOLO_ANIMATION].normalizedTime = 1f;
        _animation.Play(_SHOW_INTERACT_SOLO_ANIMATION);
    }
    /// <summary>
    /// Hide both the View and the Interact contexts.
    /// </summary>
    private void HideViewAndInteract()
    {
        State = PopupState.Hidden;

        _animation.Stop();
        _animation[_SHOW_INTERACT_ANIMATION].speed = -_animSpeed;
        _animation[_SHOW_INTERACT_ANIMATION].normalizedTime = 1f;
        _animation.Play(_SHOW_INTERACT_ANIMATION);
    }
    
    
    //****** Utils *************\\
    
    public void SetHotspot(Hotspot newHotspot)
    {
        // Requires a BoxCollider2D on the hotspot, because Update reads it with no null check.
        _hotspot = newHotspot;
        _hotspotCollider2D = newHotspot.GetComponent<BoxCollider2D>();
        useButton.gameObject.SetActive(_hotspot.provideUseInteraction);
        lookButton.gameObject.SetActive(_hotspot.provideLookInteraction);

        // The transform is reset here, and Update applies the zoomed scale on the next frame.
        // State is left unchanged.
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        transform.position = _hotspot.transform.position;

        _isMidItemPopup = newHotspot.tag == _MID_ITEM_POPUP;
    }

    //***** Click Events *****\\

    private void ClickView()
    {
        // Ignored while an inventory item is selected, because the popup collider then handles
        // item use.
        if (KickStarter.runtimeInventory.selectedItem != null)
        {
            return;
        }
        _hotspot.RunExamineInteraction();
        clickItemSound.Play();
    }
    private void ClickUse()
    {
        if (KickStarter.runtimeInventory.selectedItem != null)
        {
            return;
        }
        _hotspot.RunUseInteraction(-1);
        clickItemSound.Play();
    }
    private void ClickItemUse()
    {
        // Runs only with an item selected and the popup shown, passing the selected item's id and
        // this hotspot to the inventory interaction.
        if (KickStarter.runtimeInventory.selectedItem == null || State != PopupState.Show)
        {
            return;
        }
        KickStarter.playerInteraction.ClickButton(InteractionType.Inventory, -1, KickStarter.runtimeInventory.selectedItem.id, _hotspot);
        clickItemSound.Play();
    }
    
    
}
