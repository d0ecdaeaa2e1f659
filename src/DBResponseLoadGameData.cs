/*
 * Game data response with Type 4 that pairs with DBRequestLoadGameData and returns lists of items,
 * shops and NPCs. Both constructors set Type, so a status-and-message response keeps the code.
 */
using UnityEngine;
using DBEntities;
using System.Collections.Generic;

public class DBResponseLoadGameData : DBResponse
{
    public List<Item> Items;
    public List<Shop> Shops;
    public List<NPCData> NPCs;

    public DBResponseLoadGameData()
    {
        Type = 4;
    }

    public DBResponseLoadGameData(bool status, string message)
        :base(status, message)
    {
        Type = 4;
    }
}
