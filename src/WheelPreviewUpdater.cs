/*
 * On each physics step, casts a ray from the point of view along its forward direction. A hit on a
 * Block places and shows the preview outside the hit face and records that block as TargetObject.
 * A hit on anything else hides the preview and clears the target, and a miss changes neither.
 */
using UnityEngine;

public class WheelPreviewUpdater
{
    public Transform TargetObject;
    public Transform PointOfViewTransform;
    public GameObject Preview;
    public LayerMask PreviewLayerMask;
    public float Width = 1f;

    public void FixedUpdate()
    {
        var ray = PointOfViewTransform.forward;
        RaycastHit hit;
        if (Physics.Raycast(PointOfViewTransform.position, ray, out hit, Consts.RayLength, PreviewLayerMask))
        {
            var block = hit.collider.transform.GetComponent<Block>();
            if (block != null)
            {
                var position = hit.collider.transform.position;
                // The offset is half a Width from the block's center along the face normal; with
                // Width 1 that is 0.5 units.
                var point = position + hit.normal * 0.5f * Width;
                // The preview faces outward along the normal, and the block root's up direction
                // keeps its roll steady.
                var rotation = Quaternion.LookRotation(hit.normal, block.Root.transform.up);
                this.Preview.transform.position = point;
                this.Preview.transform.rotation = rotation;
                this.Preview.SetActive(true);
                TargetObject = hit.collider.transform;
            }
            else
            {
                this.Preview.SetActive(false);
                TargetObject = null;
            }
        }
    }
}
