using UnityEngine;

/// <summary>
/// Sits on a collider that belongs to a block elsewhere in the hierarchy.
/// </summary>
public class BlockProxy : MonoBehaviour
{
    public Block Block;
}
