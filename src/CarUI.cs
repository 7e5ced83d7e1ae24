/*
 * Builds the on-screen controls for a driver seat. It destroys the old UI buttons, spawns one UI
 * button per Switcher or PushButton on the seat's buttons, then reinitializes the touch
 * controllers.
 */
using System;
using TouchControlsKit;
using UnityEngine;
using Object = UnityEngine.Object;

public class CarUI : MonoBehaviour
{
	public DriverSeat DriverSeat;
	public Transform ButtonsRoot;
	public GameObject SwitcherButtonPrefab;
	public GameObject ButtonButtonPrefab;

	public void Init(DriverSeat driverSeat)
	{
		DriverSeat = driverSeat;

		// Clear
		for (var i = ButtonsRoot.childCount - 1; i >= 0; i--)
		{
			// Children are removed immediately, and backwards so the remaining indices stay valid.
			DestroyImmediate(ButtonsRoot.GetChild(i).gameObject);
		}

		for (var i = 0; i < driverSeat.Buttons.Count; i++)
		{
			var button = driverSeat.Buttons[i];

			// The two checks are independent, so a seat button with both components gets two UI
			// buttons.
			var switcher = button.GetComponent<Switcher>();
			if (switcher)
			{
				var uiButtonGo = Instantiate(SwitcherButtonPrefab, ButtonsRoot);
				var uiButton = uiButtonGo.GetComponent<SwitcherCarUIButton>();
				uiButton.Switcher = switcher;
				uiButton.UpdateStatus();
			}

			var pushButton = button.GetComponent<PushButton>();
			if (pushButton)
			{
				var uiButtonGo = Instantiate(ButtonButtonPrefab, ButtonsRoot);
				var tckButton = uiButtonGo.GetComponent<TCKButton>();
				// Name and identifier must match, for example "PushButton3" at index 2, because
				// ButtonCarUIButton polls TCKInput by name.
				uiButtonGo.name = tckButton.identifier = "PushButton" + (i + 1);
				var uiButton = uiButtonGo.GetComponent<ButtonCarUIButton>();
				uiButton.Button = pushButton;
			}
		}

		TCKInput.InitControllers();
	}
}
