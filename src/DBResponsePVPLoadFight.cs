/*
 * PVP fight response with Type 25 that delivers an opponent's PlayerData. Both constructors assign
 * the same Type.
 */
using DBEntities;

public class DBResponsePVPLoadFight : DBResponse
{
    public PlayerData Opponent;

    public DBResponsePVPLoadFight()
    {
        Type = 25;
    }

    public DBResponsePVPLoadFight(bool status, string message)
        : base(status, message)
    {
        Type = 25;
    }
}
