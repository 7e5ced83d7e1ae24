/*
 * Wheel placement tool. WheelPreviewUpdater moves a preview onto the aimed block on every physics
 * step, and OnUse spawns the wheel prefab at the preview's position and rotation if the preview is
 * shown and not overlapping anything. On a block with no bearing at that point, the wheel becomes
 * a child of the block. With a bearing, the wheel goes under a new rigidbody holder that is joined
 * to the block's root by a ConfigurableJoint. The joint locks all movement, frees one rotation
 * axis chosen by the block side, and gets a drive that depends on what controls the bearing.
 */
using UnityEngine;

public class WheelControl : IControl
{
    public GameObject Preview;
    public GameObject Prefab;
    public WheelPreviewUpdater PreviewUpdater;
    public float Mass = Consts.WheelMass;

    public void OnEnter()
    {
    }

    public void onExit()
    {
        this.Preview.SetActive(false);
    }

    public void OnFixedUpdate()
    {
        PreviewUpdater.FixedUpdate();
    }

    public void OnUse()
    {
        // Placement needs a visible preview; a missing Preview component or an overlap cancels the
        // use without any effect.
        if (this.Preview.activeSelf)
        {
            var preview = this.Preview.GetComponentInChildren<Preview>();
            if (preview == null)
            {
                return;
            }
            if (preview.IsCollided)
            {
                return;
            }

            // The default parent is the hit collider's transform; when that is a block, the
            // block's root is used instead, so the wheel joins the whole assembly.
            var transform = PreviewUpdater.TargetObject;

            var block = PreviewUpdater.TargetObject.GetComponent<Block>();
            if (block != null)
            {
                transform = block.Root.transform;
            }

            // The preview is hidden before spawning; the updater shows it again on its next block
            // hit.
            this.Preview.SetActive(false);

            var newObject = GameObject.Instantiate(
                Prefab,
                this.Preview.transform.position,
                this.Preview.transform.rotation,
                transform);

            if (block != null)
            {
                // With no bearing at that point, the wheel becomes a fixed child of the block
                // itself.
                if (!block.IsThereBearing(newObject))
                {
                    newObject.transform.parent = block.transform;
                }
                else
                {
                    // The holder gets its own Rigidbody of mass Mass and starts at the root's
                    // position and rotation, so the wheel can turn relative to the block through
                    // the joint.
                    var bearingGameObject = new GameObject("object");
                    var root = bearingGameObject.AddComponent<Root>();
                    var bearingRigidbody = bearingGameObject.AddComponent<Rigidbody>();
                    bearingRigidbody.mass = this.Mass;
                    bearingGameObject.transform.position = block.Root.transform.position;
                    bearingGameObject.transform.rotation = block.Root.transform.rotation;
     
                    newObject.transform.parent = root.transform;

                    var joint = bearingGameObject.AddComponent<ConfigurableJoint>();
                    joint.massScale = Consts.JointMassScale;

                    // If the root has no Rigidbody, the joint gets no connected body, which in
                    // Unity ties it to a fixed point in the world.
                    if (block.Root.GetComponent<Rigidbody>() != null)
                    {
                        joint.connectedBody = block.Root.GetComponent<Rigidbody>();
                    }
                    else
                    {
                        joint.connectedBody = null;
                    }

                    var bearingObj = block.GetBearing(newObject.transform.position);

                    // All rotation is locked first. The switch then frees only the axis for the
                    // wheel's side and stores the joint on the block under that side. For example,
                    // a Right-side wheel turns about X and is stored in RightBearingJoint. A side
                    // that matches no case leaves every axis locked and stores nothing.
                    joint.angularXMotion = ConfigurableJointMotion.Locked;
                    joint.angularYMotion = ConfigurableJointMotion.Locked;
                    joint.angularZMotion = ConfigurableJointMotion.Locked;

                    switch (block.GetSideByPosition(newObject.transform.position))
                    {
                        case Side.Forward:
                            joint.angularZMotion = ConfigurableJointMotion.Free;
                            block.ForwardBearingJoint = joint;
                            break;
                        case Side.Back:
                            joint.angularZMotion = ConfigurableJointMotion.Free;
                            block.BackBearingJoint = joint;
                            break;
                        case Side.Right:
                            joint.angularXMotion = ConfigurableJointMotion.Free;
                            block.RightBearingJoint = joint;
                            break;
                        case Side.Left:
                            joint.angularXMotion = ConfigurableJointMotion.Free;
                            block.LeftBearingJoint = joint;
                            break;
                        case Side.Up:
                            joint.angularYMotion = ConfigurableJointMotion.Free;
                            block.UpBearingJoint = joint;
                            break;
                        case Side.Bottom:
                            joint.angularYMotion = ConfigurableJointMotion.Free;
                            block.DownBearingJoint = joint;
                            break;
                    }

                    // Linear motion is locked on all three axes, so the holder stays attached and
                    // can only rotate.
                    joint.zMotion = joint.yMotion = joint.xMotion = ConfigurableJointMotion.Locked;

                    // Neutral drive is the default. An engine-controlled bearing overrides it with
                    // EngineOnDrive, and a seat-controlled one with ControlledBySeatDrive; the
                    // engine check comes first and wins if both apply.
                    joint.angularXDrive = Consts.EngineNeutralDrive;
                    joint.angularYZDrive = Consts.EngineNeutralDrive;

                    var bearing = bearingObj.GetComponentInChildren<Bearing>();

                    if (bearing.IsControlledByEngine)
                    {
                        joint.angularXDrive = Consts.EngineOnDrive;
                        joint.angularYZDrive = Consts.EngineOnDrive;
                    }
                    else if (bearing.IsControlledBySeat)
                    {
                        joint.angularXDrive = Consts.ControlledBySeatDrive;
                        joint.angularYZDrive = Consts.ControlledBySeatDrive;
                    }
                    
                    // The anchor is the block's position in the holder's local space, so the pivot
                    // sits at the block rather than at the root.
                    var blockPos = bearingGameObject.transform.InverseTransformPoint(block.transform.position);
                    joint.anchor = blockPos;
                }
            }
        }
    }
}
