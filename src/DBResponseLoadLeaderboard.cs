/*
 * Leaderboard response with Type 24 that returns a TimePull float and a list of LeaderboardRank
 * entries. Each constructor sets the Type.
 */
using System.Collections.Generic;

public class DBResponseLoadLeaderboard : DBResponse
{
    public float TimePull;
    public List<LeaderboardRank> Ranks;

    public DBResponseLoadLeaderboard()
    {
        Type = 24;
    }

    public DBResponseLoadLeaderboard(bool status, string message)
        : base(status, message)
    {
        Type = 24;
    }
}
