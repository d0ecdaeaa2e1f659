/// <summary>
/// PVP result response with Type 26 that returns a Trophies count; both constructors set the Type.
/// </summary>
public class DBResponsePVPSaveFight : DBResponse
{
    public int Trophies;

    public DBResponsePVPSaveFight()
    {
        Type = 26;
    }

    public DBResponsePVPSaveFight(bool status, string message)
        : base(status, message)
    {
        Type = 26;
    }
}
