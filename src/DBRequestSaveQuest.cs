/// <summary>
/// Quest save request with Type 18 that sends Gold, XP, Level, a QuestIndex with its byte
/// QuestValue, and isRequired.
/// </summary>
public class DBRequestSaveQuest : DBRequest
{
    public int Gold;
    public int XP;
    public int Level;
    public int QuestIndex;
    public byte QuestValue;
    public bool isRequired;

    public DBRequestSaveQuest()
    {
        Type = 18;
    }
}
