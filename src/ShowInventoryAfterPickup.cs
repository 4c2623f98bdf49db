/*
 * Gives visual feedback when items reach the inventory: a sprite of the item flies with iTween
 * from the player, or from a container, to the InvIcon menu's first slot. On arrival the small
 * icon is briefly swapped for InvIconBig while a sound plays. Inventory-add events drive the
 * automatic case, which skips Recycler items; those are shown through the two public methods
 * instead. Opening the Inventory menu sets the open icon texture and starts a timer that Update
 * uses to close the menu after three seconds without hovering, provided no item is selected.
 */
using System.Collections;
using UnityEngine;
using AC;
using UnityEngine.SceneManagement;

public class ShowInventoryAfterPickup : MonoBehaviour {
  private const float _INVENTORY_APPEAR_TIME = 3f;
  private const float _INVENTORY_ANIM_TIME = 1f;
  private const float _INVENTORY_REJECTED_ANIM_TIME = 0.7f;
  private const float _BAG_POP_UP_DURATION = 0.1f;
  private const float _CAMERA_SIZE_PERCENT = 0.8f;

  public Texture2D openTexture;
  public Texture2D closedTexture;
  public AC.ActionListAsset zoomInActionList;
  public AC.Sound flyingToBagItemSound;

  private AC.Menu _inventory;
  private AC.Menu _iconMenu;
  private AC.Menu _iconMenuBig;
  private float _currentTime;
  private bool _onManualMode;
  private Camera _alCamera;
  private Recycler _recycler;
  /// <summary>
  /// Holds only the most recent flying sprite; OnDestroy stops and removes it so an unfinished
  /// flight leaves no stray object.
  /// </summary>
  private GameObject _lastAnimItem;

  void Awake() {
    _recycler = FindObjectOfType<Recycler>();
    var sceneName = SceneManager.GetActiveScene().name;
    // These two scenes skip the lookup, so the sound keeps its Inspector value there.
    if (sceneName != "Intro" && sceneName != "NewWorldMap") {
      flyingToBagItemSound = GameObject.Find("ItemFlyingToBagSound").GetComponent<AC.Sound>();
    }
  }

  // Use this for initialization
  void Start() {
    _inventory = PlayerMenus.GetMenuWithName("Inventory");
    _iconMenu = PlayerMenus.GetMenuWithName("InvIcon");
    _iconMenuBig = PlayerMenus.GetMenuWithName("InvIconBig");
  }

  // Update is called once per frame
  void Update() {
    // Any hover over a menu during manual mode restarts the countdown, so the three seconds count
    // from the last hovered frame. Example: opened at 10 s and hovered until 12 s, the menu closes
    // at 15 s.
    if (_onManualMode
        && KickStarter.playerMenus.IsMouseOverMenu()) {
      _currentTime = Time.time;
    }

    if (_onManualMode
        && (Time.time - _currentTime) >= _INVENTORY_APPEAR_TIME
        && KickStarter.runtimeInventory.selectedItem == null) {
      _onManualMode = false;
      _inventory.TurnOff(true);
    }
  }

  protected void OnEnable() {
    EventManager.OnInventoryAdd += ShowInventory;
    EventManager.OnMenuTurnOn += SwitchIconOn;
    EventManager.OnMenuTurnOff += SwitchIconOff;
    EventManager.OnMouseOverMenu += ResetInventoryTimer;
  }

  protected void OnDisable() {
    EventManager.OnInventoryAdd -= ShowInventory;
    EventManager.OnMenuTurnOn -= SwitchIconOn;
    EventManager.OnMenuTurnOff -= SwitchIconOff;
    EventManager.OnMouseOverMenu -= ResetInventoryTimer;
  }

  void OnDestroy() {
    if (_lastAnimItem != null) {
      iTween.Stop(_lastAnimItem);
      Destroy(_lastAnimItem);
    }
  }

  private void ShowInventory(InvItem item, int amount) {
    if (_recycler != null
        && _recycler.IsRecyclableItem(item)) {
      return;
    }
    var go = new GameObject();
    // Keeps the flying sprite out of physics raycasts.
    go.layer = LayerMask.NameToLayer("Ignore Raycast");
    SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
    // A zero pivot anchors the sprite's bottom-left corner at its position, and sorting order 9999
    // draws it above other sprites on its sorting layer.
    sr.sprite = Sprite.Create(item.tex, new Rect(0, 0, item.tex.width, item.tex.height), Vector2.zero);
    sr.sortingOrder = 9999;
    go.transform.position = KickStarter.player.transform.position;

    var animObjPos = GetIconWorldPos();
    // When the flight ends, iTween calls DestroyItem on this GameObject with the sprite as its
    // argument, which also starts the bag pop-up.
    iTween.MoveTo(go,
                    iTween.Hash("x", animObjPos.x,
                      "y", animObjPos.y, "time", _INVENTORY_ANIM_TIME,
                      "oncomplete", "DestroyItem",
                      "oncompleteparams", go,
                      "oncompletetarget", this.gameObject,
                      "easetype", iTween.EaseType.easeInBack));
    _lastAnimItem = go;
    // When no sound is cached, this call only looks it up and plays nothing; later calls play it
    // after the pop-up delay.
    if (!flyingToBagItemSound) {
      var sceneName = SceneManager.GetActiveScene().name;
      if (sceneName != "Intro" && sceneName != "NewWorldMap") {
        flyingToBagItemSound = GameObject.Find("ItemFlyingToBagSound").GetComponent<AC.Sound>();
      }
    } else {
      flyingToBagItemSound.PlayDelayed(_BAG_POP_UP_DURATION);
    }
  }

  public void ShowInventoryRecyclableItem(InvItem item, Texture2D texture) {
    _currentTime = Time.time;
    // Manual mode arms the auto-close timer in Update even when the inventory was not opened
    // through the menu event.
    _onManualMode = true;

    var go = new GameObject();
    SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
    sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    sr.sortingOrder = 9999;
    go.transform.position = KickStarter.player.transform.position;
    var animObjPos = GetIconWorldPos();
    iTween.Stop(go);
    iTween.MoveTo(go, iTween.Hash("x", animObjPos.x, "y", animObjPos.y, "time",
                                    _INVENTORY_ANIM_TIME, "easetype",
                                    iTween.EaseType.easeInBack,
                                    "oncomplete", "DestroyItem",
                                    "oncompleteparams", go,
                                    "oncompletetarget", this.gameObject));
    _lastAnimItem = go;
    if (!flyingToBagItemSound) {
      var sceneName = SceneManager.GetActiveScene().name;
      if (sceneName != "Intro" && sceneName != "NewWorldMap") {
        flyingToBagItemSound = GameObject.Find("ItemFlyingToBagSound").GetComponent<AC.Sound>();
      }
    } else {
      flyingToBagItemSound.PlayDelayed(_BAG_POP_UP_DURATION);
    }
  }

  public void ShowInventoryRejectedRecyclableItem(InvItem item, Texture2D texture, Vector3 containerPos) {
    _currentTime = Time.time;
    _onManualMode = true;

    var go = new GameObject();
    SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
    sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    sr.sortingOrder = 9999;
    // Starts at the container instead of the player and flies linearly for 0.7 s, ending in
    // DestroyItemNoPop, so no bag pop-up follows.
    go.transform.position = containerPos;
    var animObjPos = GetIconWorldPos();
    iTween.Stop(go);
    iTween.MoveTo(go, iTween.Hash("x", animObjPos.x, "y", animObjPos.y, "time",
                                    _INVENTORY_REJECTED_ANIM_TIME,
                                    "easetype",
                                    iTween.EaseType.linear,
                                    "oncomplete", "DestroyItemNoPop",
                                    "oncompleteparams", go,
                                    "oncompletetarget", this.gameObject));
    _lastAnimItem = go;
    // The coroutine waits the same 0.7 s, so the item joins the inventory just as the sprite
    // arrives.
    StartCoroutine(AddRejectedItem(item));
    if (!flyingToBagItemSound) {
      var sceneName = SceneManager.GetActiveScene().name;
      if (sceneName != "Intro" && sceneName != "NewWorldMap") {
        flyingToBagItemSound = GameObject.Find("ItemFlyingToBagSound").GetComponent<AC.Sound>();
      }
    } else {
      flyingToBagItemSound.PlayDelayed(_BAG_POP_UP_DURATION);
    }
  }

  /// <summary>
  /// Only opening starts the manual countdown; both menus change texture in either direction.
  /// </summary>
  private void SwitchIconOn(Menu newMenu, bool fade) {
    if (newMenu == _inventory) {
      _iconMenu.backgroundTexture = openTexture;
      _iconMenuBig.backgroundTexture = openTexture;
      _onManualMode = true;
      _currentTime = Time.time;
    }
  }

  private void SwitchIconOff(Menu newMenu, bool fade) {
    if (newMenu == _inventory) {
      _iconMenu.backgroundTexture = closedTexture;
      _iconMenuBig.backgroundTexture = closedTexture;
    }
  }

  private Vector3 GetIconWorldPos() {
    var auxPos = _iconMenu.GetSlotCentre(_iconMenu.elements[0], 0);
    // The slot centre's y is mirrored against Screen.height and lowered by a quarter of the
    // element's height before conversion to world space. Example: screen height 1080, centre y
    // 100, element height 80 gives 1080 − 100 − 20 = 960.
    auxPos.y = Screen.height - auxPos.y - _iconMenu.elements[0].GetSize().y / 4;
    return KickStarter.mainCamera.attachedCamera._camera.ScreenToWorldPoint(auxPos);
  }

  private void DestroyItem(object item) {
    StartCoroutine(BagPopUp());
    Destroy((GameObject)item);
  }

  private void DestroyItemNoPop(object item) {
    Destroy((GameObject)item);
  }

  private IEnumerator AddRejectedItem(InvItem item) {
    yield return new WaitForSeconds(_INVENTORY_REJECTED_ANIM_TIME);
     
    KickStarter.runtimeInventory.Add(item.id, 1, false);
    // Treats the last localItems entry as the one just added, giving it the passed item's texture
    // and an empty label.
    KickStarter.runtimeInventory.localItems[KickStarter.runtimeInventory.localItems.Count - 1].tex =
      item.tex;
    KickStarter.runtimeInventory.localItems[KickStarter.runtimeInventory.localItems.Count - 1].label =
      string.Empty;
  }

  private void ResetInventoryTimer(Menu newMenu, MenuElement elem, int slot) {
    // Hovering an element whose ID matches a carried item also restarts the countdown.
    if (newMenu == _inventory || (elem != null && KickStarter.runtimeInventory.IsCarryingItem(elem.ID))) {
      _currentTime = Time.time;
    }
  }

  private IEnumerator BagPopUp() {
    // Shows InvIconBig in place of InvIcon for the pop-up duration, the same 0.1 s by which the
    // fly-in sound is delayed.
    _iconMenu.TurnOff(false);
    _iconMenuBig.TurnOn(false);
    yield return new WaitForSeconds(_BAG_POP_UP_DURATION);
    _iconMenu.TurnOn(false);
    _iconMenuBig.TurnOff(false);
  }
}
