using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class PvpTests
{
    [Fact]
    public void TheRankIsTheHighestTitleReachedAndARankUpIsAWinThatCrossesAThreshold()
    {
        Assert.Equal("Untested", PVPRanks.currentRank(0).label);
        Assert.Equal("Arena Rookie", PVPRanks.currentRank(15).label);
        Assert.Equal("Slugger", PVPRanks.currentRank(100).label);
        Assert.Equal(150, PVPRanks.nextRank(100).trophies);
        Assert.Equal(45, PVPRanks.nextRank(15).trophies);
        Assert.Equal(216, PVPRanks.nextRank(200000).id);

        Assert.True(PVPRanks.RankUp(15, 15));
        Assert.True(PVPRanks.RankUp(15, 50));
        Assert.False(PVPRanks.RankUp(15, 30));
        Assert.False(PVPRanks.RankUp(0, 45));
    }
}
