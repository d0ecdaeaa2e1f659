/// <summary>
/// Request to load a PVP fight, with Type 25 like DBResponsePVPLoadFight; it adds no fields.
/// </summary>
public class DBRequestPVPLoadFight : DBRequest
{
    public DBRequestPVPLoadFight()
    {
        Type = 25;
    }
}
