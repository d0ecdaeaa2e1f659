/*
 * Drives the game through GameRun scripts to check the energy (lives) and mailbox flows of
 * signed-in players, then tests the lives rules directly on a data manager with no stores. Each
 * scripted test makes a folder with NewPlayer and edits the stored player. It then plays Map plus
 * its own clicks and screen dumps. It asserts on the dumped text, on the requests written back to
 * facebook.json and on the server's data file. The unit tests build Lives records whose regen
 * clock started a chosen number of seconds ago.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBEntities;
using Newtonsoft.Json.Linq;
using Xunit;

public class LivesMailTests
{
    /// <summary>A later start of a signed-in player: the sign-in's sync, Play, the map, its first-visit tip closed.</summary>
    public const string Map = "frames 60;click " + GameRun.Buttons + "ButtonPlayLocal;frames 700;"
        + "click UIRoot/PanelHelper/Anchor/goTitleDesc/ButtonClose;frames 30";

    /// <summary>A new player signed in as fbUser who made a character (friends and requests from the given sign-in data, if any).</summary>
    public static string NewPlayer(string fbUser, JObject facebook = null)
    {
        string data = GameRun.NewData();
        // The sign-in data has to be on disk before the first run, because that run downloads,
        // connects through the popup and creates the character; with null no file is written here.
        if (facebook != null) File.WriteAllText(Path.Combine(data, "facebook.json"), facebook.ToString());
        GameRun.Play(data, GameRun.Download + ";click " + GameRun.Buttons + "ButtonPlayLocal;frames 30;click " + GameRun.Popup + "ButtonConnect;frames 60;"
            + "click UIRoot/CharCreatePanel(Clone)/BottomPanel/btnOkay;frames 60", fbUser);
        // The folder keeps the character, so later Play calls on it start as this returning
        // player.
        return data;
    }

    /// <summary>
    /// Builds one request in the shape facebook.json holds: sender id and display name, recipient
    /// id, an empty message and the data string the game reads. The sender name is picked by id, so
    /// 1002 gets one fixed name and any other id the second.
    /// </summary>
    static JObject Request(string id, string from, string to, string data)
    {
        return new JObject { ["id"] = id, ["from"] = new JObject { ["id"] = from, ["name"] = from == "1002" ? "Ada Friend" : "Ben Friend" },
            ["to"] = new JObject { ["id"] = to }, ["message"] = "", ["data"] = data };
    }

    /// <summary>
    /// After a run this holds the requests the game sent plus any it did not delete, which the
    /// mailbox test relies on.
    /// </summary>
    static JArray Requests(string data) => (JArray)JObject.Parse(File.ReadAllText(Path.Combine(data, "facebook.json")))["requests"];

    [Fact]
    public void WithNoLivesTheMenuCountsDownAndTheEnergyWindowAsksFriendsAndTheUnpaidRefillAddsNone()
    {
        string data = NewPlayer("1401");
        // Zero lives with the regen clock starting now keep the bar empty and the countdown
        // running through the short script.
        GameRun.EditPlayer(data, p => { p["Lives"] = 0; p["LifeRegenTS"] = DateTime.UtcNow; });
        string run = GameRun.Play(data, Map + ";click UIRoot/PanelGameMenu/ButtonEnergy;frames 30;screen;click UIRoot/PanelEnergy/Anchor/ButtonAsk;frames 10;"
            + "click UIRoot/PanelEnergy/Anchor/ButtonBuy;frames 30;click UIRoot/PanelStore/Anchor/ButtonBuy;frames 30;screen", "1401");
        // The menu's energy button shows the count 0 and a two-digit mm:ss countdown.
        Assert.Matches("ButtonEnergy\\s+Count\\s+Label \"0\"\\s+Regen\\s+Label \"\\d\\d:\\d\\d\"", run);
        Assert.Contains("LabelEnergyCount \"0/15\"", run);
        Assert.Contains("LabelEnergyRegen \"Time till next energy - ", run);
        // Ask sends an energy request of type 0 to each friend. This test writes no friends
        // itself, yet both 1002 and 1003 are asked.
        Assert.Equal(new[] { "1002", "1003" }, Requests(data).Where(r => (string)r["from"]["id"] == "1401" && (string)r["data"] == "{\"type\":\"0\"}")
            .Select(r => (string)r["to"]["id"]));
        Assert.Contains("Transaction could not be completed.", run);
        // The text after the last Main Camera is the final screen dump, taken after the refused
        // purchase, and its count is still 0.
        Assert.Contains("Count\n        Label \"0\"", run.Substring(run.LastIndexOf("Main Camera")));
    }

    [Fact]
    public void AcceptingTheMailboxSendsBackLivesAndKeysAddsALifeAndATicketAndDeletesTheRequests()
    {
        // Four incoming requests to 1402: an energy ask (type 0), a type 1 gift, a key ask for
        // node 3 (type 2, with a trailing space in the node id) and a key given for node 4 (type
        // 3).
        JObject facebook = new JObject
        {
            ["friends"] = new JArray(new JObject { ["id"] = "1002", ["name"] = "Ada Friend" }, new JObject { ["id"] = "1003", ["name"] = "Ben Friend" }),
            ["requests"] = new JArray(Request("11", "1002", "1402", "{\"type\":\"0\"}"), Request("12", "1003", "1402", "{\"type\":\"1\"}"),
                Request("13", "1002", "1402", "{\"type\":\"2\", nodeid:\"3 \"}"), Request("14", "1003", "1402", "{\"type\":\"3\", nodeid:\"4\"}")),
        };
        string data = NewPlayer("1402", facebook);
        // Five lives with a fresh clock, so only the accepted gift can make the count 6.
        GameRun.EditPlayer(data, p => { p["Lives"] = 5; p["LifeRegenTS"] = DateTime.UtcNow; });
        string run = GameRun.Play(data, Map + ";click UIRoot/PanelMapMenu/ButtonMail;frames 30;screen;click UIRoot/PanelMailbox/Anchor/ButtonSelectAll;"
            + "click UIRoot/PanelMailbox/Anchor/ButtonAccept;frames 30;screen", "1402");
        // The mail button counts all four requests before any is accepted.
        Assert.Contains("ButtonMail\n      Count\n        Label \"4\"", run);
        Assert.Contains("LabelMessage \"Ada Friend asks you to send an energy.\"", run);
        Assert.Contains("LabelMessage \"Ben Friend gave you a key.\"", run);
        Assert.Contains("Count\n        Label \"6\"", run);
        // Accepting deletes the four incoming requests and leaves two replies to 1002: first a key
        // for node 3, whose node id has lost its trailing space, then a life answering the energy
        // ask.
        Assert.Equal(new[] { "1002:{\"type\":\"3\", nodeid:\"3\"}", "1002:{\"type\":\"1\"}" },
            Requests(data).Select(r => r["to"]["id"] + ":" + r["data"]));
        // The type 3 gift from 1003 is stored on the server as that friend's ticket on node 4.
        JObject me = (JObject)JObject.Parse(File.ReadAllText(GameRun.ServerData))["Players"].First(p => (string)p["FBID"] == "1402");
        Assert.Equal("1003", (string)me["Data"]["NodeTickets"].Single(t => (int)t["NodeID"] == 4)["strTickets"].Single());
    }
    /// <summary>The game's DataManager rules over one player record, with no stores behind it.</summary>
    class Lives : RecordDataManager
    {
        /// <summary>
        /// Setting the regen timestamp secondsAgo before GameTime.CurrentTime makes that much regen
        /// time already elapsed when the test reads the record.
        /// </summary>
        public Lives(int lives, double secondsAgo)
            : base(new PlayerData { Lives = lives, LifeRegenTS = GameTime.CurrentTime.AddSeconds(-secondsAgo) }) { }
    }

    [Fact]
    public void ALifeComesBackEveryTenMinutesUpToFifteen()
    {
        // 10 lives and 1250 s give two whole 600 s intervals, so 12. For 14 lives, 3000 s would
        // give 19, but the count stops at 15.
        Assert.Equal(12, new Lives(10, 2 * 600 + 50).GetLives());
        Assert.Equal(15, new Lives(14, 5 * 600).GetLives());
        // A count above 15 is kept, not cut down, and with the bar over full the next regen is 0 s
        // away.
        Assert.Equal(40, new Lives(40, 5 * 600).GetLives());
        Assert.Equal(0, new Lives(40, 0).GetNextRegenInSeconds());
    }

    [Fact]
    public void UsingALifeBanksTheRegainedOnesAndAFullBarStartsTheClock()
    {
        Lives part = new Lives(10, 2 * 600 + 50);
        DateTime before = part.PlayerData.LifeRegenTS;
        // UseLife first banks the two regained lives (10 + 2 − 1 = 11). It then moves the clock
        // forward by exactly 2 × 600 s, so the leftover 50 s still count toward the next life.
        part.UseLife();
        Assert.Equal(11, part.PlayerData.Lives);
        Assert.Equal(before.AddSeconds(1200), part.PlayerData.LifeRegenTS);

        Lives full = new Lives(15, 5000);
        // At 15 the old timestamp is not replayed: using a life restarts the clock at now, so
        // GetLives stays 14 instead of refilling from 5000 s.
        full.UseLife();
        Assert.Equal(14, full.PlayerData.Lives);
        Assert.Equal(14, full.GetLives());

        Lives refilled = new Lives(25, 5000);
        refilled.UseLife();
        Assert.Equal(24, refilled.PlayerData.Lives);
        // Above the cap AddLife(null) adds nothing, so 24 stays 24.
        refilled.AddLife(null);
        Assert.Equal(24, refilled.PlayerData.Lives);
    }
}
