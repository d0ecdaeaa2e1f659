/// <summary>
/// Request with Type 12 whose TalentsActive starts as a zero-filled four-byte array.
/// </summary>
public class DBRequestSetSpellTalent : DBRequest
{
    public byte[] TalentsActive = new byte[4];

    public DBRequestSetSpellTalent()
    {
        Type = 12;
    }   
}
