/// <summary>
/// Support request with Type 27 that sends a data string to its own Support endpoint under an
/// apimk2 path.
/// </summary>
class DBRequestSupport : DBRequest
{
    public string data;

    public DBRequestSupport()
    {
        Type = 27;
    }

    public override string URL
    {
        get
        {
            return "http://gameserver.example/apimk2/external/Support.aspx";
        }
    }
}
