// Stand-in for Adventure Creator's scene components: characters (Char, Player, NPC) with their
// animation engine, action lists, hotspots, sounds, cameras, sorting maps, navigation meshes and
// local variables. How a character moves (its state, path and running) is AC's motion, set by the
// host; each frame a character asks its animation engine for the clip of its state.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AC
{
    public enum CharState { Idle, Custom, Move }

    public class AnimEngine : ScriptableObject
    {
        public Char character;
        public virtual void PlayIdle() { }
        public virtual void PlayWalk() { }
        public virtual void PlayRun() { }
        public virtual void PlayTalk() { }
        public virtual void PlayJump() { }
        public virtual void PlayTurnLeft() { }
        public virtual void PlayTurnRight() { }
    }

    public class Char : MonoBehaviour
    {
        AnimEngine _animEngine;
        /// <summary>The animation engine's class, built on first GetAnimEngine.</summary>
        public string customAnimationClass = "";
        public Transform spriteChild;
        public CharState charState;
        public bool isTalking, isRunning;
        public bool isMovingAlongPath, isPathfinding;
        public bool IsShowingFootsteps { get; set; }

        public AnimEngine GetAnimEngine()
        {
            if (_animEngine == null && customAnimationClass != "")
            {
                _animEngine = (AnimEngine)ScriptableObject.CreateInstance(customAnimationClass);
                _animEngine.character = this;
            }
            return _animEngine;
        }

        public Animation GetAnimation() { return (spriteChild != null ? spriteChild : transform).GetComponent<Animation>(); }
        public bool IsMovingAlongPath() { return isMovingAlongPath; }
        public bool IsPathfinding() { return isPathfinding; }

        void Update()
        {
            var engine = GetAnimEngine();
            if (engine == null) return;
            if (isTalking) engine.PlayTalk();
            else if (charState == CharState.Move) { if (isRunning) engine.PlayRun(); else engine.PlayWalk(); }
            else if (charState == CharState.Idle) engine.PlayIdle();
        }
    }

    public class Player : Char { }
    public class NPC : Char { }

    public class PlayerPrefab
    {
        public int ID;
        public bool isDefault;
        public Player playerOb;
        /// <summary>
        /// The id array is ignored and ID stays 0, whereas Adventure Creator's constructor picks an
        /// ID not already in the array.
        /// </summary>
        public PlayerPrefab(int[] idArray) { }
    }

    public class ActionList : MonoBehaviour
    {
        public ActionListType actionListType;
        /// <summary>
        /// The index is ignored; the run is only recorded with ActionListManager, whereas Adventure
        /// Creator runs the list's actions starting at that index.
        /// </summary>
        public void RunFromIndex(int index) { KickStarter.actionListManager.Start(this, actionListType); }
    }

    public class Interaction : ActionList { }
    public class Conversation : MonoBehaviour { }

    public class ActionListAsset : ScriptableObject
    {
        public ActionListType actionListType;
        public void RunFromIndex(int index) { KickStarter.actionListManager.Start(this, actionListType); }
    }

    public class Button
    {
        public int iconID, invID;
        public Interaction interaction;
    }

    public class Hotspot : MonoBehaviour
    {
        bool _isOn = true;
        public bool provideUseInteraction, provideLookInteraction;
        public List<Button> useButtons = new List<Button>();
        public List<Button> invButtons = new List<Button>();
        public Button lookButton;

        public void TurnOn() { _isOn = true; }
        public void TurnOff() { _isOn = false; }
        public bool IsOn() { return _isOn; }
        public bool HasContextUse() { return provideUseInteraction && GetFirstUseButton() != null; }
        public bool HasContextLook() { return provideLookInteraction && lookButton != null; }
        public Button GetFirstUseButton() { return useButtons.Count > 0 ? useButtons[0] : null; }

        public void RunUseInteraction(int iconID = -1) { Run(useButtons.Find(b => iconID < 0 || b.iconID == iconID)); }
        public void RunExamineInteraction() { Run(lookButton); }
        internal void RunInventoryInteraction(int invID) { Run(invButtons.Find(b => b.invID == invID)); }
        static void Run(Button button) { if (button != null) button.interaction.RunFromIndex(0); }
    }

    [RequireComponent(typeof(AudioSource))]
    public class Sound : MonoBehaviour
    {
        public AudioSource audioSource;
        void Awake() { audioSource = GetComponent<AudioSource>(); }
        public void Play() { audioSource.Play(); }
        public void PlayDelayed(float delayTime) { Invoke("Play", delayTime); }
    }

    public class _Camera : MonoBehaviour
    {
        public Camera _camera;
        void Awake() { _camera = GetComponent<Camera>(); }
    }

    public class GameCamera2D : _Camera { }

    public class FollowSortingMap : MonoBehaviour
    {
        public bool followSortingMap = true;
        /// <summary>The order the sorting map gives here, host data.</summary>
        public string order = "0";
        public string GetOrder() { return order; }
        /// <summary>
        /// Empty here, so order keeps the value the host set; in Adventure Creator this recomputes
        /// the order from the scene's sorting map.
        /// </summary>
        public void UpdateSortingMap() { }
    }

    public class NavigationMesh : MonoBehaviour
    {
        public List<PolygonCollider2D> polygonColliderHoles = new List<PolygonCollider2D>();
    }

    public class LocalVariables : MonoBehaviour
    {
        public List<GVar> localVars = new List<GVar>();
    }
}
