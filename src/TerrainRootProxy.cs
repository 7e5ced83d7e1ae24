/*
 * A component whose only content is one GameObject reference named Root.
 */
using UnityEngine;

public class TerrainRootProxy : MonoBehaviour
{
    public GameObject Root;
}
