/// <summary>
/// Battle save request with Type 17 that carries only a Gold amount.
/// </summary>
public class DBRequestSaveBattle : DBRequest
{
    public int Gold;

    public DBRequestSaveBattle()
    {
        Type = 17;
    }
}
