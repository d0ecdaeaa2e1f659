/*
 * Checks first start and offline behavior with scripted runs on fresh data folders, asserting on
 * dumped screens and on which content folders exist.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartDownloadsTheContentAndShowsLoginThenSecondStartGoesStraightToMain()
    {
        string data = GameRun.NewData();
        string first = GameRun.Play(data, "frames 10;screen;" + GameRun.Download + ";screen");
        Assert.Contains("Select Download to begin", first);
        Assert.True(Directory.Exists(Path.Combine(data, "StreamingAssets/Data/Character")));
        Assert.Contains("ButtonPlayLocal", first);

        string second = GameRun.Play(data, "frames 30;screen;click " + GameRun.Buttons + "ButtonPlayLocal;frames 30;screen");
        Assert.DoesNotContain("Select Download", second);
        Assert.Contains("PanelFBLoginPopup", second);
    }

    [Fact]
    public void OfflineTheFirstStartShowsRetryAfterFourFailedChecksAgainAfterRetryAndWritesNoContent()
    {
        string data = GameRun.NewData();
        string run = GameRun.Play(data, "frames 150;screen;click Loader/Retry;frames 40;screen", "1001", ("GAME_OFFLINE", "1"), ("GAME_SERVER", GameRun.ClosedUrl()));
        string offline = "Label \"Internet connection not found.  Connect, than press Retry to try again.\"\n  IDLabel \"1.2.17.180226001\"\n  Retry\n";
        // The offline message appears twice: once after the failed checks, and again after Retry.
        Assert.Equal(2, run.Split(offline).Length - 1);
        // Nothing is downloaded while offline.
        Assert.False(Directory.Exists(Path.Combine(data, "StreamingAssets")));
    }
}
