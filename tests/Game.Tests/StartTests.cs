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
}
