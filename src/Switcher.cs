/*
 * Holds an on/off state. While on, every linked engine and jet engine is set to its maximum each
 * physics step; setting it off zeroes them once. Two lamps show the state with opposite materials,
 * and Index appears on a text mesh, where -1 gives an empty label.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Switcher : MonoBehaviour 
{
	
	[SerializeField]
	private bool _isOn;
	public bool IsOn
	{
		get 
		{
			return _isOn;
		}
		// Engines are zeroed only inside this setter, so writing _isOn directly would leave them
		// at their last speed.
		set 
		{
			_isOn = value;
			if (value) 
			{
				OffLamp.material = OffLampOff;
				OnLamp.material = OnLampOn;
			}
			else
			{
				for (var i = 0; i < Engines.Count; ++i)
				{
					Engine e = Engines[i];
					e.CurrentSpeed = 0f;
				}
				
				for (var i = 0; i < JetEngines.Count; ++i)
				{
					JetEngine e = JetEngines[i];
					e.CurrentForce = 0f;
				}
				
				OffLamp.material = OffLampOn;
				OnLamp.material = OnLampOff;
			}
		}
	}
	
	public MeshRenderer OnLamp;
	public MeshRenderer OffLamp;
	public Material OnLampOff;
	public Material OnLampOn;
	public Material OffLampOff;
	public Material OffLampOn;
	public TextMesh IndexText;
	
	public List <Engine> Engines = new List <Engine>();
	
	public List <JetEngine> JetEngines = new List <JetEngine>();
	
	[SerializeField]
	private int _index;
	public int Index 
	{
		get 
		{
			return _index;
		}
		set 
		{
			_index = value;
			if (_index != -1)
			{
				IndexText.text = _index.ToString();
			} else
			{
				IndexText.text = string.Empty;
			}
		}
	}
	
	public void FixedUpdate()
	{
		if (IsOn)
		{
			for (var i = 0; i < Engines.Count; ++i)
			{
				Engine e = Engines[i];
				e.CurrentSpeed = e.MaxSpeed;
			}
			
			for (var i = 0; i < JetEngines.Count; ++i)
			{
				JetEngine e = JetEngines[i];
				e.CurrentForce = e.MaxForce;
			}
		}
	}
}
