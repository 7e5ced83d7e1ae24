/*
 * Lets a keyboard key press invoke onClick on this object's Button, once per press.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonKeyboard : MonoBehaviour
{
	public KeyCode KeyCode;

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode))
		{
			GetComponent<Button>().onClick.Invoke();	
		}
	}
}
