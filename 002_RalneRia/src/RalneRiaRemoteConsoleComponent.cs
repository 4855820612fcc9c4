/*
 * ========================================
 * ■ SRemoteConsole
 * ========================================
 * [ Editor & Applicaition 공용 ]
 * 
 * Application이 구동될 때 SRemoteConsole.StartHost() / StartClient()를 통해 싱글톤 GameObject를 생성합니다.
 * 
 */

using UnityEngine;

/// <summary>
/// RalneRia.RemoteConsole Player에 생성될 Unity Component
/// - Editor </br>
/// - Player </br>
/// </summary>
internal class RalneRiaRemoteConsoleComponent : MonoBehaviour
{
    // ===================================
    // • Unity Callback
    // ===================================
    /// <summary>
    /// Unity Callback
    /// 매 프레임 RalneRia.SRemoteConsole.Update()를 호출시켜 줍니다.
    /// </summary>
    void Update()
    {
        // This drives SRemoteConsole.Update once per frame on the main thread. Received packets
        // are processed there and profile reports are sent from there.
        RalneRia.SRemoteConsole.Update();
    }

    /// <summary>
    /// Unity Callback
    /// </summary>
    void OnApplicationQuit()
    {
        // The object is marked DontDestroyOnLoad, so it is removed explicitly on quit.
        Destroy(this.gameObject);
    }
}
