/*
 * Parses the clicked button's map name into the map enum, records it as the current map and opens
 * the create canvas; Escape goes back to load-or-new.
 */
using System;
using UnityEngine;

public class SelectWorldMenu : MonoBehaviour
{
	
	public GameObject LoadOrNew;
	public GameObject CreateCanvas;
	
	public void OnSelectWorldClicked(string map)
	{
		MapsManager.Maps maps = (MapsManager.Maps) Enum.Parse(typeof(MapsManager.Maps), map);
		MapsManager.SelectMap(maps);
		gameObject.SetActive(false);
		CreateCanvas.SetActive(true);
	}
	
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			gameObject.SetActive(false);
			LoadOrNew.SetActive(true);
		}
	}
}
