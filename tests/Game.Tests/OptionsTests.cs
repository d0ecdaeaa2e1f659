/*
 * Drives the options screens through GameRun scripts. It checks what they show, what they store in
 * PlayerPrefs.json and the GameState table, and what the support button writes to the server's
 * data file. Row and Popup are path prefixes for the login options list and the in-game options
 * popup.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class OptionsTests
{
    const string Options = "click " + GameRun.Buttons + "ButtonOption;frames 30;";
    const string Row = "UIRoot/PanelOption/Anchor/PanelClip/OptionsContents/Grid/";
    const string Popup = "UIRoot/PanelGameMenuPopup/OptionPopup/";

    [Fact]
    public void LoginOptionsOpenTheHelpLinkSwitchQualityAndSignInAndOut()
    {
        string data = GameRun.NewData();
        // GAME_DEBUG is set only around this run and cleared in the finally even if the run
        // throws, so it reaches no other test.
        Environment.SetEnvironmentVariable("GAME_DEBUG", "1");
        string run;
        try
        {
            // The first Logout press on a guest signs in, and its screen shows the Logout dialog;
            // the second press, with ButtonAction, logs out.
            run = GameRun.Play(data, GameRun.Download + ";" + Options + "click " + Row + "03Option_Help;click UIRoot/PanelOption/Anchor/ButtonQuality;click " + Row + "02Option_Logout;frames 60;screen"
                + ";click " + Row + "02Option_Logout;frames 30;click UIRoot/PanelOptionFB/Anchor/ButtonAction;frames 10;screen");
        }
        finally { Environment.SetEnvironmentVariable("GAME_DEBUG", null); }
        Assert.Contains("Application.OpenURL: http://help.example/Help/", run);
        Assert.Contains("LabelQuality \"Low\"", run);
        // The low quality setting is kept as halfRes True in PlayerPrefs.json.
        Assert.Equal("True", (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))["strings"]["halfRes"]);
        // Splitting on the camera lines puts each screen's UI after one separator, so index 1 is
        // the first dump and index 2 the second.
        string[] screens = run.Split("\nUICamera\nEventSystem\n");
        Assert.Contains("Title \"Logout\"", screens[1]);
        Assert.DoesNotContain("ButtonLoginFB", screens[1]);
        Assert.Contains("LabelDescription \"You have been successfully logged out.\"", screens[2]);
        Assert.Contains("ButtonLoginFB", screens[2]);
        // A new run on the same folder still starts logged out.
        Assert.Contains("ButtonLoginFB", GameRun.Play(data, "frames 30;screen"));
    }

    [Fact]
    public void GameMenuPopupStoresSoundAndMusicOffAndLowQualityAndGoesBack()
    {
        string data = GameRun.Guest();
        // Sound, Music and Quality are toggled in the game menu's popup before Back returns to the
        // login screen.
        string run = GameRun.Play(data, GameRun.ToMap + ";click UIRoot/PanelGameMenu/ButtonOption;frames 30;click " + Popup + "ButtonSound;click " + Popup + "ButtonMusic;click " + Popup + "ButtonQuality;frames 5;screen;click " + Popup + "ButtonBack;frames 60;screen");
        Assert.Contains("ButtonPlayLocal", run.Substring(run.LastIndexOf("UIRoot")));
        string popup = run.Substring(run.LastIndexOf("PanelGameMenuPopup"));
        Assert.Contains("ButtonSound\n        SpriteCancel\n      ButtonMusic\n        SpriteCancel", popup);
        Assert.Contains("LabelQuality \"Low\"", popup);
        // Sound and music off are stored in the GameState table of the local store.
        JToken state = JArray.Parse(File.ReadAllText(Path.Combine(data, "DB", "DBEntities.GameState. DBEntities.sqo")))[0];
        Assert.Equal((false, false), ((bool)state["Sound"], (bool)state["Music"]));
        Assert.Equal("True", (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))["strings"]["halfRes"]);
    }

    [Fact]
    public void SupportSendsOneTicketAndShowsTheIdTheServerStored()
    {
        string data = GameRun.Guest();
        // Counting before the run keeps the check true whatever tickets earlier tests left on the
        // server.
        int before = Tickets().Count;
        string run = GameRun.Play(data, "frames 10;" + Options + "click " + Row + "04Option_SendSupportInfo;frames 30;screen");
        JArray tickets = Tickets();
        Assert.Equal(before + 1, tickets.Count);
        JToken ticket = tickets.Last();
        Assert.NotEmpty((string)ticket["Data"]);
        Assert.Contains("LabelTitle \"Support ID:\"", run);
        Assert.Contains("LabelDescription \"" + (int)ticket["ID"] + "\\nPlease include this in emails to customer support\"", run);
    }

    /// <summary>
    /// Returns an empty list while the server has not yet written its data file.
    /// </summary>
    static JArray Tickets() => File.Exists(GameRun.ServerData) ? (JArray)JObject.Parse(File.ReadAllText(GameRun.ServerData))["Tickets"] : new JArray();
}
