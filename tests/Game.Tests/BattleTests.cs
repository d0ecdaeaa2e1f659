using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Battles on the gem board as a new player plays them: setup, a turn, a win with its reward and level-up, a loss.</summary>
public class BattleTests
{
    /// <summary>A new guest: the content download, Play, the sign-in popup closed, the character made: the first battle, its tip closed.</summary>
    const string NewGuest = GameRun.NewGuest + ";click UIRoot/PanelHelperBattle/Anchor/ButtonClose;frames 10";

    /// <summary>Screen point of each cell's centre: the board as SceneGame and LayoutGame place it (7x6 cells, camera
    /// orthographicSize 4, cell size and bottom-left corner from ArrangeFrames), through the camera's mapping.</summary>
    static readonly Vector3[,] Cells = Layout();
    static Vector3[,] Layout()
    {
        Camera camera = new GameObject("BattleTests camera").AddComponent<Camera>();
        camera.orthographicSize = 4f;
        float height = 8f, width = height * Screen.width / Screen.height;
        float cell = Mathf.Min(0.95f * width / 7, 0.51f * height / 6);
        Vector3 corner = new Vector3(-3.5f * cell, -0.136f * height - 3f * cell, 0);
        var cells = new Vector3[7, 6];
        for (int x = 0; x < 7; x++)
            for (int y = 0; y < 6; y++) cells[x, y] = camera.WorldToScreenPoint(corner + new Vector3(x + 0.5f, y + 0.5f) * cell);
        return cells;
    }

    /// <summary>A drag through the centres of these cells, one frame a step.</summary>
    static string Chain(params (int x, int y)[] path)
    {
        string P(int i) => $"{Cells[path[i].x, path[i].y].x:0.#} {Cells[path[i].x, path[i].y].y:0.#}";
        return "drag " + P(0) + " " + P(1) + " 1" + string.Concat(Enumerable.Range(2, path.Length - 2).Select(i => " " + P(i)));
    }

    /// <summary>Every three-gem bend (and, unless bentOnly, every straight run to the board's edge) tried in turn, then
    /// frames for the turn to play: a chain of unlike gems is refused, so each pass takes the matching ones.</summary>
    internal static string Sweeps(int passes, bool bentOnly)
    {
        var lines = new List<string>();
        if (!bentOnly)
        {
            for (int y = 0; y < 6; y++)
                for (int x = 0; x < 5; x++) lines.Add(Chain(Enumerable.Range(x, 7 - x).Select(i => (i, y)).ToArray()));
            for (int x = 0; x < 7; x++)
                for (int y = 0; y < 4; y++) lines.Add(Chain(Enumerable.Range(y, 6 - y).Select(j => (x, j)).ToArray()));
        }
        for (int y = 0; y < 5; y++)
            for (int x = 0; x < 6; x++)
            {
                lines.Add(Chain((x + 1, y), (x, y), (x, y + 1)));
                lines.Add(Chain((x, y), (x + 1, y), (x + 1, y + 1)));
                lines.Add(Chain((x, y), (x, y + 1), (x + 1, y + 1)));
                lines.Add(Chain((x, y + 1), (x + 1, y + 1), (x + 1, y)));
            }
        string pass = string.Join(";", lines) + ";frames 1000";
        return string.Join(";", Enumerable.Repeat(pass, passes));
    }

    static int Count(string screen, string name) => Regex.Matches(screen, Regex.Escape(name)).Count;
    static int Label(string screen, string name) => int.Parse(Regex.Match(screen, name + " \"\\+?(\\d+)").Groups[1].Value);
    /// <summary>A later start to the map (Play, the sign-in popup closed, the map's tip closed), then a node's battle.</summary>
    static string Battle(string node) => "frames 10;click " + GameRun.Buttons + "ButtonPlayLocal;frames 30;click " + GameRun.Popup + "ButtonClose;frames 150;"
        + "click UIRoot/PanelHelper/Anchor/goTitleDesc/ButtonClose;frames 5;click scene/Map_wrapper/1Story/" + node + ";frames 30;"
        + "click UIRoot/PanelQuest/Center/Quest/ButtonBattle;frames 60;screen;";

    /// <summary>A copy of a new player's data with the stored level, quests turned in (progress DropCount + 1 from quest 1 on) and stat points.</summary>
    static string Player(int level, byte[] turnedIn, int stats) => GameRun.Guest(p =>
    {
        byte[] quests = (byte[])p["Quests"];
        turnedIn.CopyTo(quests, 1);
        p["Quests"] = quests;
        p["Level"] = level;
        foreach (string stat in new[] { "StatWeapon", "StatMagic", "StatPet", "StatPotion", "StatHP" }) p[stat] = stats;
    });

    static JObject Stored(string data) => (JObject)JArray.Parse(File.ReadAllText(GameRun.StoreFile<DBEntities.PlayerData>(data)))[0];

    /// <summary>One new player's first battle: set up, the tutorial's three swords, then won; the victory's Continue, the
    /// quest-giver, the chest and the reward's Continue back to the map.</summary>
    static readonly Lazy<(string data, string[] screens)> FirstBattle = new Lazy<(string, string[])>(() =>
    {
        string data = GameRun.NewData();
        string run = GameRun.Play(data, NewGuest + ";screen;" + Chain((0, 0), (1, 0), (2, 0)) + ";frames 80;screen;" + Sweeps(15, false)
            + ";frames 60;screen;click UIRoot/PanelVictory/Center/ButtonReplay;frames 60;click UIRoot/PanelReward/Anchor/Quest/ButtonContinue;frames 30;"
            + "click UIRoot/PanelReward/Anchor/SpineChest;frames 60;click UIRoot/PanelReward/Anchor/SpineChest;frames 10;screen;click UIRoot/PanelReward/Anchor/Details/ButtonContinue;frames 100;screen");
        return (data, GameRun.Screens(run));
    });

    [Fact]
    public void TheFirstBattleSetsUpTheSlimeTheBarsAndTheFullBoard()
    {
        string setup = FirstBattle.Value.screens[0];
        Assert.Contains("MonsterLabel(Clone)\n      Label \"Green Slime (Lvl 1)\"", setup);
        Assert.Equal(42, Count(setup, "GemBlank(Clone)"));
        Assert.Contains("  Battle_wrapper\n    bar_left\n      top\n    bar_right\n      top\n", setup);
        Assert.Contains("    Avatar\n    Avatar\n    PetAvatar\n", setup);
        Assert.Contains("BG_Forest_A(Clone)", setup);
    }

    [Fact]
    public void AChainOfThreeClearsItsGemsBothSidesHitAndTheBoardRefills()
    {
        string turn = FirstBattle.Value.screens[1];
        Assert.Equal(3, Count(turn, "GemParticlesClear(Clone)"));
        Assert.Equal(42, Count(turn, "GemBlank(Clone)"));
        Assert.Equal(2, Count(turn, "DamageGO(Clone)"));
    }

    [Fact]
    public void WinningPaysTheGoldRollCompletesTheQuestDropAndSpendsALife()
    {
        var (data, s) = FirstBattle.Value;
        Assert.Contains("LabelObjective \"Defeat the slime - Complete!\"", s[2]);
        Assert.Contains("LabelItemName \"You found Slime Gel!\"", s[2]);
        Assert.Contains("LabelXP \"1/1\"", s[2]);
        int gold = Label(s[2], "LabelGold");
        Assert.InRange(gold, 16, 24); // the level's 20 gold times 0.8 to 1.2
        Assert.Contains("ButtonReplay\n        Label \"CONTINUE\"", s[2]); // the count ended without a throw
        Assert.Equal(24, (int)Stored(data)["Lives"]);
    }

    [Fact]
    public void TurningTheQuestInGivesDoubleGoldTheStatsAndALevel()
    {
        var (data, s) = FirstBattle.Value;
        int won = Label(s[2], "LabelGold");
        Assert.Contains("LabelTitle \"LEVEL UP!\"", s[3]);
        Assert.Contains("LabelQuest \"Level 2\"", s[3]);
        Assert.Contains("LabelItemName \"Double Gold\"", s[3]);
        Assert.Contains("LabelGold \"+160 Gold\"", s[3]); // 20 x 4, doubled
        Assert.Equal(4, Count(s[3], "Label \"+ 6\""));
        Assert.Contains("LabelLevel \"LEVEL 2\"", s[4]);
        Assert.Contains("1Story\n      Quest_1", s[4]);
        JObject p = Stored(data);
        Assert.Equal(2, (int)p["Level"]);
        Assert.Equal(won + 160, (int)p["Gold"]);
        Assert.Equal(2, ((byte[])p["Quests"])[1]); // quest 1 turned in: DropCount + 1
    }

    [Fact]
    public void LosingTheDifficultQuestPaysAFewGoldSpendsALifeAndItsShopButtonOpensTheShop()
    {
        string data = Player(2, new byte[] { 2 }, 0); // the first quest turned in
        string[] s = GameRun.Screens(GameRun.Play(data, Battle("Quest_2") + Sweeps(30, true) + ";frames 60;screen;"
            + "click UIRoot/PanelDefeat/Center/ButtonShop;frames 100;screen"));
        Assert.Matches("Label \"(Grey Wolf|Wolf Whisperer) \\(Lvl 2\\)\"", s[0]); // the quest's two battles, by weight
        Assert.Contains("PanelDefeat\n    Center\n      GoldXP\n", s[1]);
        int gold = Label(s[1], "LabelGold");
        Assert.InRange(gold, 2, 4); // 15% of the level's 20 gold times 0.8 to 1.2, rounded
        Assert.Contains("LabelShop \"Greenwood Vale Items", s[2]);
        JObject p = Stored(data);
        Assert.Equal(gold, (int)p["Gold"]);
        Assert.Equal(24, (int)p["Lives"]);
    }

    [Fact]
    public void TheBossVictoryOffersAPhotoOfTheWinnerOverTheLoser()
    {
        string data = Player(4, new byte[] { 2, 3, 4, 3 }, 400); // the story's four quests turned in, a strong hero
        string[] s = GameRun.Screens(GameRun.Play(data, Battle("Boss_5") + Sweeps(15, false) + ";frames 60;screen;"
            + "click UIRoot/PanelVictory/Center/ButtonPhoto;frames 30;screen;click UIRoot/PanelPhotoOp1(Clone)/btnClose;frames 30;screen"));
        Assert.Contains("Label \"Ogre King (Lvl 4)\"", s[0]);
        Assert.Contains("LabelObjective \"Defeat the Ogre King - Complete!\"", s[1]);
        Assert.Contains("      ButtonPhoto\n", s[1]);
        Assert.Contains("NameLabel \"Hero Vs Ogre King\"", s[2]);
        Assert.Contains("    ClipPanel\n      BGLogo\n      Winner\n      Loser\n", s[2]);
        Assert.DoesNotContain("PanelPhotoOp", s[3]);
        Assert.Contains("PanelVictory", s[3]);
    }
}
