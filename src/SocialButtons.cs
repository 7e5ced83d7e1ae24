/*
 * Handlers for buttons on the game screen: each logs its action, then either captures and shares a
 * screenshot or opens this app's store page by its identifier.
 */
using UnityEngine;

public class SocialButtons : MonoBehaviour
{
    public CaptureAndShareImage CaptureAndShareImage;

    public void OnShareClicked()
    {
        Analytics.LogEvent("share clicked from game");
        this.CaptureAndShareImage.Shoot();
    }

    public void OnRateClicked()
    {
        Analytics.LogEvent("rate clicked from game");
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
