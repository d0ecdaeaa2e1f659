/// <summary>
/// Request with Type 19 that sends the five stat allocations without gold or items.
/// </summary>
public class DBRequestSaveStats : DBRequest
{
    public int StatWeapon;
    public int StatMagic;
    public int StatPet;
    public int StatPotion;
    public int StatHP;

    public DBRequestSaveStats()
    {
        Type = 19;
    }
}
