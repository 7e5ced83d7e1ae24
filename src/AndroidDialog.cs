/*
 * Shows native Android alert dialogs from Unity by getting the current activity through the Java
 * bridge and building an AlertDialog on the Android UI thread. Button clicks come back into C#
 * through proxy objects that implement DialogInterface.OnClickListener, each holding the Action to
 * run. The two-button dialog can be dismissed without pressing a button, while the one-button
 * dialog cannot.
 */
using System;
using UnityEngine;

public class AndroidDialog : MonoBehaviour
{
    private const int ButtonWidth = 256;
    private const int ButtonHeight = 64;

    public static void ShowTwoButtonDialog(string message, string positive, string negative, Action onPositiveClicked, Action onNegativeClicked)
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Android dialogs must be built on the UI thread, so the work is posted through
        // runOnUiThread. The method returns before the dialog appears, and the caller learns the
        // user's choice only through the callbacks.
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaObject builder = new AndroidJavaObject("android/app/AlertDialog$Builder", activity);
            builder.Call<AndroidJavaObject>("setMessage", message);
            // A cancelable dialog can be closed with back or an outside tap, and then neither
            // callback runs.
            builder.Call<AndroidJavaObject>("setCancelable", true);
            builder.Call<AndroidJavaObject>("setPositiveButton", positive, new PositiveButtonListener(onPositiveClicked));
            builder.Call<AndroidJavaObject>("setNegativeButton", negative, new NegativeButtonListener(onNegativeClicked));
            AndroidJavaObject dialog = builder.Call<AndroidJavaObject>("create");
            dialog.Call("show");
        }));
    }

    public static void ShowOneButtonDialog(string message, string positive, Action onPositiveClicked)
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaObject builder = new AndroidJavaObject("android/app/AlertDialog$Builder", activity);
            builder.Call<AndroidJavaObject>("setMessage", message);
            // Not cancelable, so the user must press the single button to close it.
            builder.Call<AndroidJavaObject>("setCancelable", false);
            builder.Call<AndroidJavaObject>("setPositiveButton", positive, new PositiveButtonListener(onPositiveClicked));
            AndroidJavaObject dialog = builder.Call<AndroidJavaObject>("create");
            dialog.Call("show");
        }));
    }

    /// <summary>
    /// The bridge routes the Java interface call to this class by matching the method name and
    /// signature of onClick, so both must stay as they are. A null action makes the click do
    /// nothing.
    /// </summary>
    private class PositiveButtonListener : AndroidJavaProxy
    {
        private Action _onPositiveClicked;

        public PositiveButtonListener(Action onPositiveClicked) : base("android.content.DialogInterface$OnClickListener")
        {
            _onPositiveClicked = onPositiveClicked;
        }

        public void onClick(AndroidJavaObject obj, int value)
        {
            if (_onPositiveClicked != null)
            {
                _onPositiveClicked();
            }
        }
    }

    /// <summary>
    /// Same pattern as PositiveButtonListener, but for the negative button; a null action is
    /// ignored.
    /// </summary>
    private class NegativeButtonListener : AndroidJavaProxy
    {
        private Action _onNegativeClicked;

        public NegativeButtonListener(Action onNegativeClicked) : base("android.content.DialogInterface$OnClickListener")
        {
            _onNegativeClicked = onNegativeClicked;
        }

        public void onClick(AndroidJavaObject obj, int value)
        {
            if (_onNegativeClicked != null)
            {
                _onNegativeClicked();
            }
        }
    }
}
