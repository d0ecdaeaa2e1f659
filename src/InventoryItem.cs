/*
 * An Item plus the equipped flag and stack count that Inventory maintains.
 */
using DBEntities;

public class InventoryItem : Item {

    public bool isEquipped;
    public int count;

    public InventoryItem() {
    }

}
