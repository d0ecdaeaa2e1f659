/*
 * Inventory save request with Type 7 that sends Gold, the Items bytes and five stat values.
 * Building one also writes a Unity debug log line.
 */
using UnityEngine;

public class DBRequestSaveInventory : DBRequest
{
    public int Gold;
    public byte[] Items;
    public int StatWeapon;
    public int StatMagic;
    public int StatPet;
    public int StatPotion;
    public int StatHP;

    public DBRequestSaveInventory()
    {
        Debug.Log("Where the errors at!");
        Type = 7;
    }
}
