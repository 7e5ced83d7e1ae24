/*
 * Routes a new game to world selection after clearing the save manager's load flag, or a load to
 * the slots canvas; Escape only hides this menu.
 */
using UnityEngine;


public class LoadOrNewMenu : MonoBehaviour 
{
	public GameObject SelectWorldCanvas;
	public GameObject SlotsCanvas;

	public void NewGame()
	{
		SaveManager.Instance.Load = false;
		gameObject.SetActive(false);
		SelectWorldCanvas.SetActive(true);
	}

	public void LoadGame()
	{
		gameObject.SetActive(false);
		SlotsCanvas.SetActive(true);
	}
	
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			gameObject.SetActive(false);
		}
	}
	
}
