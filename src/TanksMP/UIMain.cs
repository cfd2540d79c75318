/*
 * Runs the menu screens in one MonoBehaviour. ChangeWindow sets which panel is shown and loads
 * that screen's data. Button handlers for login, logout, nickname, finding and creating rooms,
 * quick play, shop and settings call into the account, HTTP, network and chat singletons. A static
 * instance is set in Start and read through GetInstance. Password room entry and quick play start
 * a ten-second timeout coroutine that disconnects and reports an error unless StopCountTimeout or
 * OnConnectionError stops it first. Settings are stored in PlayerPrefs and read back each time the
 * setting screen opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using Crosstales.BWF;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TanksMP
{
	//menu, in this game we do not change the scenes but only change the canvas of UI
	//this script handles the UI and provides methods that can be called when a button is pressed

	public class UIMain : MonoBehaviour
	{
        public Windows changeWindowInEditor;
        /// <summary>
        /// Eight room-name templates; the CreateRoom case of ChangeWindow picks one at random for
        /// the default room name.
        /// </summary>
        public static string[] roomNameTemplete = { "한판 승부!", "어서오세요.", "즐거운 게임.", "굿게임 한판~", "배틀아이오 한판~", "같이 한겜 하시죠~", "재밌는 게임~", "재미있게 한판" };

        public GameObject loadingWindow;
		public GameObject connectionErrorWindow;
        public GameObject billingErrorWindow;
        public Button everyplayButton;
        public InputField nameField;
        public Dropdown networkDrop;
        public InputField serverField;
        public Toggle musicToggle;
		public Slider volumeSlider;
		public Toggle recordToggle;
		public Toggle isDynamicJoystickToggle;
		public Toggle isHapticToggle;
        public Transform characterObject;
        public GameObject IntroPanel;
		public GameObject createRoomPanel;
        public GameObject findRoomPanel;
        public GameObject shopPanel;
        public GameObject settingPanel;
        public GameObject login_panel;
        public GameObject backButtonAgainPanel;                 // 뒤로가기 버튼을 연달아 두번 눌러야 종료되는 기능

        private static UIMain instance;

        /// <summary>
        /// The screen last chosen through ChangeWindow. Each case sets it except Login before the
        /// version check, which hands off to Intro.
        /// </summary>
        public Windows currWindow = Windows.Login;

		/// <summary>
		/// Room list items made by RefreshRoom. They are kept here so the next refresh can destroy
		/// them before building the list again.
		/// </summary>
		List < GameObject > CacheRoomList = new List < GameObject > ();

        /// <summary>
        /// Handle to the running HandleTimeout coroutine. StopCountTimeout and OnConnectionError
        /// use it to cancel the timeout.
        /// </summary>
        Coroutine timeoutCoroutine;

		/// <summary>
		/// Prefab for one room entry. It is cast to GameObject when instantiated, so it must be a
		/// GameObject asset.
		/// </summary>
		public UnityEngine.Object roomItem;
		public GameObject roomItem_Container;
		public GameObject password_panel;
		public GameObject Text_NoRoom;
		public InputField InputField_roomName;
		public InputField InputField_password;
        public Dropdown Dropdown_PlayTime;
        public Dropdown Dropdown_GameMode;
        public Toggle Toggle_AutoTeam;

        /// <summary>
        /// Index into mapDatas. ChangeMapButtonPressed keeps it between 0 and mapDatas.Length-1.
        /// </summary>
        public int selectedMapNumber;
		public MapData[] mapDatas;
		public Image mapImage;
		public Text mapNameText;
		
		public InputField InputField_passwordInput;
        public GameObject mainPanel;                                    // 메인화면 패널
        public GameObject chatPanel;                                    // 메인화면 우측 하단 채팅 패널
        int currentChoosedCharacter;

        public Text nickNameText;
        public GameObject nickNamePanel;
        public InputField nickNameInputField;

        public dmFacebookConnect dmFacebook;
        public dmGoogleConnect dmGoogle;

        public GameObject testIDInputPanel;
        public Text statText;
        public Text skillBonusText;
        public Text titleText;
        public Text LevelText;

        public Text versionText;
        public CashUnit[] cashUnits;
        public GameObject cashUnitsContainer;
        public dmCharacterManager characterManager;

        public AudioClip startSound;

        /// <summary>
        /// Gates the Login screen: until this is true, ChangeWindow(Login) shows Intro instead.
        /// </summary>
        public bool hasVersionChecked = false;
        public bool hasShowDoUpdate = false;


        public Text menuChatText;                               // 메뉴 화면의 채팅 텍스트
        public Text playerCountText;                            // 플레이어 수 표시
        public Text updateNeededText;                           // 패치 노트 텍스트

        /// <summary>
        /// DB 로그인 시도 실패하면 다시
        /// </summary>
        public void PerformDatabaseLogin()
        {
            // With no account id there is nothing to log in with, so no request is sent.
            if (string.IsNullOrEmpty(dmAccountDataManager.instance.id)) return;

            Debug.Log(GetType() + "::PerformDatabaseLogin");

            HttpMgr.instance.login.Perform();
        }
        /// <summary>
        /// 이전 맵 , 다음 맵으로 바꾸려는 버튼에 연결됨
        /// </summary>
        /// <param name="val"></param>
		public void ChangeMapButtonPressed(int val)
		{
            // 다음 맵 버튼
			if(val == 1)
			{
				// Stepping forward wraps past the end: with 3 maps, index 2 becomes 3, which is
				// above 2, so it resets to 0.
				selectedMapNumber++;
				if(selectedMapNumber > mapDatas.Length-1)
				{
					selectedMapNumber = 0;
				}

			}
            // 이전 맵 버튼
			else if(val == -1)
			{
				// Stepping back wraps to the end: with 3 maps, index 0 becomes -1 and is set to 2.
				selectedMapNumber--;
				if(selectedMapNumber < 0)
				{
					selectedMapNumber = mapDatas.Length-1;
				}
			}
            // 터치하는대로 Map 이미지, Map 이름 등을 바꿔준다.
			mapImage.sprite = mapDatas[selectedMapNumber].mapSprite;
			// Any val other than 1 or -1 leaves the index unchanged and only redraws the current
			// map's sprite and name.
			mapNameText.text = mapDatas[selectedMapNumber].mapName;
		}

		/// <summary>
		/// The stored music volume, or the slider's current value if none is stored, goes to the
		/// main camera's AudioSource. A session that is already logged in skips the login screens
		/// and opens Main. The shop price labels and version text are filled once here.
		/// </summary>
		void Awake()
		{
			//volume of music
			float v = PlayerPrefs.GetFloat("MusicVolume", volumeSlider.value);
            Camera.main.GetComponent<AudioSource>().volume = v;
            
            // 어차피 시작화면이 어떻든 세션이 유효하다면 관계없다.
            if (dmAccountDataManager.instance != null && dmAccountDataManager.instance.loginState != LoginState.NotLoggedIn)
            {
                // 자동 로그인이 되었으니 메인으로 바로 보낸다.
                ChangeWindow(Windows.Main);

                SetTitleNickName();
            }

            // Needs at least as many cashUnits entries as cashUnitsContainer has children, since
            // each child i reads cashUnits[i].
            AssignCashUnitsAndAdjustTextValues();

            versionText.text =  "Ver. " + Application.version;
		}

        /// <summary>
        /// Ends the session. It locks the shop, disconnects chat, disconnects the sign-in provider,
        /// expires the server session, clears account data and returns to the Login screen.
        /// </summary>
        public void Logout()
        {
            //상점 락 걸기
            dmShopScript.instance.SetAllIslocked(true);

            Debug.Log("로그아웃");
            Debug.Log("현재 연결상태 : " + dmAccountDataManager.instance.loginState);

            dmPhotonChat.instance._Disconnect();

            // The provider is chosen from loginState, so this must run before loginState is reset
            // to NotLoggedIn a few lines below.
            if (dmAccountDataManager.instance.loginState == LoginState.LoginByGoogle)
            {
                Debug.Log("UIMain::구글 접속중 - 구글 연결 해제.");
                dmGoogle.Disconnect();
            }
            else if (dmAccountDataManager.instance.loginState == LoginState.LoginByFacebook)
            {
                Debug.Log("UIMain::페이스북 접속중 - 페이스북 연결 해제.");
                dmFacebook.Disconnect();
            }
            // DB세션을 만료시켜준다.
            HttpMgr.instance.logout.Perform();
            dmAccountDataManager.instance.loginState = LoginState.NotLoggedIn;
            // With "Logout" stored, the Login case of ChangeWindow shows the login panel instead
            // of trying Google or Facebook auto-login.
            PlayerPrefs.SetString("LastLoginMethod", "Logout");

            dmAccountDataManager.instance.ClearData();
            ChangeWindow(Windows.Login);
        }

        /// <summary>
        /// DB에 캐릭터 선택 내용을 보낸다.
        /// </summary>
        public void SaveCurrentSelections()
        {
            HttpMgr.instance.saveCurrSel.Perform();
        }

        void Update()
        {
            // 뒤로가기 버튼을 누르면 현재 창에 따라 '취소' 혹은 '앱을 종료' 를 시행 /** 앱 종료의 경우 2초 이내 한번 더 누를 시 앱이 종료된다 */
            if(Input.GetKeyUp(KeyCode.Escape))
            {
                // Back-key handling is passed to NetworkManagerCustom on key release, once per
                // press.
                NetworkManagerCustom.GetInstance().EscapeButtonPressed();
            }
        }

        /// <summary>
        /// 메인화면에 선택화면에서 변경적용된 캐릭터, 현재 기본 + 업그레이드 경우에 맞게 보여준다
        /// </summary>
        public void UpdateStatAndSkillBonus(int charToDisplay) // (임시용)
        {
        }

        /// <summary>
        /// 능력치 표시창 능력치에 보조 표시 보여줌 ex) 100+20, bonus 표시 수치값 
        /// </summary>
        /// <param name="bonusValue"></param>
        /// <param name="bonusValueString"></param>
		void setBonusValueString(float bonusValue, ref string bonusValueString)
        {
            // Builds a green suffix with at most one decimal: 2.46 gives "(+2.5)", -3 gives "(-3)"
            // and 0 gives an empty string.
            string prefix = bonusValue > 0 ? "+" : "-";
            bonusValueString = bonusValue != 0 ? "<color=#00ff00ff>(" + prefix + Mathf.Abs(bonusValue).ToString("0.#") + ")</color>" : string.Empty;
        }

        /// <summary>
        /// 참조한 value에 교체된 플러스비율만큼 올려줌 addedValue:결과값(최종값), bonusValue:보너스만큼만
        /// </summary>
        /// <param name="value"></param>
        /// <param name="plusRate"></param>
        /// <param name="bonusValue"></param>
        void GetRateValue(float value, int plusRate, ref float addedValue, ref float bonusValue)
        {
            // Example: value 200 with plusRate 10 gives rate 110, addedValue 220 and bonusValue
            // 20. A negative plusRate lowers both.
            int rate = 100 + plusRate;
            addedValue = (value * rate) / 100;
            bonusValue = (value * plusRate) / 100;
        }

        /// <summary>
        /// 패스워드 입력창에서 정답 맞추면 방 입장
        /// </summary>
        public void OnPasswordInput(InputField _input)
        {
            // The panel is hidden first, so it closes whether the password matches or not.
            password_panel.SetActive(false);
            Toggle activeToggle = roomItem_Container.transform.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
            if (activeToggle == null)
            {
                dmMessageBoxManager.instance.AddMessage("방이 없습니다..");
                return;
            }
            // Exact, case-sensitive string comparison against the selected room's stored password.
            if (_input.text == activeToggle.GetComponent<roomInfo>().password)
            {
                dmMessageBoxManager.instance.LoadingWindowEnabled(true);
                activeToggle.GetComponent<roomInfo>().EnterRoom();
            }
            else
            {
                dmMessageBoxManager.instance.AddMessage("패스워드가 틀립니다.");
            }
        }

        /// <summary>
        /// 방찾기창에서 방을 골라 클릭할 시 호출, 패스워드 값이 있다면 패스워드 입력창으로 나가게 함.
        /// </summary>
		public void EnterRoom ()
		{
            // 입장할때는 방금 선택한 캐릭터의 Stat:belonging 값 저장되어있어야 함 (temp)
            NetworkManagerCustom.GetInstance().SetPlayerPropsFromAccountData();

            // The player properties are set before the selection check, so they are updated even
            // when no room is chosen.
            Toggle activeToggle = roomItem_Container.transform.GetComponent < ToggleGroup > ().ActiveToggles().FirstOrDefault();
            if (activeToggle == null)
            {
                dmMessageBoxManager.instance.AddMessage("방을 선택하세요.");
                return;
            }
            // "@None" marks a room without a password; that room is entered at once with the
            // loading window shown.
            if (activeToggle.GetComponent < roomInfo > ().password == "@None")
            {
                dmMessageBoxManager.instance.LoadingWindowEnabled(true);
                activeToggle.GetComponent <roomInfo> ().EnterRoom();
            }
            else
            {
                // Clears the last typed password before the panel opens again.
                InputField_passwordInput.text = string.Empty;
                password_panel.SetActive(true);
            }
        }

        public void StopCountTimeout()
        {
            // Does nothing if no timeout has been started.
            if (timeoutCoroutine != null) StopCoroutine(timeoutCoroutine);
        }

        /// <summary>
        /// 비밀번호 입력시 화면에서 OK 버튼 누르면 호출
        /// </summary>
        public void EnterRoom_password()
        {
            PhotonNetwork.playerName = PlayerPrefs.GetString("TM_playerName");

            // 그려져있는 리스트의(TargetGraphic) On 상태인 체크박스 하나 가져옴.
            Toggle activeToggle = roomItem_Container.transform.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
            if (activeToggle == null)
            {
                dmMessageBoxManager.instance.AddMessage("패스워드가 틀립니다.");
                return;
            }
            // The timeout starts before the join call. If nothing stops it within 10 seconds,
            // HandleTimeout disconnects and reports an error.
            timeoutCoroutine = StartCoroutine(HandleTimeout());
            activeToggle.GetComponent<roomInfo> ().EnterRoom();
        }

        /// <summary>
        /// 방 리스트 갱신.
        /// </summary>
		public void RefreshRoom()
		{
			
            Toggle targetToggle = roomItem_Container.transform.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
            string targetRoomName = string.Empty;
            // The selected room's shown name is saved before the items are destroyed, so the same
            // room can be selected again after the rebuild.
            if (targetToggle != null) { targetRoomName = targetToggle.GetComponent<roomInfo>().text_RoomName.text; }

            // Old items are destroyed and the cache emptied even when not connected, so a lost
            // connection leaves an empty list.
            if (CacheRoomList.Count > 0){
                foreach (GameObject obj in CacheRoomList){
                    Destroy(obj);
                }
                CacheRoomList.Clear();
            }
            // When disconnected it returns here without changing the no-room label.
            if (!PhotonNetwork.connected) return;
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();
			if(rooms.Length>0){
				for(int i = 0; i< rooms.Length; i++){
                    
                    // Closed rooms get no list item.
                    if (!rooms[i].IsOpen)
                    {
                        continue;
                    }
					GameObject roomObject = (GameObject)Instantiate (roomItem, new Vector3 (0, 0, 0), Quaternion.identity);
					roomObject.transform.SetParent(roomItem_Container.transform);
					// SetParent keeps the world transform by default, so scale is reset to 1 to
					// match the container.
					roomObject.transform.localScale = new Vector3(1,1,1);

                    // Sharing the container's ToggleGroup allows only one room to be selected at a
                    // time, which the entry methods depend on through
                    // ActiveToggles().FirstOrDefault().
                    roomObject.GetComponent <Toggle>().group = roomItem_Container.GetComponent<ToggleGroup>();
					CacheRoomList.Add (roomObject);
					roomObject.GetComponent <roomInfo> ().GetInfo(rooms[i]);
                    
                    // 이전 롤에서 갱신을 했을 시 갱신 전 유지하고있던 방을 자동으로 이용 가능하게 선택해놓음. (방 번호가 일치하기만한다면)
                    if(rooms[i].Name == targetRoomName)
                    {
                        // Matches only when the room's Name equals the text that was shown on the
                        // previously selected item.
                        roomObject.GetComponent<Toggle>().isOn = true;
                        roomObject.GetComponent<toggle_image>().RefreshWithState();   // 텍스트 색깔도 변경시켜
                    }
					// Any created item hides the no-room label, and the check after the loop shows
					// it when nothing was created.
					Text_NoRoom.SetActive(false);
				}
			}
			if(CacheRoomList.Count == 0){
				Text_NoRoom.SetActive(true);
			}		
		}

        /// <summary>
        /// Returns null until Start has run, because instance is only set there.
        /// </summary>
        public static UIMain GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Canvas 창 이동. Window 인자에는 "IntroPanel, MainPanel  
        /// </summary>
        /// <param name="currWindow"></param>
        /// 
        /// Title<LoginChk —> { Intro / Login / Main } 
        /// Title<LoginChk -> LoginWindow ->(only first time play, or){ FindGame / CreateGame / ChangeCharacter }
        /// Title<LoginChk —> MainWindow - > { FindRoom -> EnterRoom }/{ CreateRoom } / { ChangeCharacter }
        /// Title<LoginChk —> MainWindow - > { Shop - > NetworkManagerCustom.AttemtToConnectchk }
        /// * 상점 메소드는 2가지 흐름이다. 게임 종료 결제 시도시 connectCHK (좀더 살펴봐야함.)
        /// Title<LoginChk —> MainWindow - > { QuickPlay - > WaitConnect./ AttemtToConnect }->connectedON::
        ///         MainWindow -> 
        ///                 {FindRoom -> EnterRoom}|
        ///                 {CreateRoom}|
        ///                 {ChangeCharacter}|
        ///                 {Shop - > CloseConnect}
        public void ChangeWindow(Windows targetWindow)
        {
            // Each case sets currWindow and turns its own panel on and the others off. Main,
            // FindRoom, CreateRoom, Shop and Setting also load that screen's data.
            switch (targetWindow)
            {
                case Windows.Intro:
                    currWindow = Windows.Intro;

                    titleText.gameObject.SetActive(true);
                    IntroPanel.SetActive(true);
                    createRoomPanel.SetActive(false);
                    findRoomPanel.SetActive(false);
                    shopPanel.SetActive(false);
                    settingPanel.SetActive(false);
                    login_panel.SetActive(false);
                    mainPanel.SetActive(false);   
                    break;

                case Windows.Login:
                    

                    Debug.Log("hasversion? = " + hasVersionChecked);


                    // Until the version check is done, the request is sent on to Intro, so
                    // currWindow ends up as Intro.
                    if (!hasVersionChecked)
                    {
                        Debug.Log("버전체크 안됨");
                        ChangeWindow(Windows.Intro);
                    }
                    else
                    {
                        currWindow = Windows.Login;
                        titleText.gameObject.SetActive(true);
                        IntroPanel.SetActive(false);
                        createRoomPanel.SetActive(false);
                        findRoomPanel.SetActive(false);
                        shopPanel.SetActive(false);
                        settingPanel.SetActive(false);
                        mainPanel.SetActive(false);

                        // 이전에 사용하던 로그인 방식의 기록이 있다면
                        if (PlayerPrefs.HasKey("LastLoginMethod"))
                        {
                            Debug.Log("로그인 기록 있다.");
                            // "Google" and "Facebook" start auto-login and "Logout" shows the
                            // login panel. Any other stored value changes no panel, so login_panel
                            // keeps its earlier state.
                            string lastLoginMethod = PlayerPrefs.GetString("LastLoginMethod");
                            // 자동 로그인 시도

                            if (lastLoginMethod == "Google")
                            {
                                dmGoogle.ConnectButtonPressed();
                            }
                            else if (lastLoginMethod == "Facebook")
                            {
                                dmFacebook.ConnectToFacebook();
                            }
                            else if (lastLoginMethod == "Logout")
                            {
                                login_panel.SetActive(true);
                            }
                        }
                        // 기록이 없다.
                        else
                        {
                            // With no stored method, as on a first run, the login panel is shown.
                            if (!login_panel.activeInHierarchy)
                            {
                                login_panel.SetActive(true);
                            }
                            Debug.Log("[DM] 최종 로그인 방법이 없다. 최초 사용자 인듯, 또는 기기변경");
                        }
                    }
                    break;
                // 씬에서 로비로 돌아왔을 때 진입, MainPanel들은 대부분 꺼짐
                //대기실
                case Windows.Main:
                    currWindow = Windows.Main;
                    titleText.gameObject.SetActive(true);
                    IntroPanel.SetActive(false);
                    createRoomPanel.SetActive(false);
                    findRoomPanel.SetActive(false);
                    shopPanel.SetActive(false);
                    settingPanel.SetActive(false);
                    login_panel.SetActive(false);
                    mainPanel.SetActive(true);

                    // Turns the showcased character to a 180-degree yaw before it is redrawn and
                    // the level label is set from account experience.
                    characterObject.rotation = Quaternion.Euler(0, 180, 0);
                    characterManager.UpdateCharacter(-1, -1, false);
                    LevelText.text = "Lv. " + dmAccountDataManager.instance.GetOnlyLevelWithExp().ToString();
                    break;
                //방찾기/입장
                case Windows.FindRoom:
                    currWindow = Windows.FindRoom;
                    titleText.gameObject.SetActive(false);
                    IntroPanel.SetActive(false);
                    createRoomPanel.SetActive(false);
                    findRoomPanel.SetActive(true);
                    shopPanel.SetActive(false);
                    settingPanel.SetActive(false);
                    login_panel.SetActive(false);
                    mainPanel.SetActive(false);


                    // The room list is rebuilt and the player count refreshed each time this
                    // screen opens.
                    RefreshRoom();
                    playerCountText.text = "플레이어 수: " + PhotonNetwork.countOfPlayers.ToString();
                    break;
                //방생성
                case Windows.CreateRoom:
                    // Each visit makes a new room name. Random.Range with ints excludes the upper
                    // bound, so the template index is 0 to 7 and the number is 0 to 9998, giving a
                    // template, " - " and a number such as 42.
                    currWindow = Windows.CreateRoom;
                    titleText.gameObject.SetActive(false);
                    IntroPanel.SetActive(false);

                    // 그냥 방나갈 때마다 방이름을 매번 생성해주자.
                    InputField_roomName.text = roomNameTemplete[UnityEngine.Random.Range(0, roomNameTemplete.Length)] + " - " + UnityEngine.Random.Range(0, 9999);

                    createRoomPanel.SetActive(true);
                    findRoomPanel.SetActive(false);
                    shopPanel.SetActive(false);
                    settingPanel.SetActive(false);
                    login_panel.SetActive(false);
                    mainPanel.SetActive(false);
                    break;
                //상점
                case Windows.Shop:
                    // Chat is hidden while the shop is open; ExitShopButtonPressed shows it again.
                    dmPhotonChat.instance.SetVisibleMode(false);

                    currWindow = Windows.Shop;
                    titleText.gameObject.SetActive(false);
                    IntroPanel.SetActive(false);
                    createRoomPanel.SetActive(false);
                    findRoomPanel.SetActive(false);
                    shopPanel.SetActive(true);
                    settingPanel.SetActive(false);
                    login_panel.SetActive(false);
                    mainPanel.SetActive(false);


                    // The shop is redrawn from the current account data on every visit.
                    dmShopScript.instance.RedrawShopWithAccountData();
                    break;
                case Windows.Setting:
                    // 프리팹스에 저장된 값을 가져와서 설정창에 출력해준다.
                    float v = PlayerPrefs.GetFloat("MusicVolume", volumeSlider.value);
                    volumeSlider.value = v;
                    // A missing IsDynamicJoystick key reads as 0, so the toggle defaults to off.
                    bool isDynamic = PlayerPrefs.GetInt("IsDynamicJoystick") == 1;
                    isDynamicJoystickToggle.isOn = isDynamic;

                    // Default는 opt on
                    bool isHaptic;
                    // IsHaptic is checked for existence so a missing key means on, unlike the
                    // joystick setting.
                    if (!PlayerPrefs.HasKey("IsHaptic")) isHaptic = true;
                    else
                        isHaptic = PlayerPrefs.GetInt("IsHaptic") == 1;
                    isHapticToggle.isOn = isHaptic;

                    currWindow = Windows.Setting;
                    titleText.gameObject.SetActive(false);
                    IntroPanel.SetActive(false);
                    createRoomPanel.SetActive(false);
                    findRoomPanel.SetActive(false);
                    shopPanel.SetActive(false);
                    settingPanel.SetActive(true);
                    login_panel.SetActive(false);
                    mainPanel.SetActive(false);
                    break;


            }
        }

        /// <summary>
        /// UI 에서 닉네임 설정 창 보여주게 함.
        /// </summary>
        public void ShowNicknameSetting() { nickNamePanel.SetActive(true); }

        /// <summary>
        /// 등록된 닉네임인지 체크, HttpMgr 한테 부탁.
        /// </summary>
        public void CheckNicknameDuplicate()
        {
            // Checks run in order: empty, fewer than 3 characters (string Length counts UTF-16
            // units, so each Hangul syllable counts as one), then profanity in every BWF category.
            // The first failure shows a message and stops.
            if (string.IsNullOrEmpty(nickNameInputField.text))
            {
                dmMessageBoxManager.instance.AddMessage("닉네임을 입력하세요.");
                return;
            }
            // 3글자 미만인 닉네임은 되돌려보냄
            if (nickNameInputField.text.Length < 3)
            {
                dmMessageBoxManager.instance.AddMessage("3글자 이상 입력하세요.");
                return;
            }
            // 비속어가 있는지 체크
            if (BWFManager.Contains(nickNameInputField.text, Crosstales.BWF.Model.ManagerMask.All))
            {
                dmMessageBoxManager.instance.AddMessage("닉네임이 비속어를 포함합니다.");
                return;
            }
            // The candidate nickname goes into account data before the check request is sent.
            dmAccountDataManager.instance.nickname = nickNameInputField.text;
            HttpMgr.instance.nicknameCheck.Perform();
        }

        /// <summary>
        /// 일단 최초 가입할때만 존재. 이름을 이미 가지고 있는 사람들은 시작과 함께 ChangeWindow로 넘어감.
        /// </summary>
        public void SetNickName(string _nickname)
        {
            // Stores the nickname and sends the sign-up request, then clears and hides the
            // nickname panel and goes to Main.
            dmAccountDataManager.instance.nickname = _nickname;
            HttpMgr.instance.signUp.Perform();

            nickNameInputField.text = string.Empty;
            nickNamePanel.SetActive(false);

            ChangeWindow(Windows.Main);
            UIMain.GetInstance().LevelText.text = "Lv. " + dmAccountDataManager.instance.GetOnlyLevelWithExp().ToString();
        }

        /// <summary>
        /// 처음 가입시와 ExitShop시 아이템 선택창 나올 때 호출. DB에서 가져온 값으로 대체
        /// </summary>
        public void SetTitleNickName()
        {
            // Shows the nickname held in account data.
            nickNameText.text = dmAccountDataManager.instance.nickname;
        }

        /// <summary>
        /// 생성화면에서 게임모드가 좀비 서바이벌로 바뀔 경우 Playtime 선택을 막음.
        /// </summary>
        public void ModeDropdownChanged()
        {
            // Compares the dropdown index with the GameMode enum value, so the dropdown options
            // must be in the same order as the enum.
            if(Dropdown_GameMode.value == (int)GameMode.ZombieSurvival)
            {
                // 인터렉션 막음
                Dropdown_PlayTime.interactable = false;
            }
            else
            {
                Dropdown_PlayTime.interactable = true;
            }
        }

        void Start()
		{
			// Set here and not in Awake, so GetInstance is null during other objects' Awake.
			instance = this;

            // Subscribes to the static connection-failure event. OnDestroy removes the handler so
            // the static event no longer points at this destroyed object.
            NetworkManagerCustom.connectionFailedEvent += OnConnectionError;

            // 메뉴 화면에서 플레이어 수는 2초에 한번 보내준다.
            Timing.RunCoroutine(LoopControl().CancelWith(gameObject));
		}
        void OnDestroy()
        {
            NetworkManagerCustom.connectionFailedEvent -= OnConnectionError;
        }
        /// <summary>
        /// Updates the player count every 2 seconds. The loop is tied to this gameObject through
        /// CancelWith in Start.
        /// </summary>
        IEnumerator<float> LoopControl()
        {
            while (true)
            {
                yield return Timing.WaitForSeconds(2.0f);
                playerCountText.text = "플레이어 수: " + PhotonNetwork.countOfPlayers.ToString();
            }
        }

        /// <summary>
        /// Opens a fixed external page in the system browser.
        /// </summary>
        public void FacebookHomeButtonPressed()
        {
            Application.OpenURL("http://www.facebook.com/examplegame/?ref=bookmarks");
        }

        /// <summary>
        /// CreateRoom버튼을 누를때마다 풀방체크..
        /// </summary>
        public void CreateRoomButtonPressed()
        {
            // 소켓연결은 하지 않고 있는 상태에서 연결확인만 하고 중간에 끊는다
            if (NetworkManagerCustom.GetInstance().CheckBeforeCreateRoom())
            {
                // CreateRoom is passed as the callback of the connection-check routine, and the
                // routine starts only when CheckBeforeCreateRoom returns true.
                Timing.RunCoroutine(HttpMgr.instance.conCheck._ConnectionCheckRoutine(NetworkManagerCustom.GetInstance().CreateRoom));
            }
        }

        /// <summary>
        /// 그냥 시작하면 HTTP 서버 Health 체크하고, 픽시드카운터는 방문횟수 체크.
        /// </summary>
        public void QuickPlaysButtonPressed()
        {
            // 여기에서 시작
            Timing.RunCoroutine(HttpMgr.instance.conCheck._ConnectionCheckRoutine(QuickPlayAfterConCheck));
        }
        /// <summary>
        /// Callback of the quick-play connection check. It shows the loading window and starts the
        /// 10-second timeout before asking NetworkManagerCustom to join.
        /// </summary>
        public void QuickPlayAfterConCheck()
        {
            dmMessageBoxManager.instance.LoadingWindowEnabled(true);
            timeoutCoroutine = StartCoroutine(HandleTimeout());
            NetworkManagerCustom.GetInstance().QuickPlay();
        }


        /// <summary>
        /// A Unity coroutine, unlike the Timing-driven LoopControl, so StopCoroutine in
        /// StopCountTimeout and OnConnectionError can cancel it.
        /// </summary>
        IEnumerator HandleTimeout()
        {
            yield return new WaitForSeconds(10f);
            PhotonNetwork.Disconnect();
            OnConnectionError();
        }

        /// <summary>
        /// Shared by the connection-failure event and the timeout. It stops the timeout, hides
        /// loading and shows an error message with _ExitGame passed as its callback.
        /// </summary>
        void OnConnectionError()
        {
            if (timeoutCoroutine != null) StopCoroutine(timeoutCoroutine);
            dmMessageBoxManager.instance.LoadingWindowEnabled(false);
            dmMessageBoxManager.instance.AddMessage("연결 오류.", NetworkManagerCustom.GetInstance()._ExitGame);
        }

        /// <summary>
        /// cash 유닛에 들어간 값을 보여줌.
        /// </summary>
        public void AssignCashUnitsAndAdjustTextValues()
        {
            // Fills each price button in child order. Child 1 holds the amount text and child 0's
            // first child holds the price text.
            for (int i = 0; i < cashUnitsContainer.transform.childCount; i++)
            {
                // "{0:n0}" groups digits with the current culture's separator, so an amount of
                // 1200 shows as 1,200.
                cashUnitsContainer.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = string.Format("{0:n0}", cashUnits[i].amount);
                if (cashUnits[i].discount > 0)
                {
                    Text originTxt = cashUnitsContainer.transform.GetChild(i).GetChild(1).GetComponent<Text>();
                    // With discount 10 the amount label becomes "1,200(10%)"; a discount of zero
                    // or less adds nothing.
                    originTxt.text += "(" + cashUnits[i].discount + "%)";
                }
                // Price 3300 shows as "3,300 원".
                cashUnitsContainer.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = string.Format("{0:n0}", cashUnits[i].price) + " 원";
            }
        }

        /// <summary>
        /// Applies the slider value live. It is saved to PlayerPrefs only in
        /// ExitSettingButtonPressed.
        /// </summary>
        public void OnMusicVolumeChanged()
        {
            AudioSource audioSource = Camera.main.GetComponent<AudioSource>();

            audioSource.volume = volumeSlider.value;

        }

        // 설정 창에서 나가기를 누를 때 값들을 저장하고 나간다.
        public void ExitSettingButtonPressed()
        {
            
            // Toggles are stored as 1 or 0 and read back in the Setting case of ChangeWindow. Save
            // writes them to disk before returning to Main.
            PlayerPrefs.SetInt("IsDynamicJoystick", isDynamicJoystickToggle.isOn ? 1 : 0);
            PlayerPrefs.SetInt("IsHaptic", isHapticToggle.isOn ? 1 : 0);
            PlayerPrefs.SetFloat("MusicVolume", volumeSlider.value);
            PlayerPrefs.Save();

            ChangeWindow(Windows.Main);
        }

        /// <summary>
        /// Returns to Main and then makes chat visible again after the Shop case hid it.
        /// </summary>
        public void ExitShopButtonPressed() {
            ChangeWindow(Windows.Main);
            dmPhotonChat.instance.SetVisibleMode(true);
        }

        public void RateApp ()
        {
            // The store page link is built from the app's bundle identifier.
            string url = "http://play.google.com/store/apps/details?id=" + Application.identifier;       

            if(string.IsNullOrEmpty(url) || url.EndsWith("XXXXXX"))
            {
                Debug.LogWarning("UIMain: You didn't replace your app links!");
                return;
            }

            Application.OpenURL(url);
        }
    }
}

/// <summary>
/// One selectable map: the name and sprite shown by ChangeMapButtonPressed. It is serializable so
/// mapDatas can be edited in the inspector.
/// </summary>
[Serializable]
public class MapData
{
    public string mapName;
    public Sprite mapSprite;
}

/// <summary>
/// One currency pack shown by AssignCashUnitsAndAdjustTextValues, which displays amount and price
/// with digit grouping.
/// </summary>
[Serializable]
public class CashUnit
{
    public int amount;
    public int price;
    /// <summary>
    /// Percentage added after the amount label only when above zero.
    /// </summary>
    public int discount;
}
