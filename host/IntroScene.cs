// The host's scene 0 "Intro": the lobby canvas UIMain reads, and the managers on one root that persists across scene loads.
using System.Text.Json;
using CodeStage.AdvancedFPSCounter;
using TanksMP;
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    public static class IntroScene
    {
        /// <summary>
        /// The player prefab's resource is Prefabs/ followed by this name; both BuildManagers and
        /// remote spawn load it that way.
        /// </summary>
        public const string PlayerPrefabName = "Player";
        /// <summary>
        /// Handed to NetworkManagerCustom as its AI zombie names.
        /// </summary>
        public static readonly string[] ZombieNames = { "Zombie_Normal", "Zombie_Fast", "Zombie_Tank", "Zombie_Boss" };

        public static void Build()
        {
            // The Managers root survives scene loads, so going back to the intro reuses it instead
            // of building a second set of managers.
            var managers = GameObject.Find("Managers");
            if (managers == null) managers = BuildManagers();
            MainCamera().GetComponent<AudioSource>().clip = new AudioClip("LobbyMusic");
            // The canvas takes its components from Managers, so the managers have to exist before
            // this call.
            BuildCanvas(managers);
        }

        static GameObject BuildManagers()
        {
            var m = Go("Managers");
            Object.DontDestroyOnLoad(m);
            var http = m.AddComponent<HttpMgr>();
            // This reads the game server's URL, so the server must be started before the intro
            // builds.
            http.ip = GameServer.Server.Url;
            m.AddComponent<dmAccountDataManager>();
            var data = m.AddComponent<dmGameDataManager>();
            // The managers' data fields are filled from the gameData section of the data file.
            GameData.Fill(data, GameData.Section("gameData"));
            var nmc = m.AddComponent<NetworkManagerCustom>();
            // The network manager gets a single player prefab.
            nmc.playerPrefabs = new[] { Resources.Load("Prefabs/" + PlayerPrefabName) as GameObject };
            nmc.aiZombieNames = ZombieNames;
            nmc.fpsCounter = m.AddComponent<AFPSCounter>();
            nmc.fpsCounter.enabled = false;   // a debug overlay the lobby console turns on
            var audio = m.AddComponent<AudioManager>();
            GameData.Fill(audio, GameData.Section("audio"));
            m.AddComponent<dmGoogleConnect>();
            m.AddComponent<dmFacebookConnect>();
            m.AddComponent<dmLogManager>();
            m.AddComponent<dmPeriodItemManager>();
            m.AddComponent<dmBillingManager>();
            m.AddComponent<UnityIAPManager>();
            m.AddComponent<Encryptor>().encrypt = true;

            // The canvas hangs under Managers, so it persists across scene loads along with the
            // managers.
            var canvas = Node("ManagersCanvas", m);
            canvas.AddComponent<Canvas>();
            nmc.fpsCounter.text = Txt("FPSCounterText", canvas, "", false);   // shown while the counter is enabled

            // chat (dmPhotonChat): shown while the chat client can chat
            var chat = m.AddComponent<dmPhotonChat>();
            var panel = Node("ChatPanel", canvas, false);
            chat.chatPanel = panel;
            chat.ChatCanvasGroup = panel.AddComponent<CanvasGroup>();
            chat.imageToScroll = Img("ChatScrollImage", panel);
            // The chat scroll area is 300 by 80, each text line is 300 by 20, and the chat grows
            // to a height of at most 200.
            chat.imageToScroll.rectTransform.sizeDelta = new Vector2(300, 80);
            var textParent = Node("ChatTextParent", chat.imageToScroll.gameObject);
            chat.textUIParent = textParent.GetComponent<RectTransform>();
            chat.textUI = Txt("ChatText", textParent);
            chat.textUI.rectTransform.sizeDelta = new Vector2(300, 20);
            chat.scrollHandle = Img("ScrollHandle", panel);
            chat.maxHeight = 200;
            chat.chatStartButton = Btn("ChatStartButton", panel, chat.ChatStartButtonPressed, "채팅");
            chat.scrollStartButton = Btn("ScrollStartButton", panel, chat.ScrollStartButtonPressed, "스크롤");
            // The end-of-edit handler ignores the string it receives and lets OnEndEdited read the
            // field itself.
            chat.inputfield = Field("ChatInputField", panel, s => chat.OnEndEdited(), false);
            chat.Toggle_isMaster = Tgl("Toggle_isMaster", panel, false);

            // touch blocks, message box, loading window (dmMessageBoxManager, dmLoadingScript)
            var box = m.AddComponent<dmMessageBoxManager>();
            box.blockTouchPanel = Node("BlockTouchPanel", canvas, false);
            box.waitProgressBlockTouchPanel = Node("WaitProgressBlockTouchPanel", canvas, false);
            var msg = Node("MessageBox", canvas, false);
            Txt("MessageText", Node("Frame", msg));
            box.button = Btn("OkButton", msg, box.OkButtonPressed, "OK");
            box.minimalMessageBox = msg;
            // One loading window serves the message box manager, the loading script and UIMain.
            var loading = Node("LoadingWindow", canvas, false);
            Txt("LoadingText", loading, "로딩 중...");
            box.loadingWindow = loading;
            m.AddComponent<dmLoadingScript>().loadingWindow = loading;
            return m;
        }

        static void BuildCanvas(GameObject managers)
        {
            // A new lobby canvas is built every time the intro loads, unlike the persistent
            // Managers root.
            var c = Node("Canvas");
            c.AddComponent<Canvas>();
            var ui = c.AddComponent<UIMain>();
            var console = c.AddComponent<dmMainConsoleScript>();
            var google = managers.GetComponent<dmGoogleConnect>();
            var facebook = managers.GetComponent<dmFacebookConnect>();
            ui.dmGoogle = google;
            ui.dmFacebook = facebook;
            ui.loadingWindow = managers.GetComponent<dmMessageBoxManager>().loadingWindow;
            ui.chatPanel = managers.GetComponent<dmPhotonChat>().chatPanel;
            ui.startSound = new AudioClip("StartSound");

            ui.titleText = Txt("TitleText", c, "Title");
            ui.versionText = Txt("VersionText", c);
            ui.playerCountText = Txt("PlayerCountText", c);
            ui.backButtonAgainPanel = Node("BackButtonAgainPanel", c, false);
            Txt("Text", ui.backButtonAgainPanel, "한번 더 누르면 종료합니다.");
            ui.connectionErrorWindow = Node("ConnectionErrorWindow", c, false);
            ui.billingErrorWindow = Node("BillingErrorWindow", c, false);
            Txt("Text", ui.billingErrorWindow, "결제에 실패했습니다.");
            Btn("CloseButton", ui.billingErrorWindow, () => ui.billingErrorWindow.SetActive(false), "닫기");

            // intro: the start button checks the version (nothing in the game performs loadVersion itself)
            ui.IntroPanel = Node("IntroPanel", c);
            Btn("StartButton", ui.IntroPanel, () => HttpMgr.instance.loadVersion.Perform(), "시작");
            ui.updateNeededText = Txt("UpdateNeededText", ui.IntroPanel);

            // login
            ui.login_panel = Node("LoginPanel", c, false);
            Btn("GoogleButton", ui.login_panel, google.ConnectButtonPressed, "Google 로그인");
            Btn("FacebookButton", ui.login_panel, facebook.ConnectToFacebook, "Facebook 로그인");
            ui.testIDInputPanel = Node("TestIDInputPanel", c, false);
            // The test ID panel sits on the canvas, not on the login panel; this button only shows
            // it.
            Btn("TestIDButton", ui.login_panel, () => ui.testIDInputPanel.SetActive(true), "테스트 ID");
            var idField = Field("IdInputField", ui.testIDInputPanel);
            // The panel is hidden first, and then the typed ID is handed to TestConnect.
            Btn("ConnectButton", ui.testIDInputPanel, () => { ui.testIDInputPanel.SetActive(false); google.TestConnect(idField.text); }, "접속");

            ui.nickNamePanel = Node("NickNamePanel", c, false);
            Txt("Text", ui.nickNamePanel, "닉네임을 입력하세요");
            ui.nickNameInputField = Field("NickNameInputField", ui.nickNamePanel);
            Btn("OkButton", ui.nickNamePanel, ui.CheckNicknameDuplicate, "확인");

            // main window
            var main = ui.mainPanel = Node("MainPanel", c, false);
            ui.nickNameText = Txt("NickNameText", main);
            ui.LevelText = Txt("LevelText", main);
            ui.statText = Txt("StatText", main);
            ui.skillBonusText = Txt("SkillBonusText", main);
            ui.menuChatText = Txt("MenuChatText", main);
            Btn("QuickPlayButton", main, ui.QuickPlaysButtonPressed, "빠른 시작");
            Btn("CreateRoomButton", main, () => ui.ChangeWindow(Windows.CreateRoom), "방 만들기");
            Btn("FindRoomButton", main, () => ui.ChangeWindow(Windows.FindRoom), "방 찾기");
            Btn("ShopButton", main, () => ui.ChangeWindow(Windows.Shop), "상점");
            Btn("SettingButton", main, () => ui.ChangeWindow(Windows.Setting), "설정");
            Btn("LogoutButton", main, ui.Logout, "로그아웃");
            Btn("RateButton", main, ui.RateApp, "평가하기");
            Btn("FacebookHomeButton", main, ui.FacebookHomeButtonPressed, "페이스북");
            Btn("ConsoleButton", main, console.DebugConsoleButtonPressed, "콘솔");
            var character = Node("CharacterObject", main);
            ui.characterObject = character.transform;
            ui.characterManager = Prefabs.CharacterModels(character);

            // create room
            var cr = ui.createRoomPanel = Node("CreateRoomPanel", c, false);
            ui.InputField_roomName = Field("InputField_roomName", cr);
            ui.InputField_password = Field("InputField_password", cr);
            // The dropdown's option index is the value UIMain reads, so the order of these entries
            // matters.
            ui.Dropdown_PlayTime = Drop("Dropdown_PlayTime", cr, new[] { "5분", "7분", "10분", "15분", "20분" });
            ui.Dropdown_GameMode = Drop("Dropdown_GameMode", cr, new[] { "팀 데스매치", "좀비", "좀비 서바이벌" }, v => ui.ModeDropdownChanged());
            ui.Toggle_AutoTeam = Tgl("Toggle_AutoTeam", cr, true, "자동 팀");
            var maps = GameData.Section("maps");
            // The maps section converts to MapData[]; an empty array would throw on the [0] reads
            // just below.
            ui.mapDatas = (MapData[])GameData.To(maps, typeof(MapData[]));
            ui.mapImage = Img("MapImage", cr);
            ui.mapImage.sprite = ui.mapDatas[0].mapSprite;
            ui.mapNameText = Txt("MapNameText", cr, ui.mapDatas[0].mapName);
            Btn("PrevMapButton", cr, () => ui.ChangeMapButtonPressed(-1), "<");
            Btn("NextMapButton", cr, () => ui.ChangeMapButtonPressed(1), ">");
            Btn("CreateButton", cr, ui.CreateRoomButtonPressed, "만들기");
            Btn("BackButton", cr, () => ui.ChangeWindow(Windows.Main), "뒤로");

            // find room
            var fr = ui.findRoomPanel = Node("FindRoomPanel", c, false);
            ui.roomItem_Container = Node("RoomList", fr);
            ui.roomItem_Container.AddComponent<ToggleGroup>();
            // Room items are instantiated from the UI/RoomItem resource, which RoomItemPrefab
            // builds.
            ui.roomItem = Resources.Load("UI/RoomItem");
            ui.Text_NoRoom = Txt("Text_NoRoom", fr, "방이 없습니다.").gameObject;
            Btn("EnterButton", fr, ui.EnterRoom, "입장");
            Btn("RefreshButton", fr, ui.RefreshRoom, "새로고침");
            Btn("BackButton", fr, () => ui.ChangeWindow(Windows.Main), "뒤로");
            ui.password_panel = Node("PasswordPanel", fr, false);
            ui.InputField_passwordInput = Field("InputField_passwordInput", ui.password_panel);
            // The OK button passes the input field itself, not its text.
            Btn("OkButton", ui.password_panel, () => ui.OnPasswordInput(ui.InputField_passwordInput), "확인");
            Btn("CancelButton", ui.password_panel, () => ui.password_panel.SetActive(false), "취소");

            BuildShop(c, ui);

            // settings
            var st = ui.settingPanel = Node("SettingPanel", c, false);
            // The volume starts at 1, and every change calls OnMusicVolumeChanged.
            ui.volumeSlider = Sld("VolumeSlider", st, 1f, v => ui.OnMusicVolumeChanged());
            ui.musicToggle = Tgl("MusicToggle", st, true);
            ui.recordToggle = Tgl("RecordToggle", st, false);
            ui.isDynamicJoystickToggle = Tgl("IsDynamicJoystickToggle", st, false, "다이나믹 조이스틱");
            ui.isHapticToggle = Tgl("IsHapticToggle", st, true, "진동");
            Btn("ExitButton", st, ui.ExitSettingButtonPressed, "나가기");
        }

        /// <summary>
        /// The shop section is an array of tabs, each an array of items. Tabs are numbered Tab0,
        /// Tab1 and so on, and item numbering starts again at Item0 in each tab.
        /// </summary>
        static void BuildShop(GameObject c, UIMain ui)
        {
            var sp = ui.shopPanel = Node("ShopPanel", c, false);
            var shop = c.AddComponent<dmShopScript>();   // on the always-active canvas: UIMain.Logout uses it before the shop opens
            shop.coinText = Txt("CoinText", sp);
            shop.cashText = Txt("CashText", sp);
            var tabs = Node("Tabs", sp);
            int t = 0;
            foreach (var tab in GameData.Section("shop").EnumerateArray())
            {
                // Tab/Viewport/Content/Item: the tab index is the sibling index three levels up
                var content = Node("Content", Node("Viewport", Node("Tab" + t++, tabs)));
                int i = 0;
                foreach (var item in tab.EnumerateArray()) ShopItem(content, "Item" + i++, item);
            }
            Btn("ExitShopButton", sp, ui.ExitShopButtonPressed, "나가기");

            // The cashUnits section becomes the purchasable units, with one node and buy button
            // each.
            ui.cashUnits = (CashUnit[])GameData.To(GameData.Section("cashUnits"), typeof(CashUnit[]));
            var units = ui.cashUnitsContainer = Node("CashUnits", sp);
            for (int i = 0; i < ui.cashUnits.Length; i++)
            {
                // The copy gives each button its own index; the loop variable i is shared across
                // iterations, so without the copy every button would buy unit cashUnits.Length.
                int index = i;
                var unit = Node("CashUnit" + i, units);
                Btn("BuyButton", unit, () => dmBillingManager.instance.BuyCashUnit(index), "");
                Txt("AmountText", unit);
            }
        }

        static void ShopItem(GameObject content, string name, JsonElement data)
        {
            var go = Node(name, content);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var b = go.AddComponent<dmShopButtonScript>();
            // The button's fields are filled from its item entry before its child objects are
            // built.
            GameData.Fill(b, data);
            Txt("itemNameText", go);
            Img("itemImage", go);
            // The period panel starts hidden, while the locked and price panels start shown.
            Txt("periodText", Node("periodPanel", go, false));
            Txt("unlockLevelText", Node("lockedPanel", go));
            var price = Node("pricePanel", go);
            Img("cashImage", price);
            Img("coinImage", price);
            Txt("priceText", price);
            Txt("buyPeriodLengthText", go);
            // Wire runs last, after every named child exists.
            Wire(b, go.transform);
        }
    }

    // The room-list item prefab of the find-room window (Toggle + roomInfo + toggle_image).
    public static class RoomItemPrefab
    {
        public static GameObject Build()
        {
            var go = Node("RoomItem");
            go.AddComponent<Image>();
            go.AddComponent<Toggle>();
            // The four texts go to toggle_image in this order: room name, mode, map, player count.
            var texts = new[] { Txt("text_RoomName", go), Txt("text_GameMode", go), Txt("text_Map", go), Txt("text_PlayerCount", go) };
            Wire(go.AddComponent<roomInfo>(), go.transform);
            go.AddComponent<toggle_image>().texts = texts;
            return go;
        }
    }
}
