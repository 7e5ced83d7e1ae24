/*
 * Each physics step casts a ray RayLength block sizes long from the Ray transform along its up
 * axis. In plain mode the sensor is on exactly while the ray hits; in switch mode each new hit
 * after a miss toggles it. While on, every linked engine and jet engine is set to its maximum each
 * step. Switching off zeroes them once and swaps the lamp material.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sensor : MonoBehaviour 
{
	
	[SerializeField]
	private bool _isOn;
	public bool SwitchMode;
	public MeshRenderer Lamp;
	public Material LampOff;
	public Material LampOn;
	public Transform Ray;
	public LayerMask RaycastLayerMask;
	public List <Engine> Engines = new List <Engine>();
	
	public List <JetEngine> JetEngines = new List <JetEngine>();
	
	public int RayLength = 1;
	
	public bool IsOn
	{
		get 
		{
			return _isOn;
		}
		set 
		{
			_isOn = value;
			if (value) 
			{
				Lamp.material = LampOn;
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

				Lamp.material = LampOff;
			}
		}
	}
	
	private bool _lastSense = false;
	
	public void FixedUpdate()
	{
		var sense = Physics.Raycast(Ray.position, Ray.up, RayLength * Consts.BlockSize, RaycastLayerMask);
		var newOn = IsOn;
		if (SwitchMode)
		{
			if (sense && !_lastSense)
			{
				newOn = !newOn;
			}
			_lastSense = sense;
		} else
		{
			newOn = sense;
		}
		
		if (newOn != IsOn)
		{
			IsOn = newOn;
		}
		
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
