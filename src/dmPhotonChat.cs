/*
 * Runs a Photon Chat client for a lobby or game-room channel and renders received messages into a
 * height-capped UI text box. FixedUpdate pumps the client, shows or hides the chat panel, and
 * connects automatically once a nickname exists and the user is logged in. It also collapses the
 * expanded scroll view two seconds after the last scroll action. Outgoing text is word-filtered,
 * stripped of the systemMessage markers and published to currChannel. Incoming text is classified
 * by those markers, escaped and appended to messages, which CheckSize trims from the oldest end.
 * The isAlreadyTryConnect and startToDisconnect flags gate reconnection and panel visibility while
 * connecting and disconnecting.
 */
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MovementEffects;
using dm;

public class dmPhotonChat : MonoBehaviour, IChatClientListener
{
    public static dmPhotonChat instance;
    public enum SystemMessage
    {
        System, Notice
    }

    /// <summary>
    /// Formatted rich-text lines; textUI shows them joined, each followed by a newline.
    /// </summary>
    List<string> messages = new List<string>();
    public ChatClient chatClient;
    /// <summary>
    /// Only ChangeChatModeToMenu and ChangeChatModeToGameRoom change this; OnConnected subscribes
    /// without updating it.
    /// </summary>
    private string currChannel = "Lobby";

    public UnityEngine.UI.InputField inputfield;
    public UnityEngine.UI.Text textUI;
    public RectTransform textUIParent;
    public int maxHeight;
    private bool isScrollMode;
    private bool isScrollStartPressed;

    /// <summary>
    /// Starts below any Time.time. FixedUpdate acts on it only while isScrollMode is set, and each
    /// scroll action pushes it 2 seconds past the current time.
    /// </summary>
    private float scrollModeTime = float.NegativeInfinity;

    public Image scrollHandle;

    private bool isAlreadyTryConnect;

    public Image imageToScroll;
    public GameObject chatPanel;
    private bool startToDisconnect;

    public Toggle Toggle_isMaster;
    public Button chatStartButton;
    public Button scrollStartButton;

    public CanvasGroup ChatCanvasGroup;

    /// <summary>
    /// Index 0 marks system lines and index 1 notices, matching the SystemMessage enum order used
    /// to index it.
    /// </summary>
    string[] systemMessage = new string[] { "###", "$$$" };
    void Awake()
    {
        // Keeps one instance; a duplicate destroys itself and returns before creating its own
        // ChatClient.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        chatClient = new ChatClient(this, ExitGames.Client.Photon.ConnectionProtocol.Udp);

        // Clamps maxHeight to at least 50 so CheckSize has a usable cap.
        if (maxHeight < 50)
        {
            maxHeight = 50;
        }
    }

    public void SetVisibleMode(bool b)
    {
        chatStartButton.gameObject.SetActive(b);
        scrollStartButton.gameObject.SetActive(b);

        if (b)
        {
            ChatCanvasGroup.alpha = 1;
        }
        else
        {
            ChatCanvasGroup.alpha = 0.3f;
        }
    }


    void FixedUpdate()
    {
        // Reads as (connected) || attempt pending, so Service also runs during a connection
        // attempt and lets the handshake progress.
        if (chatClient != null && chatClient.CanChat || isAlreadyTryConnect)
        {
            chatClient.Service();
        }

        // While a disconnect is in progress the panel stays hidden and the rest is skipped,
        // including auto-connect.
        if (startToDisconnect)
        {
            if (chatPanel.activeInHierarchy) chatPanel.SetActive(false);

            return;
        }

        if (chatClient.CanChat)
        {
            if (!chatPanel.activeInHierarchy) chatPanel.SetActive(true);


        }
        else
        {
            if (chatPanel.activeInHierarchy) chatPanel.SetActive(false);

            // Stops Connect from being issued every fixed step while an attempt is in flight;
            // OnConnected and OnDisconnected clear the flag.
            if(!isAlreadyTryConnect)
            if (!string.IsNullOrEmpty(dmAccountDataManager.instance.nickname) &&dmAccountDataManager.instance.loginState != LoginState.NotLoggedIn)
            {
                // not connected
                ConnectToPhotonChat();
            }
        }

        // Two seconds after the last scroll action, scroll mode ends and the window collapses
        // back.
        if(scrollModeTime < Time.time && isScrollMode)
        {
            isScrollMode = false;
            ChatWindowExpandAndScroll(false);
        }
    }

    public void ChatWindowExpandAndScroll(bool b)
    {
        isScrollStartPressed = b;
        imageToScroll.enabled = b;
        // The expanded window is 130 high and the collapsed one 80; the text is reset to y 0
        // either way.
        imageToScroll.rectTransform.sizeDelta = new Vector2(imageToScroll.rectTransform.sizeDelta.x, (b ? 130 : 80));
        textUIParent.anchoredPosition = new Vector2(textUIParent.anchoredPosition.x, 0);
        scrollHandle.enabled = b;
    }

    public void ScrollBarScrolled()
    {
        scrollModeTime = Time.time + 2f;
    }

    public void ScrollStartButtonPressed()
    {
        isScrollMode = true;
        scrollModeTime = Time.time + 2f;
        ChatWindowExpandAndScroll(true);
    }

    public void ChatStartButtonPressed()
    {
        inputfield.gameObject.SetActive(true);
        inputfield.text = string.Empty;
        inputfield.Select();
        inputfield.ActivateInputField();
    }
    /// <summary>
    /// Clears messages always, but switches subscriptions only while connected.
    /// </summary>
    public void ChangeChatModeToMenu(string roomName)
    {
        ClearMessages();

        if (chatClient != null && chatClient.CanChat)
        {
            chatClient.Unsubscribe(new string[] { roomName });
            chatClient.Subscribe(new string[] { "Lobby" });
            currChannel = "Lobby";
        }
    }
    public void ChangeChatModeToGameRoom(string roomName)
    {
        ClearMessages();
        chatClient.Unsubscribe(new string[] { "Lobby" });
        chatClient.Subscribe(new string[] { roomName });
        currChannel = roomName;
    }

    public void OnEndEdited()
    {
        // Sends nothing unless currChannel is subscribed and chat-ready.
        if (!chatClient.CanChatInChannel(currChannel))
        {
            Debug.Log("채널이 없다");
            return;
        }

        if (inputfield.text == string.Empty)
        {
            return;
        }

        string message = inputfield.text;

        // Bad words are replaced first; AddChat then strips the marker strings.
        message = Crosstales.BWF.BWFManager.ReplaceAll(message);

        AddChat(message);
        inputfield.text = string.Empty;
    }

    public void redrawText()
    {
        textUI.text = string.Empty;
        for (int i = 0; i <= messages.Count - 1; i++)
        {
            textUI.text += messages[i];
            textUI.text += "\n";
        }

        UpdateTextAndScrollSizeWithText();
    }

    public void UpdateTextAndScrollSizeWithText()
    {
        // Text and parent both take the text's preferred height plus 20 padding.
        textUI.rectTransform.sizeDelta = new Vector2(textUI.rectTransform.sizeDelta.x, LayoutUtility.GetPreferredHeight(textUI.rectTransform) + 20);
        textUIParent.sizeDelta = new Vector2(textUI.rectTransform.sizeDelta.x, LayoutUtility.GetPreferredHeight(textUI.rectTransform) + 20);
    }

    public void CheckSize()
    {
        textUI.rectTransform.sizeDelta = new Vector2(textUI.rectTransform.sizeDelta.x, LayoutUtility.GetPreferredHeight(textUI.rectTransform) + 20);

        // Drops at most one oldest message per round for up to 10 rounds while the padded height
        // exceeds maxHeight. With maxHeight 300 and a preferred height of 310, 330 > 300, so the
        // oldest line goes and the check repeats.
        for (int tries = 10; tries > 0; tries--)
        {
            redrawText();
            UpdateTextAndScrollSizeWithText();

            if (LayoutUtility.GetPreferredHeight(textUI.rectTransform) + 20 > maxHeight)
            {
                if (messages.Count > 0)
                    messages.RemoveAt(0);
            }
            else
            {
                break;
            }
        }
        redrawText();
    }

    public void AddLine(string newLine)
    {
        // Adds a local-only yellow bold line; nothing is published.
        messages.Add("<color=yellow><b>" + newLine + "</b></color>");

        CheckSize();
    }

    public void AddChat(string str)
    {
        str = RemoveSystemMessage(str);

        if (string.IsNullOrEmpty(str))
        {
            return;
        }

        // Empty or marker-only input was already dropped, so only real text reaches the channel.
        chatClient.PublishMessage(currChannel, str, false);

    }

    public string RemoveSystemMessage(string str)
    {
        // Removes every occurrence of each marker: "a###b" becomes "ab".
        for (int i = 0; i < systemMessage.Length; i++)
        {
            if (str.Contains(systemMessage[i]))
            {
                str = str.Replace(systemMessage[i], string.Empty);
            }
        }
        return str;
    }

    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
        if (level == ExitGames.Client.Photon.DebugLevel.ERROR)
        {
            Debug.LogError(message);
        }
        else if (level == ExitGames.Client.Photon.DebugLevel.WARNING)
        {
            Debug.LogWarning(message);
        }
        else
        {
            Debug.Log(message);
        }
    }

    public void OnConnected()
    {
        isAlreadyTryConnect = false;

        Debug.Log("Photon Chat 연결됨");

        if (SceneManager.GetActiveScene().name == "Intro")
        {
            Debug.Log(this.GetType() + "::현재 로비에 있습니다.");

            // In the Intro scene it joins Lobby and Notice; elsewhere it joins the Photon room's
            // name and Notice.
            chatClient.Subscribe(new string[] { "Lobby", "Notice" });
        }
        else
        {
            Debug.Log(this.GetType() + "::현재 게임에 있습니다.");

            chatClient.Subscribe(new string[] { PhotonNetwork.room.Name, "Notice" });
        }

        // The system marker prefix makes receivers render this entry notice as a yellow system
        // line.
        this.chatClient.PublishMessage(currChannel, systemMessage[(int)SystemMessage.System] + (string)dmAccountDataManager.instance.nickname + " 님이 채널에 입장하셨습니다.", false);
    }

    /// <summary>
    /// username 이 보낸 메세지 리스트들
    /// </summary>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        // senders[i] pairs with messages[i]. The parameter shadows the field, hence this.messages.
        for (int i = 0; i < senders.Length; i++)
        {
            string str = messages[i].ToString();

            //SystemMessage
            if (str.Contains(systemMessage[(int)SystemMessage.System]))
            {
                str = RemoveSystemMessage(str);

                this.messages.Add("<color=yellow><b>" + EscapeRichText(str) + "</b></color>");
            }
            else if (str.Contains(systemMessage[(int)SystemMessage.Notice]))
            {
                str = RemoveSystemMessage(str);

                this.messages.Add("<color=yellow><b>[공지사항]</b></color> " + EscapeRichText(str));
            }
            else
            {
                this.messages.Add("<color=green>[" + EscapeRichText(senders[i]) + "] </color>" + EscapeRichText(str));
            }
        }

        CheckSize();
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        string rest = message.ToString();
        // Expects "from,to,text": "A,B,hello, world" gives comeFrom "A", sendTo "B" and rest
        // "hello, world". Commas after the second stay in the text. With fewer than two commas,
        // IndexOf returns -1 and Substring throws.
        string comeFrom = rest.Substring(0, rest.IndexOf(','));
        rest = rest.Substring(rest.IndexOf(',') + 1);

        string sendTo = rest.Substring(0, rest.IndexOf(','));
        rest = rest.Substring(rest.IndexOf(',') + 1);

        Debug.Log("comefrom = " + comeFrom + " , sendto = " + sendTo + " , str = " + rest);

        Debug.Log("private message get");
        this.messages.Add("<color=yellow>[" + EscapeRichText(sender) + " 님의 귓말] </color>" + EscapeRichText(rest));
        CheckSize();
    }

    private static string EscapeRichText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        return text.Replace("<", "<\u200B");
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
    }

    public void OnUnsubscribed(string[] channels)
    {
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
    }

    public void OnDisconnected()
    {
        // Clearing both flags lets FixedUpdate start a new auto-connect if the login conditions
        // still hold.
        startToDisconnect = false;
        isAlreadyTryConnect = false;
    }

    public void OnChatStateChange(ChatState state)
    {
    }

    public void ClearMessages()
    {
        // Only logs when instance is null and then continues to use it.
        if (instance == null)
        {
            Debug.Log("dmPhotonChat.instance == null");
        }

        instance.textUI.text = string.Empty;
        this.messages.Clear();

        textUI.rectTransform.sizeDelta = new Vector2(textUI.rectTransform.sizeDelta.x, LayoutUtility.GetPreferredHeight(textUI.rectTransform) + 20);
        textUIParent.sizeDelta = new Vector2(textUI.rectTransform.sizeDelta.x, LayoutUtility.GetPreferredHeight(textUI.rectTransform) + 20);
    }

    public void _Disconnect()
    {
        Timing.RunCoroutine(_DisconnectRoutine());
    }

    IEnumerator<float> _DisconnectRoutine()
    {
        // Set first so FixedUpdate hides the panel and stops auto-connecting. OnDisconnected
        // clears it on the connected path; the else branch clears it directly.
        startToDisconnect = true;

        if (chatClient != null && chatClient.CanChat)
        {
            Debug.Log("포톤 챗 종료");
            this.chatClient.PublishMessage(currChannel, systemMessage[(int)SystemMessage.System] + (string)dmAccountDataManager.instance.nickname + " 님이 채널을 나갔습니다.", false);

            // The 0.5 s wait lets FixedUpdate service the client and deliver the leave notice
            // before disconnecting.
            yield return Timing.WaitForSeconds(0.5f);
            this.ClearMessages();

            chatClient.Disconnect();
        }
        else
        {
            chatClient.Disconnect();
            startToDisconnect = false;
        }
    }

    public void ConnectToPhotonChat()
    {
        Debug.Log("포톤챗 연결 자동 시도");

        AuthenticationValues authentication = new AuthenticationValues();
        // The nickname is the chat user ID; no custom authentication is used.
        authentication.UserId = (string)dmAccountDataManager.instance.nickname; // OPTIONAL
        authentication.AuthType = CustomAuthenticationType.None;


        chatClient.ChatRegion = "ASIA";
        chatClient.AuthValues = authentication;
        chatClient.Connect(PhotonNetwork.PhotonServerSettings.ChatAppID, Application.version, authentication); // this client's version number

        // Set after Connect so FixedUpdate keeps calling Service until OnConnected or
        // OnDisconnected arrives.
        isAlreadyTryConnect = true;
    }
}
