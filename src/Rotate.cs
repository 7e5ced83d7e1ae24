/*
 * Spins the object about its own up axis at two degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(Vector3.up, 2 * Time.deltaTime);
    }
}
