// Stand-in for the Unity engine's player loop and scene loading: the part of the engine that runs
// a scene's behaviours frame by frame. The host program calls RunFrame for each frame and Quit at
// the end, builds the scene that Application.LoadLevel names through sceneBuilder, and presses the
// input.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int mainThreadId = -1;
        internal static readonly HashSet<int> mouseButtons = new HashSet<int>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static string levelToLoad;

        /// <summary>
        /// Builds the named level's objects.
        /// </summary>
        public static Action<string> sceneBuilder { get; set; }

        /// <summary>
        /// Runs one frame of deltaTime seconds: Start once on each live behaviour, then Update on
        /// each; a level that LoadLevel named is loaded at the frame's end.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            Time.Advance(deltaTime);

            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.started && IsLive(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started && IsLive(behaviour)) behaviour.Call("Update");
            }

            if (levelToLoad != null)
            {
                string level = levelToLoad;
                levelToLoad = null;
                LoadLevel(level);
            }
        }

        /// <summary>
        /// The scene's objects go, but for those kept by DontDestroyOnLoad, and the level is built.
        /// </summary>
        public static void LoadLevel(string level)
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                if (!gameObject.keptOnLoad && gameObject.transform.parent == null) DestroyGameObject(gameObject);
            }
            sceneBuilder(level);
        }

        /// <summary>
        /// OnApplicationQuit on each live behaviour, as when the player quits.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                behaviour.Call("OnApplicationQuit");
            }
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed) mouseButtons.Add(button);
            else mouseButtons.Remove(button);
        }

        /// <summary>
        /// The active objects.
        /// </summary>
        public static List<GameObject> ActiveObjects()
        {
            return objects.FindAll(gameObject => gameObject.activeInHierarchy);
        }

        private static bool IsLive(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects.ToArray())
            {
                if (!gameObject.activeInHierarchy) continue;
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        /// <summary>
        /// OnDisable and OnDestroy on its behaviours and its children's, and they leave the scene.
        /// </summary>
        internal static void DestroyGameObject(GameObject gameObject)
        {
            if (gameObject.destroyed) return;
            if (gameObject.activeInHierarchy) gameObject.CallInHierarchy("OnDisable");
            foreach (GameObject child in objects.ToArray())
            {
                if (child.transform.parent == gameObject.transform) DestroyGameObject(child);
            }
            gameObject.SendMessage("OnDestroy");
            objects.Remove(gameObject);
            gameObject.destroyed = true;
            foreach (Component component in gameObject.components) component.destroyed = true;
        }
    }
}
