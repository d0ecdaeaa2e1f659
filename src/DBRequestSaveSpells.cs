/// <summary>
/// Spell save request with Type 11 that carries the Spells byte array.
/// </summary>
public class DBRequestSaveSpells : DBRequest
{
    public byte[] Spells;

    public DBRequestSaveSpells()
    {
        Type = 11;
    }
}
