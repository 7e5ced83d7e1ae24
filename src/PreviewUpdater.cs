/*
 * Two preview placers, each run once per physics step. Each casts a ray forward from
 * PointOfViewTransform, up to Consts.RayLength against PreviewLayerMask, then moves Preview to a
 * snapped pose and shows it only for a usable hit; otherwise it hides it. BearingPreviewUpdater
 * places a bearing against a block face, reached directly or through a multiblock, and needs the
 * block to confirm there is room. MultiBlockPreviewUpdater snaps to a half-unit grid in the frame
 * of a block root, terrain root or multiblock. TargetObject is written only on success, so it can
 * hold an old value while the preview is hidden, which is why MultiblockControl checks
 * Preview.activeSelf first.
 */
using UnityEngine;

public class BearingPreviewUpdater
{
    public Transform TargetObject;
    public Transform PointOfViewTransform;
    public GameObject Preview;
    public LayerMask PreviewLayerMask;

    public void FixedUpdate()
    {
        var fwd = PointOfViewTransform.forward;
        RaycastHit hitInfo;
        if (Physics.Raycast(PointOfViewTransform.position, fwd, out hitInfo, Consts.RayLength, PreviewLayerMask))
        {
            var block = hitInfo.collider.transform.GetComponent<Block>();
            if (block != null)
            {
                var blockPos = hitInfo.collider.transform.position;
                // 0.5f * 0.5f is 0.25, so the preview sits a quarter unit out from the block
                // center along the normal; a block at (2,3,4) hit on its top gives (2,3.25,4).
                var predictedPos = blockPos + hitInfo.normal * 0.5f * 0.5f;
                // Points the preview out along the normal, using the block root's up as the up
                // hint.
                var rotation = Quaternion.LookRotation(hitInfo.normal, block.Root.transform.up);
                Preview.transform.position = predictedPos;
                Preview.transform.rotation = rotation;
                // The block decides whether the preview has room and no block in its way.
                if (block.IsTherePlaceForNewBearingAndNoBlock(Preview))
                {
                    Preview.SetActive(true);
                    TargetObject = hitInfo.collider.transform;
                }
                else
                {
                    Preview.SetActive(false);
                }
            }
            else if (hitInfo.collider.GetComponent<MultiBlock>() || hitInfo.collider.GetComponent<MultiBlockProxy>())
            {
                var multiBlock = hitInfo.collider.transform.GetComponent<MultiBlock>();
                if(multiBlock == null)
                {
                    multiBlock = hitInfo.collider.transform.GetComponent<MultiBlockProxy>().MultiBlock;
                }
                block = multiBlock.Root.GetBlockFromMultiBlock(hitInfo.point, hitInfo.normal);
                if(block == null)
                {
                    Preview.SetActive(false);
                }
                else if (IsContactGood(hitInfo.point, hitInfo.normal, block.transform))
                {
                    var blockPos = block.transform.position;
                    var predictedPos = blockPos + hitInfo.normal * 0.5f * 0.5f;
                    var rotation = Quaternion.LookRotation(hitInfo.normal, block.Root.transform.up);
                    Preview.transform.position = predictedPos;
                    Preview.transform.rotation = rotation;
                    if (block.IsTherePlaceForNewBearingAndNoBlock(Preview))
                    {
                        Preview.SetActive(true);
                        TargetObject = block.transform;
                    }
                    else
                    {
                        Preview.SetActive(false);
                    }
                }
                else
                {
                    Preview.SetActive(false);
                }
            }
            else
            {
                Preview.SetActive(false);
            }
        }
        else
        {
            Preview.SetActive(false);
        }
    }

    private bool IsContactGood(Vector3 point, Vector3 normal, Transform block)
    {
        // Unity's Vector3 == allows only a tiny tolerance, so the normal must match a block axis
        // almost exactly. The distance test accepts 0.2 to 0.3 from the center.
        return (normal == block.up || normal == block.right || normal == block.forward ||
                normal == -block.up || normal == -block.right || normal == -block.forward) &&
               Mathf.Abs(Vector3.Distance(point, block.position) - 0.25f) < 0.05f;
    }
}

public class MultiBlockPreviewUpdater
{
    public Transform TargetObject;
    public Transform PointOfViewTransform;
    public GameObject Preview;
    public LayerMask PreviewLayerMask;
    /// <summary>
    /// Written on every hit, before any check, so these stay current even while the preview is
    /// hidden.
    /// </summary>
    public Vector3 ContactPoint;
    public Vector3 ContactNormal;

    public void FixedUpdate()
    {
        var fwd = PointOfViewTransform.forward;
        RaycastHit hitInfo;
        if (Physics.Raycast(PointOfViewTransform.position, fwd, out hitInfo, Consts.RayLength, PreviewLayerMask))
        {
            ContactPoint = hitInfo.point;
            ContactNormal = hitInfo.normal;
            // A collider may carry a BlockProxy instead of the Block itself.
            var block = hitInfo.collider.transform.GetComponent<Block>();
            if (block == null)
            {
                var blockProxy = hitInfo.collider.transform.GetComponent<BlockProxy>();
                if(blockProxy != null)
                {
                    block = blockProxy.Block;
                }
            }
            if (block != null)
            {
                // Nudges 0.05 along the normal into the empty cell next to the face. Then
                // floor(v*2)/2 + 0.25 snaps to 0.5-wide cells centered at odd quarters: a local x
                // of 0.6 gives floor(1.2)=1 and then 0.75, while -0.1 gives floor(-0.2)=-1 and
                // then -0.25.
                var shouldBePoint = hitInfo.point + hitInfo.normal * 0.05f;
                var localPos = block.Root.transform.InverseTransformPoint(shouldBePoint);
                var predictedLocalPos = new Vector3(Mathf.Floor(localPos.x * 2f) / 2f + 0.25f, Mathf.Floor(localPos.y * 2f) / 2f + 0.25f, Mathf.Floor(localPos.z * 2f) / 2f + 0.25f);
                var predictedPos = block.Root.transform.TransformPoint(predictedLocalPos);
                Preview.transform.position = predictedPos;
                Preview.transform.rotation = block.Root.transform.rotation;
                Preview.SetActive(true);
                TargetObject = hitInfo.collider.transform;
            }
            else if (hitInfo.collider.tag.Equals("Terrain"))
            {
                var parent = hitInfo.collider.GetComponent<TerrainRootProxy>().Root.transform;
                var shouldBePoint = hitInfo.point + hitInfo.normal * 0.05f;
                var localPos = parent.InverseTransformPoint(shouldBePoint);
                var predictedLocalPos = new Vector3(Mathf.Floor(localPos.x * 2f) / 2f + 0.25f, Mathf.Floor(localPos.y * 2f) / 2f + 0.25f, Mathf.Floor(localPos.z * 2f) / 2f + 0.25f);
                var predictedPos = parent.TransformPoint(predictedLocalPos);
                Preview.transform.position = predictedPos;
                Preview.transform.rotation = parent.rotation;
                Preview.SetActive(true);
                TargetObject = hitInfo.collider.transform;
            }
            else if (hitInfo.collider.transform.GetComponent<MultiBlock>() != null || hitInfo.collider.transform.GetComponent<MultiBlockProxy>() != null)
            {
                var mb = hitInfo.collider.transform.GetComponent<MultiBlock>();
                if(mb == null)
                {
                    mb = hitInfo.collider.transform.GetComponent<MultiBlockProxy>().MultiBlock;
                }
                var shouldBePoint = hitInfo.point + hitInfo.normal * 0.05f;
                var localPos = mb.transform.InverseTransformPoint(shouldBePoint);
                // This rounding differs from the others and lands on multiples of 0.5 in the
                // multiblock's frame: x 0.3 gives floor(1.1)=1 and then 0.5, while x 0.2 gives
                // floor(0.9)=0 and then 0.
                var predictedLocalPos = new Vector3(Mathf.Floor((localPos.x + 0.25f) * 2f) / 2f, Mathf.Floor((localPos.y + 0.25f) * 2f) / 2f, Mathf.Floor((localPos.z + 0.25f) * 2f) / 2f);
                var predictedPos = mb.transform.TransformPoint(predictedLocalPos);
                Preview.transform.position = predictedPos;
                Preview.transform.rotation = mb.transform.rotation;
                // Shown first, then hidden again if no block is found or the contact fails the
                // axis test.
                Preview.SetActive(true);
                block = mb.Root.GetBlockFromMultiBlock(hitInfo.point, hitInfo.normal);
                if(block == null)
                {
                    Preview.SetActive(false);
                } else if (IsContactGood(hitInfo.point, hitInfo.normal, block.transform))
                {
                    TargetObject = block.transform;
                }
                else
                {
                    Preview.SetActive(false);
                }
            }
            else
            {
                Preview.SetActive(false);
            }
        }
        else
        {
            Preview.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike the bearing version, this checks only that the normal is axis-aligned, with no
    /// distance test.
    /// </summary>
    private bool IsContactGood(Vector3 point, Vector3 normal, Transform block)
    {
        return normal == block.up || normal == block.right || normal == block.forward ||
                normal == -block.up || normal == -block.right || normal == -block.forward;
    }
}
