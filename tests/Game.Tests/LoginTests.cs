/*
 * Runs the game through GameRun scripts to check how guests and signed-in players start. It covers
 * the one-time sign-in offer, character creation and the merge of two folders' characters on
 * sign-in. It also covers logout from the options, the Escape key's path back and a sign-in
 * against a stopped server. The constants are script fragments joined with ';' into each run's
 * lines. A folder from GameRun.NewData carries the stored state from one run to the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBEntities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// Play opens the game locally and closes the sign-in popup, so the player stays a guest;
    /// Create accepts the character panel as it stands.
    /// </summary>
    const string Play = "click " + GameRun.Buttons + "ButtonPlayLocal;frames 30;click " + GameRun.Popup + "ButtonClose;frames 30";
    const string Create = "click UIRoot/CharCreatePanel(Clone)/BottomPanel/btnOkay;frames 60";
    /// <summary>
    /// SignIn presses the Facebook button on the login screen, signing in as the id passed to
    /// GameRun.Play.
    /// </summary>
    const string SignIn = "frames 10;click " + GameRun.Buttons + "ButtonLoginFB;frames 60";
    const string CloseTip = "click UIRoot/PanelHelper/Anchor/goTitleDesc/ButtonClose;frames 5";


    [Fact]
    public void AGuestIsOfferedTheSignInOnceCreatesACharacterAndWithOneGoesToTheMap()
    {
        string data = GameRun.NewData();
        string first = GameRun.Play(data, GameRun.Download + ";click " + GameRun.Buttons + "ButtonPlayLocal;frames 30;screen;click " + GameRun.Popup + "ButtonClose;frames 30;screen;" + Create);
        Assert.Contains("PanelFBLoginPopup", first);
        Assert.Contains("CharCreatePanel(Clone)", first);

        // The same folder now holds a character, so this run skips creation and reaches the map's
        // banner.
        string second = GameRun.Play(data, "frames 10;" + Play + ";frames 100;screen");
        Assert.DoesNotContain("CharCreatePanel", second);
        Assert.Contains("Label \"Greenwood Vale\"", second);
    }

    [Fact]
    public void SignInCreatesTheGuestCharacterOnTheServerMergesASecondDevicesCharacterAndLogsOutFromTheOptions()
    {
        string a = GameRun.NewData(), b = GameRun.NewData();
        GameRun.Play(a, GameRun.Download + ";" + Play + ";" + Create, "9002");
        GameRun.Play(a, SignIn, "9002");
        JToken server = GameRun.OnServer("9002");
        // The guest's weapon 322 reached the server, and the local record took the server's user
        // id.
        Assert.Equal(322, (int)server["Data"]["Weapon"]);
        Assert.Equal((int)server["UserID"], GameRun.Stored<PlayerData>(a).ID);

        // A second folder makes another character for the same account, changing the weapon with
        // btnWpnR, so the merge has to keep both 322 and 323.
        GameRun.Play(b, GameRun.Download + ";" + Play + ";click UIRoot/CharCreatePanel(Clone)/MainPanel/btnWpnR;frames 10;" + Create, "9002");
        string options = "UIRoot/PanelOption/Anchor/PanelClip/OptionsContents/Grid/02Option_Logout";
        string run = GameRun.Play(b, SignIn + ";click " + GameRun.Buttons + "ButtonOption;frames 30;click " + options + ";frames 30;click UIRoot/PanelOptionFB/Anchor/ButtonAction;frames 10;click UIRoot/PanelOptionFB/Anchor/ButtonClose;frames 30;screen", "9002");
        server = GameRun.OnServer("9002");
        PlayerData merged = GameRun.Stored<PlayerData>(b);
        User user = GameRun.Stored<User>(b);
        // After the logout the stored User still holds the server's id and token and the account
        // id. The merged record carries that id with 15 lives.
        Assert.Equal(((int)server["UserID"], (string)server["Token"], "9002"), (user.ID, user.Token, user.facebookID));
        Assert.Equal((user.ID, 15), (merged.ID, merged.Lives));
        Assert.True(merged.HasItem(322) && merged.HasItem(323));
        Assert.True(server["Data"].ToObject<PlayerData>().HasItem(322) && server["Data"].ToObject<PlayerData>().HasItem(323));
        // The last screen is the login screen again, with the Connect dialog.
        Assert.Contains("ButtonLoginFB", run);
        Assert.Contains("Title \"Connect\"", run);
    }

    [Fact]
    public void TheBackKeyGoesFromGameToMapFromMapToLoginAndOnLoginAsksToQuit()
    {
        string data = GameRun.NewData();
        string[] game = GameRun.Screens(GameRun.Play(data, GameRun.Download + ";" + Play + ";" + Create + ";screen;click UIRoot/PanelHelperBattle/Anchor/ButtonClose;frames 5;key Escape;frames 100;screen"), "UIRoot");
        Assert.Contains("Gameboard_wrapper", game[0]);
        Assert.Contains("Map_wrapper", game[1]);

        string[] back = GameRun.Screens(GameRun.Play(data, "frames 10;" + Play + ";frames 100;" + CloseTip + ";screen;key Escape;frames 60;screen;key Escape;frames 5;screen;click UIRoot/PanelConfirmation/Anchor/ButtonContinue;frames 5;screen"), "UIRoot");
        Assert.Contains("Map_wrapper", back[0]);
        Assert.Contains("PanelLoginButtons", back[1]);
        Assert.DoesNotContain("Map_wrapper", back[1]);
        Assert.Contains("\"Would You Like To Quit?\"", back[2]);
        // Four screens are requested but only three are dumped, because Continue on the quit
        // prompt ends the game before the last one.
        Assert.Equal(3, back.Length);
    }

    [Fact]
    public void ASignInWithTheServerStoppedShowsTheSyncThenEndsItAndLeavesTheGuestAsItWas()
    {
        string data = GameRun.NewData();
        GameRun.Play(data, GameRun.Download);
        string url = GameRun.ServerUrl;
        // The finally puts the real server URL back even if the run throws, so later tests reach
        // the server.
        GameRun.ServerUrl = GameRun.ClosedUrl();
        string run;
        try { run = GameRun.Play(data, "frames 10;click " + GameRun.Buttons + "ButtonLoginFB;frames 10;screen;frames 60;screen", "9004"); }
        finally { GameRun.ServerUrl = url; }
        string[] screens = GameRun.Screens(run, "UIRoot");
        Assert.Contains("PanelSync", screens[0]);
        Assert.Contains("\"Retrieving remote player data...\"", screens[0]);
        Assert.DoesNotContain("PanelSync", screens[1]);
        Assert.DoesNotContain("Retrieving", screens[1]);
        // The failed sync leaves the User as it was: ID 0 and an empty facebookID.
        Assert.Equal((0, ""), (GameRun.Stored<User>(data).ID, GameRun.Stored<User>(data).facebookID));
    }
}
