/*
 * Base response carrying Type, Status, Message and TxnID. The two-argument constructor fills only
 * Status and Message and leaves subclasses to set Type.
 */
using UnityEngine;
using System;
using DBEntities;

public class DBResponse
{
    public int Type;
    public bool Status;
    public string Message;
    public int TxnID;

    public DBResponse() { }

    public DBResponse(bool status, string message)
    {
        Status = status;
        Message = message;
    }
}
