/// <summary>
/// Talent save request with Type 15 that carries the Talents byte array.
/// </summary>
public class DBRequestSaveTalents : DBRequest
{
    public byte[] Talents;

    public DBRequestSaveTalents()
    {
        Type = 15;
    }
}
