/*
 * Tracks owned items by ID with a count for each, and which item sits in each equip slot. Adding
 * an ID that is already present raises the stored entry's count. Removing lowers the count and
 * drops the entry once it reaches zero. Equipping points a slot at an owned item and flags that
 * item.
 */
using DBEntities;
using System.Collections.Generic;
using UnityEngine;

public class Inventory {

    private Dictionary<int, InventoryItem> items;
    private Dictionary<EquipSlots, InventoryItem> slots;

    public Inventory() {
        items = new Dictionary<int, InventoryItem>();
        slots = new Dictionary<EquipSlots, InventoryItem>();
    }

    /// <summary>
    /// A repeated ID increments the stored instance and ignores newItem, while a new item starts at
    /// count 1 whatever count it carried.
    /// </summary>
    public void AddItem(InventoryItem newItem) {
        if (items.ContainsKey(newItem.ID)) {
            items[newItem.ID].count++;
        } else {
            newItem.count = 1;
            items.Add(newItem.ID, newItem);
        }
    }

    public void RemoveItem(int id) {
        InventoryItem curItem = GetItemByID(id);
        if (curItem != null) {
            if (--curItem.count <= 0) {
                items.Remove(curItem.ID);
            }
        }
    }

    public void EquipItem(int id) {
        InventoryItem curItem = GetItemByID(id);
        if (curItem != null) {
            slots[curItem.Slot] = curItem;
            curItem.isEquipped = true;
        }
    }

    /// <summary>
    /// Expects the slot to hold an item. The slot is set to null rather than removed, so
    /// GetItemBySlot then returns null for it.
    /// </summary>
    public void UnequipItemSlot(EquipSlots slot) {
        InventoryItem curItem = slots[slot];
        curItem.isEquipped = false;
        slots[slot] = null;
    }

    public InventoryItem GetItemBySlot(EquipSlots slot) {
        if (slots.ContainsKey(slot)) {
            return slots[slot];
        } else {
            return null;
        }
    }

    public InventoryItem GetItemByID(int id){
        if (items.ContainsKey(id)) {
            return items[id];
        } else {
            return null;
        }
    }

}
