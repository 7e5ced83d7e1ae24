/*
 * Edits one Sensor's ray length and mode. ShowPopup binds the sensor, sets the slider and the mode
 * label from it and shows the popup over a dark backdrop. Slider moves and mode clicks then write
 * straight to that sensor until Close hides both. While the popup is active, Q closes it and Z/X
 * step the slider by one.
 */
using UnityEngine;
using UnityEngine.UI;

public class SensorSetupPopup : MonoBehaviour
{
    public GameObject DarkBack;

    public Sensor Sensor;
    public Slider Slider;
    public Text DistanceValueText;
    public Text ModeValueText;

    public void ShowPopup(Sensor sensor)
    {
        Analytics.LogEvent("sensor setup popup show");
        this.gameObject.SetActive(true);
        this.Sensor = sensor;
        this.Slider.value = sensor.RayLength;
        this.ModeValueText.text = this.Sensor.SwitchMode ? Consts.SensorSwitchMode : Consts.SensorButtonMode;
        this.DarkBack.SetActive(true);
    }

    public void Close()
    {
        Analytics.LogEvent("sensor setup close");
        this.DarkBack.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void OnSliderValueChanged()
    {
        // RayLength is an int, so fractional slider values are floored (7.8 becomes 7), while the
        // label still shows the raw slider value.
        this.Sensor.RayLength = (int)Mathf.Floor(this.Slider.value);
        this.DistanceValueText.text = this.Slider.value.ToString();
    }

    public void OnChangeModeClicked()
    {
        this.Sensor.SwitchMode = !this.Sensor.SwitchMode;
        // The label is refreshed from the flag after the flip, so it always matches the sensor's
        // current mode.
        this.ModeValueText.text = this.Sensor.SwitchMode ? Consts.SensorSwitchMode : Consts.SensorButtonMode;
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
            this.Slider.value++;
        }
    }
}
