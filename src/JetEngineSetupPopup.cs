/*
 * Edits one JetEngine's MaxForce. ShowPopup binds the engine, sets the slider to the engine's
 * current thrust and shows the popup over a dark backdrop. Slider changes then write straight back
 * to that engine until Close hides both. While the popup is active, Q closes it and Z/X move the
 * slider down or up by one.
 */
using UnityEngine;
using UnityEngine.UI;

public class JetEngineSetupPopup : MonoBehaviour
{
    public GameObject DarkBack;

    public JetEngine Engine;
    public Slider Slider;
    public Text ThrustValueText;

    public void ShowPopup(JetEngine engine)
    {
        Analytics.LogEvent("jet engine setup popup show");
        this.gameObject.SetActive(true);
        // The engine is assigned before the slider is set, so a change callback fired by setting
        // the value updates this engine.
        this.Engine = engine;
        this.Slider.value = engine.MaxForce;
        this.DarkBack.SetActive(true);
    }

    public void Close()
    {
        Analytics.LogEvent("jet engine setup close");
        this.DarkBack.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void OnSliderValueChanged()
    {
        this.Engine.MaxForce = this.Slider.value;
        this.ThrustValueText.text = this.Slider.value.ToString();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            this.Close();
        }
        else if (Input.GetKeyDown(KeyCode.Z))
        {
            this.Slider.value--;
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            // The Slider clamps each step to its own range.
            this.Slider.value++;
        }
    }
}
