/*
 * Stops Unity from turning touches into mouse events once started.
 */
using UnityEngine;

public class DisableSimulateMouseAsTouch : MonoBehaviour
{
    void Start()
    {
        Input.simulateMouseWithTouches = false;
    }
}
