/*
 * Checks the start of the game: the intro panel shows the version text, and the start button's
 * version check against the server either opens the login panel or, when the server reports a
 * newer version, keeps the intro and names that version in the update text.
 */
using TanksMP;
using Xunit;

public class IntroTests : HostTest
{
    [Fact]
    public void StartChecksTheVersionAndOffersSignIn()
    {
        Assert.True(Active("Canvas/IntroPanel"));
        Assert.Equal("Ver. 1.0", TextOf("Canvas/VersionText"));
        Run("click Canvas/IntroPanel/StartButton", "wait 1");
        Assert.True(UIMain.GetInstance().hasVersionChecked);
        Assert.True(Active("Canvas/LoginPanel"));
        Assert.False(Active("Canvas/IntroPanel"));
    }
}

public class IntroVersionMismatchTests : HostTest
{
    public IntroVersionMismatchTests() : base(serverVersion: "2.0") { }

    [Fact]
    public void AnOlderClientStaysOnTheIntroAndIsToldToUpdate()
    {
        Run("click Canvas/IntroPanel/StartButton", "wait 1");
        Assert.False(UIMain.GetInstance().hasVersionChecked);
        Assert.True(Active("Canvas/IntroPanel"));
        Assert.False(Active("Canvas/LoginPanel"));
        Assert.Contains("2.0", UIMain.GetInstance().updateNeededText.text);
    }
}
