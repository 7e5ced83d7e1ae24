using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns its bearings each physics step at CurrentSpeed; with no input linked it runs at MaxSpeed.
/// </summary>
public class Engine : MonoBehaviour
{
    public List<Bearing> Bearings = new List<Bearing>();
    public bool IsInputConnected;
    public float CurrentSpeed = 10f;
    public float MaxSpeed = 10f;

    void FixedUpdate()
    {
        if (!IsInputConnected)
        {
            CurrentSpeed = MaxSpeed;
        }
        for (var i = 0; i < Bearings.Count; i++)
        {
            var bearing = Bearings[i];
            bearing.ParentBlock.SetSpeed(bearing.Side, CurrentSpeed);
        }
    }
}
