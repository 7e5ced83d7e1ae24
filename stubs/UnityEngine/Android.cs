// Stand-in for the Unity engine (UnityEngine): the Android Java bridge (AndroidJavaObject,
// AndroidJavaClass, AndroidJavaProxy, AndroidJavaRunnable), playing just the UnityPlayer activity
// and AlertDialog: runOnUiThread runs the runnable, a dialog's show prints its message and buttons.
// Host-facing: AndroidDialogHost.Press(bool positive) presses a button of the dialog last shown.
using System;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }

    public class AndroidJavaObject
    {
        internal readonly string className;
        internal string message;
        internal string positiveText;
        internal string negativeText;
        internal AndroidJavaProxy positiveListener;
        internal AndroidJavaProxy negativeListener;

        /// <summary>
        /// The constructor arguments are ignored and no Java object is made, unlike Unity, which
        /// calls the Java constructor with them.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Dispatch(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object result = Dispatch(methodName, args);
            return result is T ? (T)result : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            object result = null;
            // Only UnityPlayer.currentActivity is known here; any other field gives the default
            // value, where Unity reads the Java static field.
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                result = new AndroidJavaObject("android.app.Activity");
            }
            return result is T ? (T)result : default(T);
        }

        // Unknown calls do nothing and give null.
        private object Dispatch(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "runOnUiThread":
                    ((AndroidJavaRunnable)args[0])();
                    return null;
                case "setMessage":
                    message = (string)args[0];
                    return this;
                case "setPositiveButton":
                    positiveText = (string)args[0];
                    positiveListener = args[1] as AndroidJavaProxy;
                    return this;
                case "setNegativeButton":
                    negativeText = (string)args[0];
                    negativeListener = args[1] as AndroidJavaProxy;
                    return this;
                case "create":
                    AndroidJavaObject dialog = new AndroidJavaObject("android.app.AlertDialog");
                    dialog.message = message;
                    dialog.positiveText = positiveText;
                    dialog.negativeText = negativeText;
                    dialog.positiveListener = positiveListener;
                    dialog.negativeListener = negativeListener;
                    return dialog;
                case "show":
                    Console.WriteLine("Dialog: " + message + " [" + positiveText + "]" + (negativeText != null ? " [" + negativeText + "]" : ""));
                    AndroidDialogHost.shown = this;
                    return null;
                // Unity would instead throw an AndroidJavaException for a method the Java class
                // does not have.
                default:
                    return null;
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>Host-facing: lets a test or the example press a button of the dialog last shown.</summary>
    public static class AndroidDialogHost
    {
        internal static AndroidJavaObject shown;

        /// <summary>Closes the dialog and calls its button's onClick(dialog, which) listener.</summary>
        public static void Press(bool positive)
        {
            AndroidJavaObject dialog = shown;
            if (dialog == null)
            {
                throw new InvalidOperationException("No dialog is showing.");
            }
            if ((positive ? dialog.positiveText : dialog.negativeText) == null)
            {
                throw new InvalidOperationException("The dialog has no " + (positive ? "positive" : "negative") + " button.");
            }
            shown = null;
            AndroidJavaProxy listener = positive ? dialog.positiveListener : dialog.negativeListener;
            if (listener == null)
            {
                return;
            }
            MethodInfo onClick = listener.GetType().GetMethod("onClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            onClick.Invoke(listener, BindingFlags.DoNotWrapExceptions, null, new object[] { dialog, positive ? -1 : -2 }, null);
        }

        internal static void Reset()
        {
            shown = null;
        }
    }
}
