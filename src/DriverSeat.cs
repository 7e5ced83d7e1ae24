using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The vehicle's seat: holds its wired buttons and switches, and steers its bearings toward
/// WheelRotation degrees each physics step.
/// </summary>
public class DriverSeat : MonoBehaviour
{
    public Connection Connection;
    public List<GameObject> Buttons = new List<GameObject>();
    public List<Bearing> Bearings = new List<Bearing>();
    public float WheelRotation;

    void FixedUpdate()
    {
        for (var i = 0; i < Bearings.Count; i++)
        {
            var bearing = Bearings[i];
            var joint = bearing.ParentBlock.GetJointBySide(bearing.Side);
            if (joint != null)
            {
                joint.targetRotation = Quaternion.Euler(Block.GetAxisBySide(bearing.Side) * WheelRotation);
            }
        }
    }
}
