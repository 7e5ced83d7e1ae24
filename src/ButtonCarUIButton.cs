/*
 * Mirrors a touch button's down and up events onto the linked PushButton. It looks up input by
 * this GameObject's name, which CarUI sets to the TCK identifier.
 */
using TouchControlsKit;
using UnityEngine;

public class ButtonCarUIButton : MonoBehaviour
{
	public PushButton Button;

	private void Update()
	{
		if (TCKInput.GetAction(gameObject.name, EActionEvent.Down))
		{
			OnButtonDown();
		}
		else if (TCKInput.GetAction(gameObject.name, EActionEvent.Up))
		{
			OnButtonUp();
		}
	}

	private void OnButtonDown()
	{
		Button.IsOn = true;
	}

	private void OnButtonUp()
	{
		Button.IsOn = false;
	}
}
