/*
 * Five quick-access slots holding item indices, with -1 meaning empty; each change is reported
 * through a callback.
 */
using System;

public class QuickAccess
{
    public int[] Items = new int[5] { -1, -1, -1, -1, -1 };

    public Action<int, int> OnItemAdded;
    public Action<int> OnItemRemoved;

    public void AddItem(int index)
    {
        // Example: with Items {7,-1,-1,-1,-1}, AddItem(3) fills slot 1 and raises OnItemAdded(1,
        // 3). When no slot is empty, nothing happens.
        var firstEmpty = GetFirstEmpty();
        if(firstEmpty != -1)
        {
            Items[firstEmpty] = index;
            if (OnItemAdded != null)
                OnItemAdded(firstEmpty, index);
        }
    }

    /// <summary>
    /// Takes a slot position, not an item index.
    /// </summary>
    public void RemoveItem(int index)
    {
        Items[index] = -1;
        if (OnItemRemoved != null)
            OnItemRemoved(index);
    }

    private int GetFirstEmpty()
    {
        for (int i = 0; i < Items.Length; i++)
            if (Items[i] == -1) 
                return i;

        return -1;
    }
}
