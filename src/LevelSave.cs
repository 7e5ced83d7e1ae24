/*
 * Plain serializable records that make up one save file, which SaveManager writes and reads
 * through Newtonsoft JSON. A LevelSave holds the player pose, the quick-access slots, the ground
 * root and the dynamic roots, and each root lists its multiblocks and bearings. Records point at
 * each other by GUID strings (joint bodies, bearing joints, outgoing connections and the
 * multiblock attached to a bearing). SaveManager.BuildLevel resolves these after recreating every
 * root.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelSave
{
    /// <summary>
    /// Must equal SaveManager.SAVER_VERSION, or LoadGame refuses the file.
    /// </summary>
    public int Version;
    public string MapName;

    public Vector3 PlayerPosition;
    public Quaternion PlayerRotation;
    /// <summary>
    /// Copied slot by slot from QuickAccess.Items, where -1 marks an empty slot.
    /// </summary>
    public List<int> QuickAccess;

    /// <summary>
    /// For the ground root only GUID, Multiblocks and Bearings are filled; its pose, mass and joint
    /// fields stay at their defaults.
    /// </summary>
    public RootSave GroundRoot;
    public List<RootSave> DynamicRoots = new List<RootSave>();
}

[System.Serializable]
public class RootSave
{
    public List<MultiblockSave> Multiblocks;
    public Vector3 Position;
    public Quaternion Rotation;
    public float Mass;
    public string GUID;
    public List<BearingSave> Bearings = new List<BearingSave>();
    public JointSave Joint;
    public string MultiblockAttachedToBearingGUID;
}

[System.Serializable]
public class BearingSave
{
    public Point BlockPoint;
    public Vector3 Position;
    public Quaternion Rotation;
    public int Multiplier;
    public Side Side;
    public bool IsNeutral;
    public bool IsControlledBySeat;
    public bool IsControlledByEngine;

    public ConnectionSave Connection;

    /// <summary>
    /// Only the field matching Side is ever set, and only when that side has a joint.
    /// </summary>
    public string BackJointGUID;
    public string ForwardJointGUID;
    public string UpJointGUID;
    public string DownJointGUID;
    public string LeftJointGUID;
    public string RightJointGUID;
}

[System.Serializable]
public class MultiblockSave
{
    public string GUID;
    public Vector3 Position;
    public Quaternion Rotation;
    public ToolType ItemType;
    public bool IsGrounded;

    /// <summary>
    /// At most one of these state records is filled, chosen by ItemType, together with Connection.
    /// Null sections are skipped when loading.
    /// </summary>
    public PushButtonSave PushButton;
    public SwitchSave Switch;
    public SensorSave Sensor;
    public ThrusterSave Thruster;
    public DriverSeatSave DriverSeat;
    public ConnectionSave Connection;
    public EngineSave Engine;
}

[System.Serializable]
public class ConnectionSave
{
    public ToolType ItemType;
    public string GUID;
    /// <summary>
    /// Counts OtherConnections on save; rebuilding uses only OutgoingConnections.
    /// </summary>
    public int ConnectionsCount;
    public List<string> OutgoingConnections = new List<string>();
}

[System.Serializable]
public class PushButtonSave
{
    public bool IsOn;
    public int Index;
}

[System.Serializable]
public class SwitchSave
{
    public bool IsOn;
    public int Index;
}

[System.Serializable]
public class SensorSave
{
    public bool SwitchMode;
    public int RayLength;
    public bool IsOn;
}

[System.Serializable]
public class ThrusterSave
{
    public float MaxForce;
    public float CurrentForce;
    public bool IsInputConnected;
}

[System.Serializable]
public class DriverSeatSave
{
    public float WheelRotation;
}

[System.Serializable]
public class EngineSave
{
    public float MaxSpeed;
    public float CurrentSpeed;
    public bool IsInputConnected;
}

[System.Serializable]
public class JointSave
{
    /// <summary>
    /// Null when the joint had no connected body carrying a Root.
    /// </summary>
    public string ConnectedBodyGUID;

    public Vector3 Anchor;
    public Vector3 Axis;
    public Vector3 ConnectedAnchor;
    public Vector3 SecondaryAxis;

    public ConfigurableJointMotion AngularXMotion;
    public ConfigurableJointMotion AngularYMotion;
    public ConfigurableJointMotion AngularZMotion;

    public JointDrive AngularXDrive;
    public JointDrive AngularYZDrive;
}
