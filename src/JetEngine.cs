using UnityEngine;

/// <summary>
/// Pushes its Root's body along its own forward each physics step; with no input linked it pushes
/// with MaxForce.
/// </summary>
public class JetEngine : MonoBehaviour
{
    public float MaxForce = 10f;
    public float CurrentForce = 10f;
    public bool IsInputConnected;

    void FixedUpdate()
    {
        if (!IsInputConnected)
        {
            CurrentForce = MaxForce;
        }
        var body = GetComponent<MultiBlock>().Root.GetComponent<Rigidbody>();
        if (body != null)
        {
            body.AddForce(transform.forward * CurrentForce * Consts.JetThrustMultiplier);
        }
    }
}
