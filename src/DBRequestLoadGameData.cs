/// <summary>
/// Request with Type 4, the same code DBResponseLoadGameData uses, whose URL override returns a
/// fixed output endpoint.
/// </summary>
public class DBRequestLoadGameData : DBRequest
{
    public DBRequestLoadGameData()
    {
        Type = 4;
    }

    public override string URL
    {
        get
        {
            return "http://gameserver.example/external/Output.aspx";
        }
    }
}
