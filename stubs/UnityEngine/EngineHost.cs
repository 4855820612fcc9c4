// Stand-in for the Unity engine's player loop: the part of the engine that runs a scene's
// behaviours frame by frame. The host program calls RunFrame for each frame and Quit at the end.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int mainThreadId = -1;

        /// <summary>
        /// Runs one frame of deltaTime seconds: Start once on each live behaviour, then Update on
        /// each.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            Time.Advance(deltaTime);

            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.destroyed) behaviour.Call("Update");
            }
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

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects.ToArray())
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        internal static void DestroyGameObject(GameObject gameObject)
        {
            objects.Remove(gameObject);
            gameObject.destroyed = true;
            foreach (Component component in gameObject.components) component.destroyed = true;
        }
    }
}
