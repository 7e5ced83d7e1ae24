using UnityEngine;

/// <summary>
/// Reports whether the placement preview overlaps anything, counting colliders as SensorRay does.
/// </summary>
public class Preview : MonoBehaviour
{
    public bool IsCollided;

    public int collidedCount = 0;

    void OnTriggerEnter(Collider other)
    {
        collidedCount++;
        IsCollided = true;
    }

    void OnTriggerExit(Collider other)
    {
        collidedCount--;
        if (collidedCount <= 0)
        {
            collidedCount = 0;
            IsCollided = false;
        }
    }

    void OnDisable()
    {
        IsCollided = false;
        collidedCount = 0;
    }
}
