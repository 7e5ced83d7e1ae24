/*
 * Saves one screenshot on start, named with a random number below 1,000,000.
 */
using UnityEngine;

public class CaptureScreenshot : MonoBehaviour
{
    void Start()
    {
        ScreenCapture.CaptureScreenshot("screen" + Random.Range(0, 1000000) + ".png");
    }
}
