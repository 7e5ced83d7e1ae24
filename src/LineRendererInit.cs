/*
 * At startup, only when Inited is set, gives the sibling LineRenderer the default material tinted
 * with Color.
 */
using UnityEngine;

public class LineRendererInit : MonoBehaviour
{
	public Color Color;
	public bool Inited;
	public Material DefaultMaterial;

	void Start()
	{
		if (Inited)
		{
			var line = GetComponent<LineRenderer>();
			line.material = DefaultMaterial;
			line.material.color = Color;
		}
	}
}
