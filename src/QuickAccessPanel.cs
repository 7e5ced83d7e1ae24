/*
 * Shows the quick-access slots the same way and adds a selected slot whose item decides the active
 * build tool. Init paints the buttons and selects slot 0. Clicking a button moves the selection
 * and switches the tool. Adding or removing an item in the selected slot switches BuildController
 * to that item's ItemType, or to ToolType.Nothing on removal.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuickAccessPanel : MonoBehaviour
{
    public Inventory Inventory;

    public QuickAccess QuickAccess;

    public GameObject[] Buttons;
    public Color EmptyColor;
    public Color ItemColor;

    public BuildController BuildController;

    public Transform Selection;
    int SelectedIndex;

    public void Init()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            GameObject button = Buttons[i];
            Image image = button.GetComponent<UnityEngine.UI.Image>();
            image.color = this.QuickAccess.Items[i] == -1 ? this.EmptyColor : this.ItemColor;
            image.sprite = this.QuickAccess.Items[i] == -1 ? null : this.Inventory.Items[this.QuickAccess.Items[i]].Icon;

        }

        this.SelectedIndex = 0;
        this.UpdateSelection();

    }

    public void OnItemAdded(int index, int itemIndex)
    {
        ItemDescription item = this.Inventory.Items[itemIndex];
        Image image = Buttons[index].GetComponent<UnityEngine.UI.Image>();
        image.sprite = item.Icon;
        image.color = this.ItemColor;

        // Only the selected slot drives the build tool, so filling any other slot leaves the
        // current tool alone.
        if (index == SelectedIndex)
        {
            this.BuildController.Change(item.ItemType);
        }
    }


    public void OnItemRemoved(int index)
    {
        Image image = Buttons[index].GetComponent<UnityEngine.UI.Image>();
        image.color = this.EmptyColor;
        image.sprite = null;

        // Emptying the selected slot drops the tool to Nothing at once.
        if (index == SelectedIndex)
        {
            this.BuildController.Change(ToolType.Nothing);
        }
    }

    public void OnButtonClicked(int index)
    {
        SelectedIndex = index;
        this.UpdateSelection();
        this.UpdateSelection();
    }

    private void UpdateSelection()
    {
        // Slots are spaced 100 units apart and centered on slot 2: slot 0 sits at x = -200 and
        // slot 4 at x = 200, always at height 50.
        Selection.localPosition = new Vector3(100 * (SelectedIndex - 2), 50, 0);

        var itemIndex = this.QuickAccess.Items[SelectedIndex];
        var toolType = ToolType.Nothing;
        // An empty slot (-1) leaves the tool at ToolType.Nothing; otherwise the tool is the item's
        // ItemType.
        if (itemIndex != -1)
        {
            ItemDescription item = this.Inventory.Items[itemIndex];
            toolType = item.ItemType;
        }

        this.BuildController.Change(toolType);
    }
}
