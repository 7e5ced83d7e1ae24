using UnityEngine;

/// <summary>
/// A hinge on one side of a block; neutral until an engine or a seat takes it.
/// </summary>
public class Bearing : MonoBehaviour
{
    public bool IsNeutral = true;
    public bool IsControlledByEngine;
    public bool IsControlledBySeat;
    public Block ParentBlock;
    public Side Side;
    public GameObject RotationIcon;
    public GameObject RootObject;
}
