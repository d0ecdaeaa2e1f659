/*
 * Checks the world map and quest flow through GameRun scripts, and tests the key-timer and
 * quest-progress rules directly. Player supplies guest folders, first editing the stored player if
 * asked, mostly with Quests to set how far quests have got. Most scripts start with ToMap and add
 * Node clicks, button presses and screen dumps. GameRun.Screens then splits the output into one
 * dump per screen, so after ToMap index 0 is the map. The unit tests give a Progress record to
 * Quest objects and call NodeTicket's timer count at chosen times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBEntities;
using Newtonsoft.Json.Linq;
using Xunit;

public class MapTests
{
    const string Quest = "UIRoot/PanelQuest/Center/Quest/";
    /// <summary>A later start of a guest with a character: Play, the sign-in popup closed, the map, its first-visit tip closed.</summary>
    const string ToMap = "frames 10;click " + GameRun.Buttons + "ButtonPlayLocal;frames 30;click " + GameRun.Popup + "ButtonClose;frames 150;screen;"
        + "click UIRoot/PanelHelper/Anchor/goTitleDesc/ButtonClose;frames 5;";
    /// <summary>
    /// Clicks quest node id on the first story's map and waits for its panel; the trailing ';' lets
    /// calls chain.
    /// </summary>
    static string Node(int id) => "click scene/Map_wrapper/1Story/Quest_" + id + ";frames 30;";

    /// <summary>
    /// NewGuest plays a fresh guest's first start followed by the given lines. Player returns the
    /// folder of a guest with a character, after applying edit to the stored player.
    /// </summary>
    static string NewGuest(string data, string lines) => GameRun.Play(data, GameRun.NewGuest + lines);
    static string Player(Action<JObject> edit = null) => GameRun.Guest(edit);

    /// <summary>Quest progress bytes from quest 1 on (quest 1 and 2 turned in: 2, 3).</summary>
    static Action<JObject> Quests(params byte[] progress) => p => { byte[] q = (byte[])p["Quests"]; progress.CopyTo(q, 1); p["Quests"] = q; };


    [Fact]
    public void TheFirstBattleShowsItsTipAndItsTutorialStepsAdvanceWithTheGemPicks()
    {
        // A new guest starts inside the first battle. After its tip is closed, the drag along one
        // row picks the gems and the tutorial text moves to its next step.
        string[] s = GameRun.Screens(NewGuest(GameRun.NewData(), ";screen;click UIRoot/PanelHelperBattle/Anchor/ButtonClose;frames 5;drag 400 80 860 80 28;frames 150;screen"));
        Assert.Contains("LabelText \"<color=#FFCC00FF>Tip: </color>Drag across three or more matching gems to attack.\"", s[0]);
        Assert.Contains("UITutorialText(Clone) \"Drag across the three swords to attack!\"", s[0]);
        Assert.Contains("UITutorialText(Clone) \"Any chain of three or more matching gems works. Defeat the slime!\"", s[1]);
    }

    [Fact]
    public void TheMapShowsTheStoriesNodesHeroAndFirstVisitTipWithAQuestInProgressOnItsNodeAndALevelLockOnTheBoss()
    {
        // Quests(1) puts quest 1 in progress, and the script then clicks the boss node at the end
        // of the path.
        string[] s = GameRun.Screens(GameRun.Play(Player(Quests(1)), ToMap + "click scene/Map_wrapper/1Story/Boss_5;frames 30;screen"));
        string map = s[0];
        // Only Quest_1 carries a Slider, marking its quest in progress. The nodes are listed in
        // map order, with Quest_9 and Shop_1 between Quest_3 and Quest_4.
        Assert.Contains("1Story\n      Quest_1\n        Slider\n      Quest_2\n      Quest_3\n      Quest_9\n      Shop_1\n      Quest_4\n      Boss_5\n    2Story\n    profile(Clone)", map);
        Assert.Contains("PanelMapBanner\n    Label \"Greenwood Vale\"", map);
        Assert.Contains("\"Welcome to the world map. Continue your adventure by pressing red buttons on the path!\"", map);
        // The boss needs level 4, so its panel shows the lock and offers no battle button.
        Assert.Contains("LabelObjectiveTitle \"You must be level 4 to unlock this battle. Complete more quests to level up!\"\n        Locked\n          LabelLocked \"Quest #5 is locked.\"", s[1]);
        Assert.DoesNotContain("ButtonBattle", s[1]);
    }

    [Fact]
    public void ANodeOpensItsQuestWhoseButtonBattlesTurnsInAtTheDropCountOrAsksForEnergyAndAShopNodeOpensTheShop()
    {
        // On a fresh guest, node 1 shows its objective at 0/1, and Battle opens the board with the
        // slime.
        string[] s = GameRun.Screens(GameRun.Play(Player(), ToMap + Node(1) + "screen;click " + Quest + "ButtonBattle;frames 60;screen"));
        Assert.Contains("LabelObjective \"Defeat the slime <color=#6BC341FF>0/1</color>\"", s[1]);
        Assert.Contains("MonsterLabel(Clone)\n      Label \"Green Slime (Lvl 1)\"", s[2]);

        // Progress 1 equals quest 1's drop count, so the button turns the quest in and shows the
        // reward without a battle.
        string[] turnIn = GameRun.Screens(GameRun.Play(Player(Quests(1)), ToMap + Node(1) + "screen;click " + Quest + "ButtonBattle;frames 30;screen"));
        Assert.Contains("ButtonBattle\n          Label \"TURN IN!\"", turnIn[1]);
        Assert.Contains("PanelReward\n", turnIn[2]);
        Assert.DoesNotContain("Gameboard_wrapper", turnIn[2]);

        // With zero lives Battle opens the energy window instead; after it is closed, the shop
        // node opens the shop panel.
        string[] tired = GameRun.Screens(GameRun.Play(Player(p => { p["Lives"] = 0; p["LifeRegenTS"] = DateTime.UtcNow; }),
            ToMap + Node(1) + "click " + Quest + "ButtonBattle;frames 30;screen;click UIRoot/PanelEnergy/Anchor/ButtonClose;frames 5;"
            + "click scene/Map_wrapper/1Story/Shop_1;frames 30;screen"));
        Assert.Contains("PanelEnergy\n", tired[1]);
        Assert.DoesNotContain("Gameboard_wrapper", tired[1]);
        Assert.Contains("UIRoot\n  PanelShop\n", tired[2]);
    }

    [Fact]
    public void ALockedNodeSavesItsTicketAsksFriendsForKeysOffersItsStoresAndOpensItsChildWithThreeKeysOrAKeyUpgrade()
    {
        // Quests(2, 3) copies from index 1, setting quest 1 to 2 and quest 2 to 3. The script
        // dumps node 3's key panel, asks friends and fails a store purchase. It then tries locked
        // node 9 and presses ButtonFounder on node 3.
        string data = Player(Quests(2, 3));
        string[] s = GameRun.Screens(GameRun.Play(data, ToMap + Node(3) + "screen;click " + Quest + "ButtonFriends;frames 60;click " + Quest + "ButtonShop;frames 30;screen;"
            + "click UIRoot/PanelStore/Anchor/ButtonBuy;frames 30;screen;click UIRoot/PanelHelper/Anchor/goText/ButtonClose;frames 5;" + Node(9) + "screen;"
            + "click UIRoot/PanelQuest/Top/ButtonClose;frames 10;" + Node(3) + "click " + Quest + "ButtonFounder;frames 30;screen"));
        // s[1] is node 3's key panel, s[2] the store, s[3] the refused purchase, s[4] locked node
        // 9 and s[5] the upgrade packages.
        Assert.Contains("Until the Next Key\"", s[1]);
        Assert.Contains("LabelTitle \"STORY01\"", s[2]);
        Assert.Contains("Label \"Transaction could not be completed. \\nERROR: Failed to complete purchase.\"", s[3]);
        Assert.Contains("LabelLocked \"Quest #9 is locked.\"", s[4]);
        Assert.Contains("PanelShopUpgradePackages", s[5]);
        // Opening node 3 left a ticket entry for that node in the local store's player record.
        Assert.Equal(3, (int)JArray.Parse(File.ReadAllText(Path.Combine(data, "DB", "DBEntities.PlayerData. DBEntities.sqo")))[0]["NodeTickets"].Single()["NodeID"]);
        JArray asked = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(data, "facebook.json")))["requests"];
        // Asking sends the node 3 key request, type 2, to each of the two friends.
        Assert.Equal(new[] { "1002", "1003" }, asked.Select(r => (string)r["to"]["id"]));
        Assert.All(asked, r => Assert.Equal("{\"type\":\"2\", nodeid:\"3 \"}", (string)r["data"]));

        // One friend's ticket and two whole 8-hour windows since the node's last battle make 3 keys.
        string[] keys = GameRun.Screens(GameRun.Play(Player(p => { Quests(2, 3)(p); p["NodeTickets"] = new JArray(new JObject { ["NodeID"] = 3,
            ["Tickets"] = new JArray(), ["strTickets"] = new JArray("1002"), ["lastBattleCompleted"] = DateTime.UtcNow.AddHours(-17) }); }), ToMap + Node(3) + "screen;click UIRoot/PanelQuest/Top/ButtonClose;frames 10;"
            + Node(9) + "click " + Quest + "ButtonBattle;frames 60;screen"));
        // With all 3 keys, node 3 still offers ButtonFounder, and node 9's battle now opens with
        // its monster.
        Assert.Contains("LabelTitle \"You have all 3 Keys!\"", keys[1]);
        Assert.Contains("ButtonFounder", keys[1]);
        Assert.Contains("Label \"Shrine Sprite (Lvl 2)\"", keys[2]);

        // 0x20 in byte 2 is upgrade id 19 (bit 18, counted from the most significant bit as
        // PlayerDataTests checks). With it, node 3 shows all 3 keys and no ButtonFounder, though
        // this edit sets no tickets.
        string skeletonKey = GameRun.Screens(GameRun.Play(Player(p => { Quests(2, 3)(p); p["Upgrades"] = new byte[] { 0, 0, 0x20, 0, 0, 0, 0, 0 }; }), ToMap + Node(3) + "screen"))[1];
        Assert.Contains("LabelTitle \"You have all 3 Keys!\"", skeletonKey);
        Assert.DoesNotContain("ButtonFounder", skeletonKey);
    }

    [Fact]
    public void ATurnedInQuestReplaysItsEndingCutSceneWhoseBantersRunOnNextAndEndBackOnTheMapWhereTheNextQuestOpensWithItsIntro()
    {
        const string Next = "click UIRoot/CSRoot/Bottom/ButtonNext;frames 10;";
        // The script dumps node 2's panel and replays its ending, then steps through two banters
        // between dumps. It waits for the scene to end, closes the panel and opens node 4.
        string run = GameRun.Play(Player(Quests(2, 3)), ToMap + Node(2) + "screen;click " + Quest + "CutOne/ButtonReplay0;frames 60;screen;"
            + Next + Next + "screen;" + Next + Next + "frames 60;screen;click UIRoot/PanelQuest/Top/ButtonClose;frames 10;" + Node(4) + "screen");
        string[] s = GameRun.Screens(run);
        Assert.Contains("ButtonReplay0 \"Replay Ending\"", s[1]);
        Assert.Contains("BottomBar\n        Label \"<color=#FFCC00FF>Captain Mira</color>The wolves are gone. Thank you, hero!\"", s[2]);
        Assert.Contains("CS0\n        BG_Forest_A(Clone)", s[2]);
        Assert.Contains("CSRoot\n    CS\n      Particles\n        Leaves\n", s[2]); // the particle event found its system
        Assert.Contains("Label \"<color=#66CCFFFF>Hero</color>Then the vale's shop will open its doors to me.\"", s[3]);
        Assert.Contains("\naudio_go_SFX_0\n", s[3]); // the sound event played its clip
        // After the last Next the cut scene is gone and the quest panel is back on the map.
        Assert.DoesNotContain("CSRoot", s[4]);
        Assert.Contains("LabelTitle \"Wolves at the Gate\"", s[4]);
        Assert.Contains("Label \"<color=#336600FF>Elder Rowan</color>Beware: the old ruins wake at your step.\"", s[5]); // quest 4's intro
        Assert.DoesNotContain("Exception", run.Substring(run.IndexOf("--- stderr ---"))); // camshake, pause, play, playOnce, playTo threw nothing
    }

    [Fact]
    public void OneFreeKeyComesForEachWholeEightHoursSinceTheNodesLastBattleUpToThree()
    {
        DateTime t = new DateTime(2026, 1, 1);
        NodeTicket n = new NodeTicket { lastBattleCompleted = t };
        // Counts whole 8-hour windows since the last battle, clamped to 0..3: −5 h gives 0, 7.9 h
        // gives 0, 8 h gives 1, 17.5 h gives 2, 24 h gives 3, and 100 h still gives 3.
        Assert.Equal(new[] { 0, 0, 1, 2, 3, 3 }, new[] { -5, 7.9, 8, 17.5, 24, 100 }.Select(h => n.GetTimerTicketCount(t.AddHours(h))));
        // With 4 as the second argument, 9 hours count two windows, as 4-hour windows would.
        Assert.Equal(2, n.GetTimerTicketCount(t.AddHours(9), 4f));
    }

    /// <summary>The game's DataManager over one player's quest progress, with no stores behind it.</summary>
    class Progress : RecordDataManager
    {
        /// <summary>
        /// The bytes are the Quests array as stored, index 0 first, so quest id N reads byte N.
        /// </summary>
        public Progress(params byte[] quests) : base(new PlayerData { Quests = quests }) { }
    }

    [Fact]
    public void AQuestIsCompleteAtItsDropCountAndTurnedInOnlyPastIt()
    {
        Progress db = new Progress(0, 1, 2, 3, 9);
        // Every quest has drop count 2 and reads db. Quest 1 has 1 (half done), quest 2 has 2
        // (complete, not turned in), and quests 3 and 4 have 3 and 9 (turned in). Progress stops
        // at 1.
        Quest[] q = Enumerable.Range(1, 4).Select(id => new Quest { ID = id, DropCount = 2, db = db }).ToArray();
        Assert.Equal(new[] { false, true, true, true }, q.Select(x => x.IsComplete()));
        Assert.Equal(new[] { false, false, true, true }, q.Select(x => x.IsTurnedIn()));
        Assert.Equal(new[] { 0.5f, 1f, 1f, 1f }, q.Select(x => x.GetQuestProgress()));
    }
}
