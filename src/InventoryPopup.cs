/*
 * Shows a fixed grid of 36 item buttons that mirrors the Inventory list, and lets the player
 * inspect items and add them to QuickAccess. Init runs once: it clones the first button to fill
 * the grid and wires each button's click to OnItemClick with that button's slot number. One click
 * selects and describes an item. A second click on the same slot within Consts.DoubleClickInterval
 * adds the selected item to quick access. The selected index and the credit URL are kept between
 * clicks for the add and credits actions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryPopup : MonoBehaviour
{
    public GameObject DarkBack;
    public Inventory Inventory;
    public QuickAccess QuickAccess;
    public GameObject FirstButton;
    public Color EmptyColor;
    public Color ItemColor;
    public Transform Selection;
    public Text ItemName;
    public Text ItemDescription;
    public Text Credit;
    /// <summary>
    /// -1 means nothing is selected yet, and OnAddToQuickAccessClick does nothing until an item
    /// click sets it.
    /// </summary>
    int SelectedIndex = -1;
    private string _creditUrl;
    List<GameObject> _items = new List<GameObject>();
    int _lastClickedItemIndex;
    float _lastClickedItemTime;

    public void Init()
    {
        var parentTransform = FirstButton.transform.parent;
        this._items.Add(FirstButton);
        // Starts at 1 because the template button itself is slot 0; the clones share its parent,
        // so they land in the same layout.
        for (var i = 1; i < 36; i++)
        {
            var newButton = GameObject.Instantiate(FirstButton, parentTransform);
            _items.Add(newButton);
        }
        for (var i = 0; i < 36; i++)
        {
            var button = _items[i];
            var buttonComp = button.GetComponent<UnityEngine.UI.Button>();
            var image = button.GetComponent<UnityEngine.UI.Image>();
            // Slots past the end of Inventory.Items get no sprite and so take EmptyColor; with 10
            // items, for example, slots 10 to 35 show as empty.
            image.sprite = i < Inventory.Items.Count ? Inventory.Items[i].Icon : null;
            image.color = image.sprite != null ? ItemColor : EmptyColor;
            // The loop variable is copied so that each listener captures its own slot number
            // instead of the single variable the for loop shares.
            var index = i;
            buttonComp.onClick.AddListener(() => OnItemClick(index));
        }

        ItemName.text = string.Empty;
        ItemDescription.text = string.Empty;
        Selection.gameObject.SetActive(false);
    }

    public void ShowPopup()
    {
        Analytics.LogEvent("show inventory");
        this.gameObject.SetActive(true);
        this.DarkBack.SetActive(true);
    }

    public void Close()
    {
        Analytics.LogEvent("close inventory");
        this.DarkBack.SetActive(false);
        this.gameObject.SetActive(false);
        Ads.ShowInterstitial();
    }

    public void OnItemClick(int index)
    {
        // A repeat click on the same slot before the interval runs out counts as a double click.
        // For example, with an interval of 0.3 and a first click at time 10.0, a click on that
        // slot at 10.2 adds the item to quick access.
        if (index == this._lastClickedItemIndex && this._lastClickedItemTime + Consts.DoubleClickInterval > Time.time)
        {
            this.OnAddToQuickAccessClick();
        }
        else
        {
            Analytics.LogEvent("inventory item clicked");
            // A click on an empty slot is logged but changes neither the selection nor the
            // double-click timer.
            if (index >= Inventory.Items.Count)
            {
                return;
            }
            var item = this._items[index];
            Selection.gameObject.SetActive(true);
            Selection.position = item.transform.position;
            SelectedIndex = index;

            ItemName.text = Inventory.Items[index].Name;
            ItemDescription.text = Inventory.Items[index].Description;
            Credit.text = Inventory.Items[index].CreditText;
            this._creditUrl = Inventory.Items[index].CreditUrl;
            this._lastClickedItemTime = Time.time;
            this._lastClickedItemIndex = index;
        }
    }

    public void OnAddToQuickAccessClick()
    {
        Analytics.LogEvent("add to quick access clicked");
        if (SelectedIndex != -1)
        {
            Analytics.LogEvent("added to quick access");
            QuickAccess.AddItem(SelectedIndex);
        }
    }

    public void OnQuickAccessItemRemovedClicked(int index)
    {
        Analytics.LogEvent("removed from quick access");
        QuickAccess.RemoveItem(index);
    }

    public void OnCreditsClicked()
    {

        Analytics.LogEvent("Credits " + this.ItemName.text + " clicked");
        Application.OpenURL(this._creditUrl);
    }
}
