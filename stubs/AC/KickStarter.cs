// Stand-in for Adventure Creator's runtime: KickStarter and the plain managers reached through it
// (variables, game state, action lists, inventory, input, interaction, menus, settings, camera),
// and EventManager's events. What the AC editor would configure is set by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AC
{
    public static class KickStarter
    {
        static Player _player;
        public static RuntimeVariables runtimeVariables;
        public static StateHandler stateHandler;
        public static RuntimeInventory runtimeInventory;
        public static InventoryManager inventoryManager;
        public static SettingsManager settingsManager;
        public static PlayerInput playerInput;
        public static PlayerInteraction playerInteraction;
        public static PlayerMenus playerMenus;
        public static ActionListManager actionListManager;
        public static ActionListAssetManager actionListAssetManager;
        public static MainCamera mainCamera;

        /// <summary>The active Player; setting a new one raises OnSetPlayer.</summary>
        public static Player player
        {
            get { return _player; }
            set { if (_player == value) return; _player = value; EventManager.SetPlayer(value); }
        }

        internal static void Reset()
        {
            _player = null;
            runtimeVariables = new RuntimeVariables();
            stateHandler = new StateHandler();
            runtimeInventory = new RuntimeInventory();
            inventoryManager = ScriptableObject.CreateInstance<InventoryManager>();
            settingsManager = ScriptableObject.CreateInstance<SettingsManager>();
            playerInput = new PlayerInput();
            playerInteraction = new PlayerInteraction();
            playerMenus = new PlayerMenus();
            actionListManager = new ActionListManager();
            actionListAssetManager = new ActionListAssetManager();
            mainCamera = new MainCamera();
            EventManager.Clear();
        }

        internal static void EndFrame() { actionListManager.runs.RemoveAll(r => r.endFrame <= Engine.frame); }
    }

    public static class EventManager
    {
        public static event Action<InvItem, int> OnInventoryAdd;
        public static event Action<InvItem> OnInventorySelect;
        public static event Action<InvItem> OnInventoryDeselect;
        public static event Action<InvItem, InvItem> OnInventoryCombine;
        public static event Action<Player> OnSetPlayer;
        public static event Action<Menu, bool> OnMenuTurnOn;
        public static event Action<Menu, bool> OnMenuTurnOff;
#pragma warning disable CS0414 // raised by AC's menus, which the host does not model
        public static event Action<Menu, MenuElement, int> OnMouseOverMenu;
#pragma warning restore CS0414

        internal static void InventoryAdd(InvItem item, int amount) { OnInventoryAdd?.Invoke(item, amount); }
        internal static void InventorySelect(InvItem item) { OnInventorySelect?.Invoke(item); }
        internal static void InventoryDeselect(InvItem item) { OnInventoryDeselect?.Invoke(item); }
        internal static void InventoryCombine(InvItem a, InvItem b) { OnInventoryCombine?.Invoke(a, b); }
        internal static void SetPlayer(Player player) { OnSetPlayer?.Invoke(player); }
        internal static void MenuTurnOn(Menu menu, bool fade) { OnMenuTurnOn?.Invoke(menu, fade); }
        internal static void MenuTurnOff(Menu menu, bool fade) { OnMenuTurnOff?.Invoke(menu, fade); }

        internal static void Clear()
        {
            OnInventoryAdd = null; OnInventorySelect = null; OnInventoryDeselect = null; OnInventoryCombine = null;
            OnSetPlayer = null; OnMenuTurnOn = null; OnMenuTurnOff = null; OnMouseOverMenu = null;
        }
    }

    public enum SetVarMethod { SetValue }
    public enum GameState { Normal, Cutscene }
    public enum ActionListType { PauseGameplay, RunInBackground }
    public enum PlayerMoveLock { Free, AlwaysWalk, AlwaysRun }
    public enum MovementMethod { PointAndClick, Direct, StraightToCursor, None }
    public enum MouseState { Normal, SingleClick, DoubleClick }
    public enum HotspotDetection { MouseOver, PlayerVicinity }
    public enum InteractionType { Use, Examine, Inventory }

    public class GVar
    {
        public string label = "";
        public int val;
        /// <summary>
        /// The method argument is ignored and the value is always replaced.
        /// </summary>
        public void SetValue(int newValue, SetVarMethod method) { val = newValue; }
    }

    public class RuntimeVariables
    {
        public List<GVar> globalVars = new List<GVar>();
    }

    /// <summary>Reads and writes KickStarter.runtimeVariables.globalVars by position; unknown positions are ignored.</summary>
    public static class GlobalVariables
    {
        /// <summary>
        /// The argument is a position in globalVars, whereas Adventure Creator's GlobalVariables
        /// looks a variable up by its ID. Out-of-range positions give null, so reads return 0 and
        /// writes do nothing.
        /// </summary>
        static GVar At(int index) { var v = GetAllVars(); return index >= 0 && index < v.Count ? v[index] : null; }
        public static List<GVar> GetAllVars() { return KickStarter.runtimeVariables.globalVars; }
        public static int GetIntegerValue(int index) { var v = At(index); return v == null ? 0 : v.val; }
        public static void SetIntegerValue(int index, int value, bool synchronise = true) { var v = At(index); if (v != null) v.val = value; }
        public static void SetBooleanValue(int index, bool value, bool synchronise = true) { SetIntegerValue(index, value ? 1 : 0); }
    }

    public class StateHandler
    {
        public GameState gameState;
        public void StartCutscene() { gameState = GameState.Cutscene; }
        public void EndCutscene() { gameState = GameState.Normal; }
    }

    /// <summary>A run lasts until the end of the frame after the one it started in (actions are not modelled).</summary>
    public class ActionListManager
    {
        internal sealed class Run { public object list; public bool blocking; public int endFrame; }
        internal readonly List<Run> runs = new List<Run>();

        internal void Start(object list, ActionListType type)
        {
            runs.RemoveAll(r => r.list == list);
            runs.Add(new Run { list = list, blocking = type != ActionListType.RunInBackground, endFrame = Engine.frame + 1 });
        }

        public bool IsActiveList { get { return runs.Count > 0; } }
        public bool IsGameplayBlocked() { return runs.Any(r => r.blocking); }
        public bool IsListRunning(ActionList list) { return IsRunning(list); }
        internal bool IsRunning(object list) { return runs.Any(r => ReferenceEquals(r.list, list)); }
    }

    public class ActionListAssetManager
    {
        public bool IsListRunning(ActionListAsset asset) { return KickStarter.actionListManager.IsRunning(asset); }
    }

    public class InvItem
    {
        public int id;
        public string label = "";
        public Texture2D tex;
        public InvItem() { }
        public InvItem(InvItem item) { id = item.id; label = item.label; tex = item.tex; }
    }

    public class InventoryManager : ScriptableObject
    {
        public List<InvItem> items = new List<InvItem>();
    }

    public class RuntimeInventory
    {
        public List<InvItem> localItems = new List<InvItem>();
        public InvItem selectedItem;

        /// <summary>Copies the inventory manager's item with this id into localItems.</summary>
        public void Add(int id, int amount = 1, bool selectAfter = false)
        {
            var source = KickStarter.inventoryManager.items.FirstOrDefault(i => i.id == id);
            if (source == null) return;
            // amount and selectAfter are ignored, so each call appends one more separate copy and
            // selects nothing, whereas Adventure Creator adds amount to the item's count and can
            // select it. amount is only passed on to OnInventoryAdd.
            var item = new InvItem(source);
            localItems.Add(item);
            EventManager.InventoryAdd(item, amount);
        }

        public void Remove(InvItem item)
        {
            // Only the first local copy with this id is removed, so after two Adds of one id the
            // item is still carried.
            localItems.Remove(localItems.FirstOrDefault(i => i.id == item.id));
            if (selectedItem != null && selectedItem.id == item.id) selectedItem = null;
        }

        public bool IsCarryingItem(int id) { return localItems.Any(i => i.id == id); }

        // The player's clicks: selecting, deselecting and combining items.
        public void SelectItem(InvItem item) { selectedItem = item; EventManager.InventorySelect(item); }
        public void SetNull() { var item = selectedItem; selectedItem = null; if (item != null) EventManager.InventoryDeselect(item); }
        public void Combine(InvItem item1, InvItem item2) { selectedItem = null; EventManager.InventoryCombine(item1, item2); }
    }

    public class SettingsManager : ScriptableObject
    {
        public List<PlayerPrefab> players = new List<PlayerPrefab>();
        public MovementMethod movementMethod;
        public HotspotDetection hotspotDetection;
    }

    public class PlayerInput
    {
        public PlayerMoveLock runLock;
        public float doubleClickDelay;
        public Conversation activeConversation;
        /// <summary>The mouse's click state, set by the host.</summary>
        public MouseState mouseState;
        public MouseState GetMouseState() { return mouseState; }
    }

    public class PlayerInteraction
    {
        /// <summary>The hotspot the player is walking to, if any.</summary>
        public Hotspot hotspotMovingTo;
        public void StopMovingToHotspot() { hotspotMovingTo = null; }

        public void ClickButton(InteractionType interactionType, int iconID, int invID, Hotspot hotspot)
        {
            if (interactionType == InteractionType.Inventory) hotspot.RunInventoryInteraction(invID);
            else if (interactionType == InteractionType.Examine) hotspot.RunExamineInteraction();
            else hotspot.RunUseInteraction(iconID);
        }
    }

    public class PlayerMenus
    {
        public List<Menu> menus = new List<Menu>();
        /// <summary>Whether the mouse is over a menu, set by the host.</summary>
        public bool mouseOverMenu;
        public bool IsMouseOverMenu() { return mouseOverMenu; }
        public static Menu GetMenuWithName(string menuName) { return KickStarter.playerMenus.menus.FirstOrDefault(m => m.title == menuName); }
    }

    public class Menu
    {
        public string title;
        public bool isOn;
        public Texture2D backgroundTexture;
        public List<MenuElement> elements = new List<MenuElement>();

        public void TurnOn(bool doFade = true) { isOn = true; EventManager.MenuTurnOn(this, doFade); }
        public void TurnOff(bool doFade = true) { isOn = false; EventManager.MenuTurnOff(this, doFade); }
        /// <summary>
        /// The slot is ignored and every slot reports the element's one slotCentre, whereas
        /// Adventure Creator computes the centre of each slot.
        /// </summary>
        public Vector2 GetSlotCentre(MenuElement element, int slot) { return element.slotCentre; }
        /// <summary>
        /// Empty here; Adventure Creator recalculates which elements the menu shows.
        /// </summary>
        public void ResetVisibleElements() { }
    }

    public class MenuElement
    {
        public int ID;
        /// <summary>Screen position of its first slot and its size in pixels, host data.</summary>
        public Vector2 slotCentre, size;
        public Vector2 GetSize() { return size; }
    }

    public class MainCamera
    {
        public _Camera attachedCamera;
        /// <summary>
        /// The camera switches at once and transitionTime is ignored, whereas Adventure Creator
        /// blends to the new camera over that time.
        /// </summary>
        public void SetGameCamera(_Camera newGameCamera, float transitionTime = 0f) { attachedCamera = newGameCamera; }
    }
}
