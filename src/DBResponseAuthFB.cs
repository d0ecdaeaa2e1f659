/*
 * Facebook authentication response with Type 1 that returns access, a user ID, a token, the FBID,
 * player data and a timestamp. Both constructors set Type, so either path yields the same code.
 */
using UnityEngine;
using System;
using DBEntities;

public class DBResponseAuthFB : DBResponse
{
    public bool Access;
    public int UserID;
    public string Token;
    public string FBID;
    public PlayerData Data;
    public DateTime TS;


    public DBResponseAuthFB()
    {
        Type = 1;
    }

    public DBResponseAuthFB(bool status, string message)
        :base(status, message)
    {
        Type = 1;
    }
}
