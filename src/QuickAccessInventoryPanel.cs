/*
 * Shows the QuickAccess slots as a row of buttons, each displaying its item's icon or an empty
 * color. Init paints every button from QuickAccess.Items, where -1 marks an empty slot and any
 * other value is an index into Inventory.Items. OnItemAdded and OnItemRemoved then repaint single
 * slots as items come and go.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuickAccessInventoryPanel : MonoBehaviour
{
    public Inventory Inventory;

    public QuickAccess QuickAccess;

    public GameObject[] Buttons;
    public Color EmptyColor;
    public Color ItemColor;

    public void Init()
    {
        // Button i shows QuickAccess slot i, so Items must be at least as long as Buttons.
        for (int i = 0; i < Buttons.Length; i++)
        {
            GameObject button = Buttons[i];
            Image image = button.GetComponent<UnityEngine.UI.Image>();
            image.color = this.QuickAccess.Items[i] == -1 ? this.EmptyColor : this.ItemColor;
            image.sprite = this.QuickAccess.Items[i] == -1 ? null : this.Inventory.Items[this.QuickAccess.Items[i]].Icon;

        }
    }

    public void OnItemAdded(int index, int itemIndex)
    {
        // itemIndex points into Inventory.Items, while index is the slot and button position.
        ItemDescription item = this.Inventory.Items[itemIndex];
        Image image = Buttons[index].GetComponent<UnityEngine.UI.Image>();
        image.sprite = item.Icon;
        image.color = this.ItemColor;
    }

    public void OnItemRemoved(int index)
    {
        Image image = Buttons[index].GetComponent<UnityEngine.UI.Image>();
        image.color = this.EmptyColor;
        image.sprite = null;
    }
}
