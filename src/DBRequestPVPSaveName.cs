/// <summary>
/// Saves a PVP name as three short values, with Type 23, the same code DBResponsePVPSaveName uses.
/// </summary>
public class DBRequestPVPSaveName : DBRequest
{
    public short Name1;
    public short Name2;
    public short Name3;

    public DBRequestPVPSaveName()
    {
        Type = 23;
    }
}
