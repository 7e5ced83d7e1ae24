/*
 * Places a multiblock prefab at the spot its preview shows when the player uses the tool, after a
 * short lockout that starts on entry. OnUse reads TargetObject, ContactPoint and ContactNormal,
 * which MultiBlockPreviewUpdater stored during its last FixedUpdate, so OnFixedUpdate has to run
 * before a placement can work. The new instance is parented under the root of the targeted block
 * or terrain. If the block reports no bearing there, the instance joins that root directly. If it
 * does, the instance gets its own rigidbody root, tied back by a ConfigurableJoint that can rotate
 * on one axis.
 */
using UnityEngine;

public class MultiblockControl : IControl
{
    public GameObject Preview;
    public GameObject Prefab;
    public MultiBlockPreviewUpdater PreviewUpdater;
    public AudioSource AudioSource;
    /// <summary>
    /// Time of the last OnEnter; OnUse ignores input until Consts.EnablePlaceAfter seconds have
    /// passed since then.
    /// </summary>
    private float _enterTime;

    public void OnEnter()
    {
        _enterTime = Time.time;
        // Quits the application unless its identifier matches the one written here.
        if (Application.identifier != "com.scrap.mechanic")
        {
            Application.Quit();
        }
    }

    public void onExit()
    {
        // Hides the preview so it does not stay visible after this control is left.
        Preview.SetActive(false);
    }

    public void OnFixedUpdate()
    {
        // Moves the preview and stores the target, contact point and contact normal that OnUse
        // reads.
        PreviewUpdater.FixedUpdate();
    }

    public void OnUse()
    {
        // Each OnEnter restarts this lockout, so a use right after switching in is dropped.
        if(Time.time - _enterTime < Consts.EnablePlaceAfter)
        {
            return;
        }
        // An inactive preview means the updater found no valid target on its last step, so nothing
        // is placed.
        if (Preview.activeSelf)
        {
            var previewScript = Preview.GetComponentInChildren<Preview>();
            if(previewScript == null)
            {
                return;
            }
            // The preview reports an overlap, so placement is refused.
            if (previewScript.IsCollided)
            {
                return;
            }
            // The parent defaults to the hit transform. A terrain hit is redirected to its proxy's
            // root, and a block hit to the block's root; when both apply, the block check runs
            // last and wins.
            var rootTransform = PreviewUpdater.TargetObject;
            if (PreviewUpdater.TargetObject.tag.Equals("Terrain"))
            {
                rootTransform = PreviewUpdater.TargetObject.GetComponent<TerrainRootProxy>().Root.transform;
            }
            var block = PreviewUpdater.TargetObject.GetComponent<Block>();
            if(block != null)
            {
                rootTransform = block.Root.transform;
            }
            // The preview is hidden first, and the new object copies its position and rotation.
            Preview.SetActive(false);
            var multiblock = Object.Instantiate(Prefab, Preview.transform.position, Preview.transform.rotation, rootTransform);
            var multiblockScript = multiblock.GetComponent<MultiBlock>();
            AudioSource.clip = multiblockScript.PlaceSound;
            AudioSource.Play();

            // There are three outcomes: join the block's root, get a new bearing root, or join the
            // terrain root as grounded. For any other target, SetRoot is not called here before
            // the final Put.
            if (block != null)
            {
                if (!block.IsThereBearing(multiblock))
                {
                    multiblockScript.SetRoot(block.Root);
                }
                else
                {
                    // The bearing case makes a separate body. It is a new GameObject with Root and
                    // Rigidbody, placed at the block root's position with the block's own
                    // rotation, and the multiblock is reparented under it.
                    var bearingRoot = new GameObject("object");
                    var bearingScript = bearingRoot.AddComponent<Root>();
                    bearingRoot.AddComponent<Rigidbody>();
                    bearingRoot.transform.position = block.Root.transform.position;
                    bearingRoot.transform.rotation = block.transform.rotation;
                    multiblock.transform.parent = bearingScript.transform;
                    multiblockScript.SetRoot(bearingScript);
                    // When connectedBody stays null, the joint ties the new body to the world
                    // rather than to another rigidbody.
                    var joint = bearingRoot.AddComponent<ConfigurableJoint>();
                    joint.massScale = Consts.JointMassScale;
                    bearingScript.MultiblockAttachedToBearing = multiblockScript;
                    if (block.Root.GetComponent<Rigidbody>() != null)
                    {
                        joint.connectedBody = block.Root.GetComponent<Rigidbody>();
                    }
                    else
                    {
                        joint.connectedBody = null;
                    }
                    // The contact point is pushed one normal length outward, and that same point
                    // picks both the bearing object and the side.
                    var bearingParent = block.GetBearing(PreviewUpdater.ContactPoint + PreviewUpdater.ContactNormal);

                    // All rotation is locked first. The switch frees one axis for the chosen side
                    // (Z for forward and back, X for right and left, Y for up and bottom) and
                    // stores the joint in the block's matching slot. Any other side leaves
                    // everything locked.
                    joint.angularXMotion = ConfigurableJointMotion.Locked;
                    joint.angularYMotion = ConfigurableJointMotion.Locked;
                    joint.angularZMotion = ConfigurableJointMotion.Locked;
                    switch (block.GetSideByPosition(PreviewUpdater.ContactPoint + PreviewUpdater.ContactNormal))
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
                    // Linear motion is locked, so the new body can only spin about the freed axis.
                    joint.zMotion = joint.yMotion = joint.xMotion = ConfigurableJointMotion.Locked;
                    // The drive starts neutral. It becomes the engine drive if the bearing is
                    // engine-controlled, or else the seat drive if seat-controlled; the engine
                    // check comes first.
                    joint.angularXDrive = Consts.EngineNeutralDrive;
                    joint.angularYZDrive = Consts.EngineNeutralDrive;
                    var bearing = bearingParent.GetComponentInChildren<Bearing>();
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
                    joint.enableCollision = true;
                    // The anchor is the block's position in the new root's local space, so the
                    // rotation pivots at the hit block.
                    var localPos = bearingRoot.transform.InverseTransformPoint(block.transform.position);
                    joint.anchor = localPos;
                }
            }
            else if (PreviewUpdater.TargetObject.tag.Equals("Terrain"))
            {
                multiblockScript.SetRoot(PreviewUpdater.TargetObject.GetComponent<TerrainRootProxy>().Root.GetComponent<Root>());
                // Only terrain placements are marked grounded.
                multiblockScript.SetGrounded(true);
            }
            // Registers the multiblock with whichever root it ended up under.
            multiblockScript.Root.Put(multiblockScript);
        }
    }

}
