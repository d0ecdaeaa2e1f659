/*
 * Save request with Type 13 that wraps a single NodeTicket entity.
 */
using DBEntities;

public class DBRequestSaveNodeTicket : DBRequest
{
    public NodeTicket NodeTicket;

    public DBRequestSaveNodeTicket()
    {
        Type = 13;
    }
}
