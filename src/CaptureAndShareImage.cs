using System.Collections;
using UnityEngine;

/// <summary>
/// Captures the screen into the data folder and hands the picture to the share sheet.
/// </summary>
public class CaptureAndShareImage : MonoBehaviour
{
    private const string FileName = "screenshot.png";

    public void Shoot()
    {
        StartCoroutine(ShootCo());
    }

    /// <summary>
    /// The capture is written at the end of the frame, so the share waits for it.
    /// </summary>
    private IEnumerator ShootCo()
    {
        ScreenCapture.CaptureScreenshot(FileName);
        yield return new WaitForEndOfFrame();
        new NativeShare()
            .AddFile(Application.persistentDataPath + "/" + FileName)
            .Share();
    }
}
