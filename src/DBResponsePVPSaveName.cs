/*
 * PVP name response with Type 23 that holds the same three short name parts as
 * DBRequestPVPSaveName. Each constructor sets the Type.
 */
using System;

public class DBResponsePVPSaveName : DBResponse
{
    public short Name1;
    public short Name2;
    public short Name3;

    public DBResponsePVPSaveName()
    {
        Type = 23;
    }

    public DBResponsePVPSaveName(bool status, string message)
        : base(status, message)
    {
        Type = 23;
    }
}
