/*
 * Checks the lobby chat from sign-in to logout. The areas covered are connecting and subscribing,
 * sending through the input field with its filters, and rendering received lines by kind. They
 * also include trimming old lines to a height limit, switching channels when a room is entered and
 * left, and the timing of the scroll window. Remote users act through remote commands. Each test
 * reads the rendered text and the chat client's state. Most tests begin with Lobby, which signs in
 * and then waits for the connect and subscribe to finish.
 */
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;

// Photon Chat over the stand-in cloud: the lobby and room channels, the chat panel in the managers' canvas.
public class ChatTests : HostTest
{
    /// <summary>
    /// P is the panel path with a trailing slash: child names are appended to it, and TrimEnd
    /// yields the panel itself.
    /// </summary>
    const string P = "Managers/ManagersCanvas/ChatPanel/";
    static dmPhotonChat Chat => dmPhotonChat.instance;
    static string Text => Chat.textUI.text;

    void Lobby() { SignIn(); Run("wait 0.5"); }
    /// <summary>
    /// Builds the exact line for an ordinary message, newline included, so tests can match by
    /// prefix or suffix.
    /// </summary>
    static string Said(string who, string text) => "<color=green>[" + who + "] </color>" + text + "\n";

    [Fact]
    public void SignedInItConnectsSubscribesAndAnnouncesTheEntry()
    {
        Lobby();
        Assert.True(Chat.chatClient.CanChat);
        Assert.Equal("Tester", Chat.chatClient.UserId);
        Assert.Equal(new[] { "Lobby", "Notice" }, Chat.chatClient.PublicChannels);
        Assert.True(Active(P.TrimEnd('/')));
        Assert.Equal("<color=yellow><b>Tester 님이 채널에 입장하셨습니다.</b></color>\n", Text);
    }

    [Fact]
    public void AConnectThatFailedOfflineIsTriedAgainOnceOnline()
    {
        // Reachability is off before sign-in so the first connect fails; restoring it and waiting
        // must connect with no second sign-in.
        Application.internetReachability = NetworkReachability.NotReachable;
        SignIn();
        Assert.False(Chat.chatClient.CanChat);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Run("wait 0.5");
        Assert.True(Chat.chatClient.CanChat);
    }

    [Fact]
    public void SendingStripsMarkersAndBadWords_NothingForEmptyTextOrAChannelNotJoined()
    {
        Lobby();
        Run("click " + P + "ChatStartButton");
        Assert.True(Active(P + "ChatInputField"));
        // The ### and $$$ markers are removed and the filtered word is starred before the line
        // shows.
        Run("type " + P + "ChatInputField ###hi $$$you shit", "wait 0.1");
        Assert.EndsWith(Said("Tester", "hi you ****"), Text);
        string before = Text;
        // Text made only of markers, or only a space, sends nothing.
        Run("type " + P + "ChatInputField ###$$$", "type " + P + "ChatInputField  ", "wait 0.1");
        Assert.Equal(before, Text);
        // Once Lobby is left, a send finds no channel and is only logged.
        Chat.chatClient.Unsubscribe(new[] { "Lobby" });
        Run("type " + P + "ChatInputField lost", "wait 0.1");
        Assert.Equal(before, Text);
        Assert.Contains("채널이 없다", Log);
    }

    [Fact]
    public void ReceivedMessagesShowByKind_Escaped_WhispersToo()
    {
        Lobby();
        Run("remote say Bob<b> Lobby hi <color=red>x", "remote say Bob Lobby ###Bob came", "remote say Op Notice $$$server <i>restart",
            "remote say Bob Other elsewhere", "remote whisper Bob psst, <b>you", "wait 0.1");
        // Received markup gets a zero-width space after each '<' so it shows as text. ### marks an
        // announcement, $$$ on Notice adds a notice header, a channel not subscribed shows
        // nothing, and a whisper has its own prefix.
        Assert.EndsWith("<color=green>[Bob<\u200Bb>] </color>hi <\u200Bcolor=red>x\n" + "<color=yellow><b>Bob came</b></color>\n"
            + "<color=yellow><b>[공지사항]</b></color> server <\u200Bi>restart\n" + "<color=yellow>[Bob 님의 귓말] </color>psst, <\u200Bb>you\n", Text);
    }

    [Fact]
    public void TheTextKeepsUnderMaxHeightByDroppingTheOldestLines()
    {
        Lobby();
        // Twelve lines overflow maxHeight. The oldest lines, including the entry notice and m0 to
        // m2, are dropped until the preferred height plus 20 fits, which leaves m3 to m11.
        for (int i = 0; i < 12; i++) Run("remote say Bob Lobby m" + i);
        Run("wait 0.1");
        Assert.True(UnityEngine.UI.LayoutUtility.GetPreferredHeight(Chat.textUI.rectTransform) + 20 <= Chat.maxHeight);
        Assert.DoesNotContain("입장", Text);
        Assert.DoesNotContain("m2\n", Text);
        Assert.EndsWith(Said("Bob", "m11"), Text);
        Assert.StartsWith(Said("Bob", "m3"), Text);
    }

    [Fact]
    public void TheChannelFollowsTheRoom_WithJoinAndLeaveLines()
    {
        Lobby();
        Run("click Canvas/MainPanel/CreateRoomButton", "type Canvas/CreateRoomPanel/InputField_roomName R1", "click Canvas/CreateRoomPanel/CreateButton", "wait 2");
        Assert.Equal(new[] { "Notice", "R1" }, Chat.chatClient.PublicChannels);
        // Ann's lobby line must not show while the player is in the room.
        Run("remote join Bob", "wait 0.2", "remote say Bob R1 yo", "remote say Ann Lobby lobby", "remote leave Bob", "wait 0.2");
        Assert.EndsWith("<color=yellow><b>Bob 님이 접속했습니다.</b></color>\n" + Said("Bob", "yo") + "<color=yellow><b>Bob 님이 나갔습니다.</b></color>\n", Text);
        Run("key Escape", "click Canvas/ExitGamePanel/LeaveButton", "wait 2");
        Assert.Equal(new[] { "Lobby", "Notice" }, Chat.chatClient.PublicChannels);
        // Back in the lobby the text starts empty: Ann's line shows and Bob's line to the left
        // room is ignored.
        Run("remote say Ann Lobby back", "remote say Bob R1 gone", "wait 0.1");
        Assert.Equal(Said("Ann", "back"), Text);
    }

    [Fact]
    public void ScrollExpandsTheWindowUntilTwoSecondsAfterTheLastScroll()
    {
        Lobby();
        // The scroll button enables the image at height 130. The scroll at 1.5 s restarts the
        // two-second timer, so the handle is still on at 3 s and the window is back to 80 by 4 s.
        Run("click " + P + "ScrollStartButton", "wait 1.5");
        Assert.Equal((true, 130f), (Chat.imageToScroll.enabled, Chat.imageToScroll.rectTransform.sizeDelta.y));
        Chat.ScrollBarScrolled();
        Run("wait 1.5");
        Assert.True(Chat.scrollHandle.enabled);
        Run("wait 1");
        Assert.Equal((false, 80f), (Chat.imageToScroll.enabled, Chat.imageToScroll.rectTransform.sizeDelta.y));
    }

    [Fact]
    public void LogoutSaysGoodbyeThenClearsAndDisconnects_SigningInAgainReconnects()
    {
        Lobby();
        // The goodbye line shows and the panel hides at once; half a second later the text is
        // cleared and the client is disconnected.
        Run("click Canvas/MainPanel/LogoutButton", "wait 0.3");
        Assert.Contains("Tester 님이 채널을 나갔습니다.", Text);
        Assert.False(Active(P.TrimEnd('/')));
        Run("wait 0.5");
        Assert.Equal("", Text);
        Assert.Equal(ChatState.Disconnected, Chat.chatClient.State);
        Lobby();
        Assert.True(Chat.chatClient.CanChat);
    }
}
