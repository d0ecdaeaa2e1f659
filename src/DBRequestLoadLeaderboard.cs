/// <summary>
/// Leaderboard request with Type 24, like DBResponseLoadLeaderboard, whose only added field is the
/// FBIDs string.
/// </summary>
public class DBRequestLoadLeaderboard : DBRequest
{
    public string FBIDs;

    public DBRequestLoadLeaderboard()
    {
        Type = 24;
    }
}
