/*
 * Stores one inspector-set reference to a root GameObject and has no behaviour.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
    public GameObject RootObject;
}
