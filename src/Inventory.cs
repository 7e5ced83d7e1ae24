using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every item the player can put on the quick-access bar, in inventory order.
/// </summary>
public class Inventory : MonoBehaviour
{
    public List<ItemDescription> Items = new List<ItemDescription>();
}
