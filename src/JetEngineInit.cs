/*
 * Gives the flame renderer the default flame material once at startup.
 */
using UnityEngine;

public class JetEngineInit : MonoBehaviour
{
	public Material FlameMaterialDefault;

	public MeshRenderer FlameRenderer;

	void Start()
	{
		FlameRenderer.material = FlameMaterialDefault;
	}
}
