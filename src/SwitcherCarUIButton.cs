/*
 * Toggles a Switcher from a UI button and tints the status image green when it is on and red when
 * it is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitcherCarUIButton : MonoBehaviour
{
    public Switcher Switcher;
    public Image Status;

    public void OnButtonClicked()
    {
        this.Switcher.IsOn = !this.Switcher.IsOn;
        this.UpdateStatus();
    }

    public void UpdateStatus()
    {
        this.Status.color = this.Switcher.IsOn ? Color.green : Color.red;
    }
}
