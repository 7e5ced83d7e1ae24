/*
 * Runs the new-world screen. Each time it is enabled it fills the name field with the first unused
 * "World" number. On confirm it checks the typed name against the existing saves, stores it on the
 * save manager and starts the map load. Errors appear in a popup over a dimming panel, and Escape
 * returns to world selection.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CreateMenu : MonoBehaviour 
{

    public Text GameName;
    public InputField GameNameInput;
    public Text ErrorMessage;
    public GameObject ErrorPopup;
    public GameObject DarkPanel;
    public GameObject LoadingScreen;
	public GameObject SelectWorldCanvas;
	
	private void OnEnable()
	{
		Debug.Log("on enable");
		// OnEnable runs on every activation, so coming back from world selection proposes a fresh
		// name.
		GameNameInput.text = GenerateAvailableName();
	}
	
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			gameObject.SetActive(false);
			SelectWorldCanvas.SetActive(true);
		}
	}

    public void OnCreateClicked()
    {
        if (string.IsNullOrEmpty(GameName.text))
        {
            ShowError("Invalid file name");
			return;
        }
		
		if(IsSaveExists(GameName.text))
		{
            ShowError("Game with such name already exists. Enter different name or load your game from Load menu.");
			return;
		}
        
			
		SaveManager.Instance.SaveName = GameName.text;
        LoadingScreen.SetActive(true);
        // This component hosts the load coroutine, which waits for the end of the frame, so the
        // loading screen activated above can render before the scene is replaced.
        MapsManager.LoadSelectedMap(this);

    }

    public void ShowError(string message)
    {
        DarkPanel.SetActive(true);
        ErrorMessage.text = message;
        ErrorPopup.SetActive(true);
    }

    public void CloseError()
    {
        DarkPanel.SetActive(false);
        ErrorPopup.SetActive(false);
    }
	
	private string GenerateAvailableName()
	{
		const string basename = "World";
		// Tries World0 through World999 in order and returns the first that is not in the save
		// list, so with World0 and World1 saved it returns World2; each try fetches the save list
		// again.
		for (var i = 0; i < 1000; ++i)
		{
			if (!IsSaveExists(basename + i))
			{
				return basename + i;
			}
		}
		return "TryAnotherName";
	}
	
	private bool IsSaveExists (string savename)
	{
		return SaveManager.Instance.FindSaves().Contains(savename);
	}
}
