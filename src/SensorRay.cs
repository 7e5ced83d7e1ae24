/*
 * Counts overlapping trigger colliders and passes a collided state to its Sensor: on at the first
 * enter, off when the count falls to zero, and off on disable with the count reset.
 */
using UnityEngine;

public class SensorRay : MonoBehaviour 
{
	
	[SerializeField]
	private bool _isCollided;
	public bool IsCollided
	{
		get 
		{
			return _isCollided;
		}
		set 
		{
			_isCollided = value;
			Sensor.IsOn = _isCollided;
		}
	}
	
	public Sensor Sensor;
	
	public int collidedCount = 0;
	
	void OnTriggerEnter(Collider other)
	{
		collidedCount++;
		if (!IsCollided)
		{
			IsCollided = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		collidedCount--;
		if (collidedCount <= 0)
		{
			collidedCount = 0;
			IsCollided = false;
		}
	}
	
	void OnDisable()
	{
		IsCollided = false;
		collidedCount = 0;
	}
	
}
