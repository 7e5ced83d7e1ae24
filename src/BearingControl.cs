/*
 * Tool mode for placing a bearing. Physics steps are passed on to the preview updater, leaving the
 * mode hides the preview, and using it attaches a copy of the prefab where the preview stands.
 */
using UnityEngine;

public class BearingControl : IControl
{
    public GameObject Preview;
    public GameObject Prefab;

    public BearingPreviewUpdater PreviewUpdater;

    public void OnEnter()
    {
    }

    public void onExit()
    {
        Preview.SetActive(false);
    }

    public void OnFixedUpdate()
    {
        PreviewUpdater.FixedUpdate();
    }

    public void OnUse()
    {
        if (Preview.activeSelf)
        {
            Transform hit = PreviewUpdater.TargetObject;
            Block targetblock = PreviewUpdater.TargetObject.GetComponent<Block>();
            if (targetblock != null)
            {
                hit = targetblock.Root.transform;
                Preview.SetActive(false);

                // Only a target with a Block gets a bearing. The copy keeps the preview's world
                // pose and ends up parented to that block, which then receives it through
                // SetBearing.
                GameObject go = Object.Instantiate(Prefab, Preview.transform.position, Preview.transform.rotation, hit);
                go.transform.parent = targetblock.transform;
                targetblock.SetBearing(go);
            }
        }
    }
}
