/// <summary>
/// Save request with Type 6 that carries the same appearance and equipment fields, Pet included,
/// that DBPlayerRecord stores.
/// </summary>
public class DBRequestSaveCustomization : DBRequest
{
    public int SkinColor;
    public int EyeColor;
    public int HairColor;
    public int Eyes;
    public int Hair;
    public string Gender;
    public int Helm;
    public int Weapon;
    public int Back;
    public int Armor;
    public int Pet;

    public DBRequestSaveCustomization()
    {
        Type = 6;
    }
}
