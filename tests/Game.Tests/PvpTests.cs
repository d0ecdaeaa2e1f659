/*
 * Drives the game end to end through GameRun scripts of semicolon-separated steps to check the PvP
 * name picker, the world and friends leaderboards, the insult and title panels, and trophy and
 * gold rewards from world and friend battles. It also checks the PVPRanks table directly. Each
 * run's text is split on "Main Camera", so screens[n] holds the dump from the n-th screen step,
 * and assertions look for labels there. Player state is read back from the server by player id and
 * from the local saved JSON under the data folder's DB directory. Some tests edit that file before
 * a run to raise stats or progress.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class PvpTests
{
    /// <summary>
    /// Path prefixes for the leaderboard panel and the PvP name panel; the name panel's close
    /// button sits under Top rather than Anchor.
    /// </summary>
    const string Board = "UIRoot/PanelLeaderboard/", Name = "UIRoot/PanelPVPName/Anchor/";
    /// <summary>
    /// Opens PvP from the map, rolls a random name and saves it, for tests that only need a named
    /// PvP player on the board.
    /// </summary>
    const string SaveName = "click UIRoot/PanelMapMenu/ButtonPVP;frames 30;click " + Name + "ButtonRandom;click " + Name + "ButtonSave;frames 30";

    /// <summary>
    /// Builds a friend-list document with one entry per id, each named "Player " plus the id, and
    /// an empty requests array.
    /// </summary>
    static JObject Friends(params string[] ids)
    {
        return new JObject { ["friends"] = new JArray(ids.Select(id => new JObject { ["id"] = id, ["name"] = "Player " + id })), ["requests"] = new JArray() };
    }

    [Fact]
    public void AGuestSignsInForPvpPicksANameAndSeesTheWorldAndFriendsBoardsInsultsAndTitles()
    {
        // The rival signs in first, so it exists on the server before the guest looks at the
        // boards.
        string rival = LivesMailTests.NewPlayer("1512");
        // The name frame is first closed unsaved and captured, then reopened and saved with a
        // random name.
        string closed = GameRun.Play(rival, LivesMailTests.Map + ";click UIRoot/PanelMapMenu/ButtonPVP;frames 30;click " + Name.Replace("Anchor", "Top") + "ButtonClose;frames 30;screen;" + SaveName, "1512");
        Assert.Contains("\n  PanelMapBanner\n", closed); // shown again when the name frame closes unsaved
        // The rival's random choice is read back as three indices, so the expected display name is
        // rebuilt with PVPNames rather than fixed.
        JObject named = GameRun.OnServer("1512");
        string rivalName = PVPNames.GetName((int)named["Name1"], (int)named["Name2"], (int)named["Name3"]);

        // The guest's friend file lists the rival, which is what puts "Player 1512" on the friends
        // board.
        string data = GameRun.Guest();
        File.WriteAllText(Path.Combine(data, "facebook.json"), Friends("1512").ToString());
        // Screens in order: prerequisite panel, edited name, world board after saving, friends
        // board, insult from the top rank, titles. Next on Name1 and Prev on Name3 give the
        // indices (1, 0, last) asserted below: Name1 moves up one from zero, and Name3 wraps from
        // zero to the end of NameList3.
        string run = GameRun.Play(data, GameRun.ToMap + ";click UIRoot/PanelMapMenu/ButtonPVP;frames 30;screen;click UIRoot/PanelPVPPreReq/Fore/ButtonConnect;frames 60;"
            + "click " + Name + "Name1/ButtonNext;click " + Name + "Name3/ButtonPrev;screen;click " + Name + "ButtonSave;frames 30;screen;"
            + "click " + Board + "Top/ButtonFriends;frames 5;screen;click " + Board + "PanelClip/PanelClipContents/Grid/UserRank0;frames 30;screen;"
            + "click UIRoot/PanelInsult/Top/ButtonClose;frames 30;click " + Board + "Bottom/ButtonTitles;frames 30;screen", "1511");
        string[] screens = run.Split("Main Camera");
        Assert.Contains("PanelPVPPreReq", screens[1]);
        string mine = PVPNames.GetName(1, 0, PVPNames.NameList3.Count - 1);
        Assert.Contains("NameFull\n        Label \"" + mine + "\"", screens[2]);
        Assert.Contains("LabelPVPName \"" + mine + "\"", screens[3]);
        Assert.Contains("LabelPVPName \"" + rivalName + "\"", screens[3]);
        Assert.Contains("LabelRank \"PvP Title - Untested\"", screens[3]);
        // The friends board shows the friend-list name, not the rival's PvP name.
        Assert.Contains("LabelPVPName \"Player 1512\"", screens[4]);
        Assert.DoesNotContain(rivalName, screens[4]);
        Assert.Contains("LabelName \"" + rivalName + " says...\"", screens[5]);
        // The doubled backslash matches a literal backslash-n in the dumped label text.
        Assert.Contains("2. Arena Rookie\\n", screens[6]);
        Assert.Contains("LabelTotalTrophies \"Total Trophies: 0\"", screens[6]);
        JObject me = GameRun.OnServer("1511");
        // The server stored exactly the indices picked in the frame.
        Assert.Equal(new[] { 1, 0, PVPNames.NameList3.Count - 1 }, new[] { (int)me["Name1"], (int)me["Name2"], (int)me["Name3"] });
    }

    [Fact]
    public void AWonWorldBattleAddsTheServersTrophiesSpendsALifeAndShowsTheNewRank()
    {
        // A second signed-in player is created first; 1531 is the one who fights.
        LivesMailTests.NewPlayer("1532");
        string data = LivesMailTests.NewPlayer("1531");
        string file = Path.Combine(data, "DB", "DBEntities.PlayerData. DBEntities.sqo");
        JArray saved = JArray.Parse(File.ReadAllText(file));
        // Very high stats make the single scripted battle a win.
        foreach (string stat in new[] { "StatWeapon", "StatMagic", "StatPet" }) saved[0][stat] = 50000;
        File.WriteAllText(file, saved.ToString());
        string run = GameRun.Play(data, LivesMailTests.Map + ";" + SaveName + ";click " + Board + "Bottom/ButtonBattle;frames 200;" + BattleTests.Sweeps(1, false)
            + ";frames 100;screen;click UIRoot/PanelVictory/Center/ButtonReplay;frames 60;screen", "1531");
        string[] screens = run.Split("Main Camera");
        // A 15-trophy win from zero reaches the Arena Rookie threshold of 15. After Replay, the
        // second screen shows the rank-up panel.
        Assert.Contains("LabelTrophies \"+15\"", screens[1]);
        Assert.Contains("LabelRank \"Rank: Arena Rookie\"", screens[1]);
        Assert.Contains("PanelRankUp", screens[2]);
        JObject me = GameRun.OnServer("1531");
        Assert.Equal(15, (int)me["Trophies"]);
        Assert.Equal(1, (int)me["Wins"]);
        // The local save is reread after the run, so trophies and lives are checked as written to
        // disk.
        JToken local = JArray.Parse(File.ReadAllText(file))[0];
        Assert.Equal(15, (int)local["Trophies"]);
        Assert.Equal(14, (int)local["Lives"]);
    }

    [Fact]
    public void AFriendsPictureOnTheMapOpensAFriendBattleWithNoXpOrQuestProgress()
    {
        string friend = LivesMailTests.NewPlayer("1542");
        string file = Path.Combine(friend, "DB", "DBEntities.PlayerData. DBEntities.sqo");
        JArray saved = JArray.Parse(File.ReadAllText(file));
        saved[0]["NodeID"] = 2; // the friend reached the second required quest, synced at the next sign-in
        File.WriteAllText(file, saved.ToString());
        // Signing in once pushes the edited NodeID to the server.
        GameRun.Play(friend, LivesMailTests.Map, "1542");
        // 1541's friend list names 1542, which makes the friend's picture appear on 1541's map.
        string data = LivesMailTests.NewPlayer("1541", Friends("1542"));
        file = Path.Combine(data, "DB", "DBEntities.PlayerData. DBEntities.sqo");
        saved = JArray.Parse(File.ReadAllText(file));
        foreach (string stat in new[] { "StatWeapon", "StatMagic", "StatPet" }) saved[0][stat] = 50000;
        File.WriteAllText(file, saved.ToString());
        string run = GameRun.Play(data, LivesMailTests.Map + ";click scene/Map_wrapper/profileFriend(Clone);frames 30;screen;click UIRoot/PanelPVP/Center/Quest/ButtonBattle;frames 200;"
            + BattleTests.Sweeps(1, false) + ";frames 100;screen;click UIRoot/PanelVictory/Center/ButtonReplay;frames 60;screen", "1541");
        string[] screens = run.Split("Main Camera");
        Assert.Contains("LabelNPCName \"Player 1542\"", screens[1]);
        Assert.Contains("Label \"Player 1542 (Lvl 1)\"", screens[2]);
        // The gold reward is read from the victory screen's GoldXP label, so it can be compared
        // with the save.
        int gold = int.Parse(System.Text.RegularExpressions.Regex.Match(screens[2], "GoldXP\\s+LabelGold \"(\\d+)\"").Groups[1].Value);
        Assert.InRange(gold, 16, 24); // friend fights pay the lower level's gold (20 at level 1) times 0.8 to 1.2
        // Empty XP and objective labels show that a friend battle grants no XP and no quest
        // progress.
        Assert.Contains("LabelXP \"\"", screens[2]);
        Assert.Contains("LabelObjective \"\"", screens[2]);
        Assert.Contains("Map_wrapper", screens[3]);
        JToken local = JArray.Parse(File.ReadAllText(file))[0];
        Assert.Equal(gold, (int)local["Gold"]);
        Assert.Equal(0, (int)local["XP"]);
        // Every quest byte stays zero in the local save.
        Assert.All((byte[])local["Quests"], q => Assert.Equal(0, q));
    }

    [Fact]
    public void TheRankIsTheHighestTitleReachedAndARankUpIsAWinThatCrossesAThreshold()
    {
        // currentRank returns the highest rank whose threshold the trophies reach: 0 gives
        // Untested, 15 gives Arena Rookie, 100 gives Slugger.
        Assert.Equal("Untested", PVPRanks.currentRank(0).label);
        Assert.Equal("Arena Rookie", PVPRanks.currentRank(15).label);
        Assert.Equal("Slugger", PVPRanks.currentRank(100).label);
        Assert.Equal(150, PVPRanks.nextRank(100).trophies);
        Assert.Equal(45, PVPRanks.nextRank(15).trophies);
        // Even far past every threshold listed here, nextRank still returns a rank, id 216.
        Assert.Equal(216, PVPRanks.nextRank(200000).id);

        // RankUp(gain, total) is true when the win crosses a threshold. 0→15 crosses 15, and 35→50
        // crosses 45. 15→30 crosses nothing, and a zero gain never ranks up.
        Assert.True(PVPRanks.RankUp(15, 15));
        Assert.True(PVPRanks.RankUp(15, 50));
        Assert.False(PVPRanks.RankUp(15, 30));
        Assert.False(PVPRanks.RankUp(0, 45));
    }
}
