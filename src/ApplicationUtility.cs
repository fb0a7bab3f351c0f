/*
 * Restarts the player by launching an executable whose path is built from Application.dataPath,
 * then quitting the current instance.
 */
using UnityEngine;

namespace Utility
{
    static public class ApplicationUtility
    {
        /// <summary>仅Standalone版本可用</summary>
        static public void Restart()
        {
            var processInfo = new System.Diagnostics.ProcessStartInfo
                (
                fileName: Application.dataPath.RemoveSuffix("_Data") + ".exe"
                );
            System.Diagnostics.Process.Start(processInfo);
            // Quit runs only after Process.Start, so the new instance is launched before this one
            // exits.
            Application.Quit();
        }
    }
}
