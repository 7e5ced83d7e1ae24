/*
 * Moves any colliding object's transform to the position of Point.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{
    public Transform Point;

    private void OnCollisionEnter(Collision collision)
    {
        collision.transform.position = Point.position;
    }
}
