/*
 * Edits one Engine's MaxSpeed. ShowPopup binds the engine, sets the slider to the engine's current
 * speed and shows the popup over a dark backdrop. Slider changes then write straight back to that
 * engine until Close hides both. While the popup is active, Q closes it and Z/X move the slider
 * down or up by one.
 */
using UnityEngine;
using UnityEngine.UI;

public class EngineSetupPopup : MonoBehaviour
{
    public GameObject DarkBack;

    public Engine Engine;
    public Slider Slider;
    public Text SpeedValueText;

    public void ShowPopup(Engine engine)
    {
        Analytics.LogEvent("engine setup popup show");
        this.gameObject.SetActive(true);
        // The engine is assigned before the slider is set, so a change callback fired by setting
        // the value writes to the new engine and not the old one.
        this.Engine = engine;
        this.Slider.value = engine.MaxSpeed;
        this.DarkBack.SetActive(true);
    }

    public void Close()
    {
        Analytics.LogEvent("engine setup close");
        this.DarkBack.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void OnSliderValueChanged()
    {
        this.Engine.MaxSpeed = this.Slider.value;
        this.SpeedValueText.text = this.Slider.value.ToString();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            this.Close();
        }
        else if (Input.GetKeyDown(KeyCode.Z))
        {
            // The Slider clamps the stepped value to its own minimum and maximum.
            this.Slider.value--;
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            this.Slider.value++;
        }
    }
}
