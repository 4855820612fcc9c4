// Stand-in for the Unity engine's Input, KeyCode and RuntimePlatform, and the rest of Application:
// the keys and mouse buttons are pressed by the host (EngineHost), the platform is a built player
// on this OS, no browser opens here, and the saved data folder is the setting
// PERSISTENT_DATA_PATH, or else one under this user's local application data.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        LinuxPlayer,
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return EngineHost.keys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return EngineHost.mouseButtons.Contains(button);
        }
    }

    public static partial class Application
    {
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "ELDELIX");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The level is loaded at the end of the frame.
        /// </summary>
        public static void LoadLevel(string name)
        {
            EngineHost.levelToLoad = name;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }
    }
}
