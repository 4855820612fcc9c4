// The game scene for Host: built when Application.LoadLevel names "game".
using System.Text;
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        private static void BuildGame()
        {
        }

        private static bool HandleGameLine(string[] parts)
        {
            return false;
        }
    }
}
