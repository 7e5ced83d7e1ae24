/*
 * Holds one save slot's name and saver version, and passes delete, share and slot clicks to the
 * owning SlotsMenu along with those two values.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotUI : MonoBehaviour
{
	public string SaveName;
	public SlotsMenu SlotsMenu;
	public Text SaveNameText;
	public int SaverVersion;
	public Text SizeText;
	public Text DateText;

	public void OnDeleteClicked()
	{
		SlotsMenu.OnDeleteClicked(SaveName, SaverVersion);
	}

	public void OnShareClicked()
	{
		SlotsMenu.OnShareClicked(SaveName, SaverVersion);
	}

	public void OnSlotClicked()
	{
		SlotsMenu.OnSlotClicked(SaveName, SaverVersion);
	}
}
