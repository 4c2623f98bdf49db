// Stand-in for the UnityEngine modules the scripts name: UI (Graphic, Image, Text), Events
// (UnityEvent), EventSystems (the pointer-click interface; the host is the event system) and
// SceneManagement (one scene at a time, loaded at the next frame by Engine).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; private set; }
        internal Scene(string name) { this.name = name; }
        public int buildIndex { get { return Engine.Scenes.IndexOf(name); } }
    }

    public static class SceneManager
    {
        /// <summary>Raised when a load takes effect, so that the host can build the new scene.</summary>
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene scene) { if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single); }
        internal static void Clear() { sceneLoaded = null; }

        public static Scene GetActiveScene() { return Engine.activeScene; }
        public static Scene GetSceneAt(int index) { return Engine.activeScene; }
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.Scenes[sceneBuildIndex]); }
    }
}
