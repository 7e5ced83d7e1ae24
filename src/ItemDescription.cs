/*
 * Serializable, so each Inventory.Items entry can be edited in Unity's inspector.
 */
using UnityEngine;

[System.Serializable]
public class ItemDescription
{
    public string Name;
    public string Description;
    public Sprite Icon;
    public string CreditText;
    public string CreditUrl;
    public ToolType ItemType;
}
