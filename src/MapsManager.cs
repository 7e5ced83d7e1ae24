/*
 * Keeps the chosen map in static state and loads it by replacing the current scene with the game
 * level, then adding the map's own scene on top. Loading needs a MonoBehaviour to host the
 * coroutine, which first waits for the end of the frame.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine;

public class MapsManager 
{
	
	public enum Maps : int 
	{
		BigWorld
	}
	
	public static Dictionary <Maps, string> MapsToScenes =
		new Dictionary <Maps, string>()
	{
		{
			Maps.BigWorld, Consts.BigMapName
		}
	};
	
	public static Maps CurrentMap;

	public static void SelectMap(Maps map)
	{
		CurrentMap = map;
	}

	public static void LoadSelectedMap(MonoBehaviour mono)
	{
		LoadMap(CurrentMap, mono);
	}
	
	public static void LoadMap(Maps map, MonoBehaviour monoBehaviour)
	{
		CurrentMap = map;
		monoBehaviour.StartCoroutine(LoadSceneCo(map));
	}
	
	private static IEnumerator LoadSceneCo(Maps map)
	{
		yield return new WaitForEndOfFrame();
		SceneManager.LoadScene(Consts.GameLevelName);
		SceneManager.LoadScene(MapsToScenes[map], LoadSceneMode.Additive);
	}
}
