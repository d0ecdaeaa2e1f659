/// <summary>
/// Defines three requests for JSON design data, each with a negative Type code (-3 here, -1 and -2
/// below). Each overrides URL to return its own fixed .json.asp endpoint. None of them adds fields
/// beyond what DBRequest supplies.
/// </summary>
public class DBRequestLoadGameDataFile : DBRequest
{
    public DBRequestLoadGameDataFile()
    {
        Type = -3;
    }

    public override string URL
    {
        get
        {
            return "http://gameserver.example/external/gameData.json.asp";
        }
    }
}

public class DBRequestLoadNodeDesigns : DBRequest
{
    public DBRequestLoadNodeDesigns()
    {
        Type = -1;
    }

    public override string URL
    {
        get
        {
            return "http://gameserver.example/external/nodeDesignTemplates.json.asp";
        }
    }
}

public class DBRequestLoadLevelDesigns : DBRequest
{
    public DBRequestLoadLevelDesigns()
    {
        Type = -2;
    }

    public override string URL
    {
        get
        {
            return "http://gameserver.example/external/levelDesignTemplates.json.asp";
        }
    }
}
