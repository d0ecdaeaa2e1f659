/// <summary>
/// Reports a PVP fight result through PVPUserID and Win, with Type 26 like DBResponsePVPSaveFight.
/// </summary>
public class DBRequestPVPSaveFight : DBRequest
{
    public int PVPUserID;
    public bool Win;

    public DBRequestPVPSaveFight()
    {
        Type = 26;
    }
}
