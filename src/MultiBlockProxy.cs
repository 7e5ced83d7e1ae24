using UnityEngine;

/// <summary>
/// Sits on a collider that belongs to a multiblock elsewhere in the hierarchy.
/// </summary>
public class MultiBlockProxy : MonoBehaviour
{
    public MultiBlock MultiBlock;
}
