/*
 * Each frame in fullscreen mode, this resizes the window to the display's current resolution
 * whenever their sizes differ.
 */
using UnityEngine;

public class FullScreenWinFixer : MonoBehaviour
{
    void Update()
    {
        if (Screen.fullScreen)
        {
            if (Screen.width != Screen.currentResolution.width || Screen.height != Screen.currentResolution.height)
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            }
        }
    }
}
