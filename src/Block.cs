/*
 * Keeps track of what is attached to one cell: the six bearing slots, the six joint slots, which
 * sides accept attachments, and a speed multiplier for each side. Every lookup based on a position
 * goes through GetSideByPosition. It converts a world point into the block's local space and picks
 * the axis with the largest magnitude, so a rotated block still maps points to its own sides.
 * SetBearing stores a bearing object in the slot for its side and tells the Bearing component its
 * parent and side. SetSpeed later drives the joint stored on a side, using that side's axis and
 * multiplier.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One grid cell of a Root. Holds the bearing and the bearing joint on each of its six sides; a
/// side is found from a position by the local axis the position lies most along.
/// </summary>
public class Block : MonoBehaviour
{
    /// <summary>
    /// IsTherePlaceForNewBearingAndNoBlock reads this Root's matrix and its CalculatePoint.
    /// </summary>
    public Root Root;
    public MultiBlock MultiBlock;
    public Point PointInRoot;
    public bool IsGrounded;
    public GameObject EffectPrefab;
    public AudioClip DeleteSound;

    /// <summary>
    /// A null slot means that side has no bearing. GetListOfBearings tests slots with Unity's
    /// object truth check, which also treats a destroyed object as empty.
    /// </summary>
    public GameObject ForwardBearing;
    public GameObject BackBearing;
    public GameObject LeftBearing;
    public GameObject RightBearing;
    public GameObject UpBearing;
    public GameObject DownBearing;

    /// <summary>
    /// These are set through SetJointBySide. A side with no joint makes SetSpeed do nothing.
    /// </summary>
    public ConfigurableJoint ForwardBearingJoint;
    public ConfigurableJoint BackBearingJoint;
    public ConfigurableJoint LeftBearingJoint;
    public ConfigurableJoint RightBearingJoint;
    public ConfigurableJoint UpBearingJoint;
    public ConfigurableJoint DownBearingJoint;

    /// <summary>
    /// The sides along which this block joins its neighbours; the others take no attachments.
    /// </summary>
    public bool ConnectsForward = true;
    public bool ConnectsBack = true;
    public bool ConnectsLeft = true;
    public bool ConnectsRight = true;
    public bool ConnectsUp = true;
    public bool ConnectsDown = true;

    /// <summary>
    /// Speed multiplier of each side's bearing, indexed by Side.
    /// </summary>
    public int[] Multipliers = { 1, 1, 1, 1, 1, 1 };

    public bool IsNormalBlocked(Vector3 normal)
    {
        // The world-space normal is added to the block's position and converted to local space, so
        // the side follows the block's rotation. On a block turned 90 degrees about y, a world +x
        // normal becomes local +z and is checked against ConnectsForward.
        switch (GetSideByPosition(transform.position + normal))
        {
            case Side.Forward:
                return !ConnectsForward;
            case Side.Back:
                return !ConnectsBack;
            case Side.Left:
                return !ConnectsLeft;
            case Side.Right:
                return !ConnectsRight;
            case Side.Up:
                return !ConnectsUp;
            default:
                return !ConnectsDown;
        }
    }

    public Side GetSideByPosition(Vector3 position)
    {
        // Working in local space also cancels the block's scale before the axes are compared.
        var local = transform.InverseTransformPoint(position);
        var x = Mathf.Abs(local.x);
        var y = Mathf.Abs(local.y);
        var z = Mathf.Abs(local.z);
        // Ties favour z, then x. Local (0.3, 0.3, 0.3) gives Forward, and (0.3, 0.3, 0.1) gives
        // Right. A point at the exact centre gives Back, because local.z is not above 0.
        if (z >= x && z >= y)
        {
            return local.z > 0 ? Side.Forward : Side.Back;
        }
        if (x >= y)
        {
            return local.x > 0 ? Side.Right : Side.Left;
        }
        return local.y > 0 ? Side.Up : Side.Bottom;
    }

    public GameObject GetBearing(Vector3 position)
    {
        return GetBearingBySide(GetSideByPosition(position));
    }

    public bool IsThereBearing(GameObject go)
    {
        return GetBearing(go.transform.position) != null;
    }

    public void SetBearing(GameObject go)
    {
        // The side comes from the object's current position, so the object must already sit on its
        // face when this is called.
        var side = GetSideByPosition(go.transform.position);
        switch (side)
        {
            case Side.Forward:
                ForwardBearing = go;
                break;
            case Side.Back:
                BackBearing = go;
                break;
            case Side.Left:
                LeftBearing = go;
                break;
            case Side.Right:
                RightBearing = go;
                break;
            case Side.Up:
                UpBearing = go;
                break;
            case Side.Bottom:
                DownBearing = go;
                break;
        }
        // The Bearing component is searched for in the children, since the bearing prefab keeps it
        // on its disk child.
        var bearing = go.GetComponentInChildren<Bearing>();
        bearing.ParentBlock = this;
        bearing.Side = side;
    }

    /// <summary>
    /// The preview stands on the aimed face; twice its offset from the centre is the cell across.
    /// </summary>
    public bool IsTherePlaceForNewBearingAndNoBlock(GameObject preview)
    {
        if (GetBearing(preview.transform.position) != null)
        {
            return false;
        }
        // For a block at (0, 0, 0) with the preview on its forward face at (0, 0, 0.5), across is
        // (0, 0, 1). The check passes only if that point is not a key in the Root's matrix.
        var across = transform.position + (preview.transform.position - transform.position) * 2f;
        return !Root.GetMatrix().ContainsKey(Root.CalculatePoint(Root.transform, across));
    }

    public List<Bearing> GetListOfBearings()
    {
        var bearings = new List<Bearing>();
        // Slots are read in the order Forward, Back, Left, Right, Up, Down. Empty sides are
        // skipped, so the list has between 0 and 6 entries.
        foreach (var go in new[] { ForwardBearing, BackBearing, LeftBearing, RightBearing, UpBearing, DownBearing })
        {
            if (go)
            {
                bearings.Add(go.GetComponentInChildren<Bearing>());
            }
        }
        return bearings;
    }

    private GameObject GetBearingBySide(Side side)
    {
        switch (side)
        {
            case Side.Forward:
                return ForwardBearing;
            case Side.Back:
                return BackBearing;
            case Side.Left:
                return LeftBearing;
            case Side.Right:
                return RightBearing;
            case Side.Up:
                return UpBearing;
            // The default branch covers Bottom.
            default:
                return DownBearing;
        }
    }

    public ConfigurableJoint GetJointBySide(Side side)
    {
        switch (side)
        {
            case Side.Forward:
                return ForwardBearingJoint;
            case Side.Back:
                return BackBearingJoint;
            case Side.Left:
                return LeftBearingJoint;
            case Side.Right:
                return RightBearingJoint;
            case Side.Up:
                return UpBearingJoint;
            default:
                return DownBearingJoint;
        }
    }

    public void SetJointBySide(Side side, ConfigurableJoint joint)
    {
        switch (side)
        {
            case Side.Forward:
                ForwardBearingJoint = joint;
                break;
            case Side.Back:
                BackBearingJoint = joint;
                break;
            case Side.Left:
                LeftBearingJoint = joint;
                break;
            case Side.Right:
                RightBearingJoint = joint;
                break;
            case Side.Up:
                UpBearingJoint = joint;
                break;
            case Side.Bottom:
                DownBearingJoint = joint;
                break;
        }
    }

    public int GetMultiplierBySide(Side side)
    {
        // The numeric value of the Side is used directly as the index into Multipliers.
        return Multipliers[(int)side];
    }

    /// <summary>
    /// The axis a bearing on that side frees: z for forward/back, x for right/left, y for up/bottom.
    /// </summary>
    public static Vector3 GetAxisBySide(Side side)
    {
        switch (side)
        {
            case Side.Forward:
            case Side.Back:
                return Vector3.forward;
            case Side.Left:
            case Side.Right:
                return Vector3.right;
            default:
                return Vector3.up;
        }
    }

    public void SetSpeed(Side side, float speed)
    {
        var joint = GetJointBySide(side);
        if (joint != null)
        {
            // For the Left side at speed 10 with multiplier 1, the target is (10, 0, 0). Setting
            // that side's multiplier to 2 gives (20, 0, 0).
            joint.targetAngularVelocity = GetAxisBySide(side) * speed * GetMultiplierBySide(side);
        }
    }
}
