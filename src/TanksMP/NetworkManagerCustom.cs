/*
 * Drives the game's Photon networking as one persistent instance: while a logged-in user is in the
 * Intro scene it connects, and it disconnects again once the login state drops. It creates or
 * joins rooms from the menu fields or through quick play. Shared match state lives in Photon
 * custom room properties (time, wave, zsState, GameState, team sizes and scores); the master
 * client advances these and every client reads them. After joining, the master waits for the map
 * scene, then sends RPC_StartFunc to itself and to each newly connected player, which starts that
 * client's game loop, team choice and, in ZombieSurvival, the wave loop. Cross-client steps travel
 * as RPCs on this object's PhotonView and as raised events that OnPhotonRaiseEvent turns into
 * coroutines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AdvancedFPSCounter;
using PigeonCoopToolkit.AllTheTags;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TanksMP;
using MovementEffects;
using System.Collections.ObjectModel;
using Crosstales.BWF;


namespace TanksMP
{
	public class NetworkManagerCustom : Photon.PunBehaviour
	{

		/// <summary>
		/// Set by the first Awake and returned by GetInstance; any later copy destroys its own
		/// GameObject before subscribing to events.
		/// </summary>
		private static NetworkManagerCustom instance;

		/// <summary>
		/// Raised when the connect or disconnect coroutine times out, and from
		/// OnFailedToConnectToPhoton and OnConnectionFail; every raise is null-checked, so having
		/// no subscribers is fine.
		/// </summary>
		public static event Action connectionFailedEvent;  //통해서 연결 상태를 감지하라.

		/// <summary>
		/// When true, OnJoinedLobby starts QuickPlay on every lobby join.
		/// </summary>
		public bool startInstantly = false;

		/// <summary>
		/// OnDisconnectedFromPhoton leaves the room in any scene whose build index differs from
		/// this one.
		/// </summary>
		public int offlineSceneIndex = 0;
		public int onlineSceneIndex = 1;

		public GameObject[] playerPrefabs;

		/// <summary>
		/// Set by TeamButtonPusshed and polled by _TeamChoose to end its loop; cleared by
		/// resetEventValues and OnJoinedLobby.
		/// </summary>
		private bool isTeamChoosed = false;
		private bool isMasterStartToWait = false;

		public AFPSCounter fpsCounter;

		/// <summary>
		/// Last ZombieSurvival wave; clearing it stores maxWave + 1 (11) as the wave, which
		/// RpcGameOver_NMC reads as a clear.
		/// </summary>
		private int maxWave = 10;

		/// <summary>
		/// True from the moment a room is requested until resetEventValues runs; while true,
		/// _QuickPlayProgress refuses to start.
		/// </summary>
		private bool Joining = false;
		/// <summary>
		/// Set by OnPhotonRandomJoinFailed and by OnJoinedRoom, polled every 0.1 s by
		/// _QuickPlayProgress, which clears each one it consumes.
		/// </summary>
		private bool isRandomRoomfailed = false;
		private bool isRandomRoomSuccessed = false;

		/// <summary>
		/// Saved in OnJoinedRoom and handed back to the chat in leaveRoom when it switches to menu
		/// mode.
		/// </summary>
		public string lastGameRoomName = string.Empty;
		/// <summary>
		/// Set by leaveRoom; if this object is destroyed while the flag is set, OnDestroy drops the
		/// Photon connection.
		/// </summary>
		private bool isDueToLeftRoom = false;


        //시간 감소시작하는 코루틴은 1번만 실행하기위해 bool조작
		private bool activated_DoTimeCounter = false;
        //팀아직안정한사람들 대기시키는 코루틴은 1번만 실행하기위해 bool조작
		private bool activated_DoWaitUntilTeamReady = false;

		/// <summary>
		/// Set once by turnOff; it blocks a second exit and stops FixedUpdate from reconnecting
		/// while the app shuts down.
		/// </summary>
		private bool exitInProgress = false;
		/// <summary>
		/// Seconds of the rest countdown between ZombieSurvival waves; it is written into the
		/// room's start time.
		/// </summary>
		private int restTime = 15;

		/// <summary>
		/// spawnZombieGroup uses indexes 0 to 3, so at least four names are needed; each is loaded
		/// as "Prefabs/" plus the name.
		/// </summary>
		public string[] aiZombieNames;
		/// <summary>
		/// Set by _Connect and cleared in OnJoinedLobby; while it is set, FixedUpdate does not
		/// start another connect coroutine.
		/// </summary>
		private bool tryToConnectPhoton = false;
		/// <summary>
		/// Lets RpcGameOver_NMC act only once per room, even if the game-over RPC arrives more than
		/// once.
		/// </summary>
		private bool isAlreadyGameover = false;
		private float loadingTime = 0;


		private void Awake()
		{
			//로비에서 이중 instance를 만들지 않게함 - 어차피 instance는 여러방에서 따로 게임을하는데 off하지않고 유지하기때문
			if (instance == null)
			{
				instance = this;
			}

			else if (instance != this)
			{
				Destroy(this.gameObject);
				return;
			}

			// Only the surviving instance reaches this, so each raised event is handled once.
			PhotonNetwork.OnEventCall += this.OnPhotonRaiseEvent;
			PhotonNetwork.autoJoinLobby = true;

			//포톤이 어떠한 이유로 작동하지않을때 UI관련하여 처리하기 위함
			PhotonView pv = this.gameObject.AddComponent<PhotonView>();
			// PUN routes RPCs by view ID, and every client's Awake assigns this same ID, so the
			// RPCs in this class reach the matching object on each client.
			pv.viewID = 999;

			// Only the NotReachable case is handled here; the message it shows quits through
			// _ExitGameInstantly.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Invoke("turnOffDueToConnectionFailed", 0.1f); //블루투스같으거나 USB 테더릭스의경우 0이 읽히니 유의하자
			}
		}
		/// <summary>
		/// Runs the matchmaking steps as an MEC coroutine so they can poll across frames.
		/// </summary>
		public void QuickPlay()
		{
			Timing.RunCoroutine(_QuickPlayProgress());
		}
		/// <summary>
		/// Pushes the nickname and loadout into the local player's properties as soon as the master
		/// server is reached.
		/// </summary>
		public override void OnConnectedToMaster()
		{
			SetPlayerPropsFromAccountData();
		}
		/// <summary>
		/// Returns false and shows a message when the room name is empty or when BWFManager flags
		/// it; CreateRoom does not run this check itself.
		/// </summary>
		public bool CheckBeforeCreateRoom()
		{
			if (string.IsNullOrEmpty(UIMain.GetInstance().InputField_roomName.text))
			{
				dmMessageBoxManager.instance.AddMessage("방 이름이 없습니다.");
				return false;
			}

			if (Crosstales.BWF.BWFManager.Contains(UIMain.GetInstance().InputField_roomName.text))
			{
				dmMessageBoxManager.instance.AddMessage("방 이름에 비속어가 들어있습니다.");
				return false;
			}

			return true;
		}
		public void CreateRoom()
		{

			dmMessageBoxManager.instance.LoadingWindowEnabled(true);

			string roomName = UIMain.GetInstance().InputField_roomName.text;
			string pw = UIMain.GetInstance().InputField_password.text;
			int playtime = UIMain.GetInstance().Dropdown_PlayTime.value;
			int gametype = UIMain.GetInstance().Dropdown_GameMode.value;
			// The UI index is zero-based and is stored shifted up by one; for example, the first
			// map (0) is stored as MapNumber 1.
			int selectedMapNumber = UIMain.GetInstance().selectedMapNumber + 1;
			bool autoTeam = UIMain.GetInstance().Toggle_AutoTeam.isOn;

			// Dropdown values 0 to 4 map to 300, 420, 600, 900 and 1200 seconds; any other value
			// keeps the 300-second default.
			int time = 300;

			//0: 5분
			//1: 7분
			//2: 10분
			//3: 15분
			//4: 20분
			if (playtime == 0)
			{
				time = 300;
			}
			if (playtime == 1)
			{
				time = 420;
			}
			if (playtime == 2)
			{
				time = 600;
			}
			if (playtime == 3)
			{
				time = 900;
			}
			if (playtime == 4)
			{
				time = 1200;
			}

			// With scene sync on, the master's LoadLevel in OnCreatedRoom also moves clients that
			// join later into the map scene.
			PhotonNetwork.automaticallySyncScene = true;

			//PhotonNetwork 그전에 플레이어 속성 설정
			SetPlayerPropsFromAccountData();



			// Round and start timers begin at the hideAndStopTime value, which the timer code
			// treats as stopped; the wave starts at 1 and zsState at 0, the first state of the
			// wave cycle.
			ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
			roomProp["time"] = time;
			roomProp["roundtime"] = dmTimeCode.hideAndStopTime;
			roomProp["starttime"] = dmTimeCode.hideAndStopTime;
			roomProp["wave"] = 1;
			roomProp["zsState"] = 0;

			roomProp["isAutoTeam"] = autoTeam;
			roomProp["masterName"] = PhotonNetwork.playerName;
			roomProp["MapNumber"] = selectedMapNumber;
			roomProp["GameMode"] = (GameMode)gametype;
			roomProp["GamePerRounds"] = 1;

			roomProp["LevelName"] = "Intro";
			roomProp["RoomState"] = "False";

			//GameBase추가분
			roomProp["isStartConditionReady"] = false;
			roomProp["HasStarted"] = false;
			roomProp["GameState"] = GameStateForMaster.WaitForGameStartCondition;


			// An empty password is stored as "@None"; quick play only matches rooms with that
			// value, so password rooms never appear in quick play.
			if (!string.IsNullOrEmpty(pw))
			{
				roomProp["PassWord"] = pw;
			}
			else
			{
				roomProp["PassWord"] = "@None";
			}

			// Only these keys reach lobby room lists, where room browsers can read them; time,
			// wave, zsState and GameState stay inside the room.
			string[] roomPropInLobby = { "GamePerRounds", "TimeRoom", "LevelName", "RoomState", "PassWord", "isStartConditionReady", "HasStarted", "GameMode", "MapNumber", "masterName", "isAutoTeam" };




			// Ten players fits two teams of five, the per-team cap that TeamButtonPusshed and
			// _TeamChoose enforce.
			PhotonNetwork.CreateRoom(roomName, new RoomOptions() { MaxPlayers = 10, CleanupCacheOnLeave = true, CustomRoomProperties = roomProp, CustomRoomPropertiesForLobby = roomPropInLobby }, null);

			Joining = true;
		}

		/// <summary>
		/// Polls every 0.1 s for up to 10 s; it stops early once disconnected, and on timeout it
		/// raises connectionFailedEvent instead.
		/// </summary>
		IEnumerator<float> _DisconnectFromPhoton()
		{
			float _waitTime = Time.time + 10f;
			_Disconnect();

			while (true)
			{
				yield return Timing.WaitForSeconds(0.1f);
				Debug.Log("포톤 연결 해제중_loop");
				if (Time.time > _waitTime)
				{
					Debug.Log("대기 시간 만료");
					if (connectionFailedEvent != null)
					{
						connectionFailedEvent();
					}
					break;
				}
				if (!PhotonNetwork.connected)
				{
					Debug.Log("포톤 해제 완료");
					break;
				}
			}
		}
		IEnumerator<float> _QuickPlayProgress()
		{
			// Ends the coroutine when there is no connection or when a room request is already
			// pending.
			if (PhotonNetwork.connected == false || Joining == true)
			{
				Debug.Log("포톤 접속이 안되어있거나 이미 참가중이다.");
				Debug.Log("연결 : " + PhotonNetwork.connected + "참가중 : " + Joining);
				yield break;
			}

			SetPlayerPropsFromAccountData();

			// Matches only rooms without a password, with at most 10 players.
			ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "PassWord", "@None" } };

			PhotonNetwork.automaticallySyncScene = true;
			PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, 10);

			// Waits up to 100 polls of 0.1 s (about 10 s). Success or timeout ends the coroutine;
			// only a random-join failure falls through to creating a room.
			for (int i = 0; i < 100; i++)
			{
				yield return Timing.WaitForSeconds(0.1f);
				if (isRandomRoomSuccessed == true)
				{//매치메이킹이 완료된것임.
					Debug.Log("랜덤방 들어가기 성공");
					// The flag is cleared so the next quick play starts from a clean state.
					isRandomRoomSuccessed = false;
					yield break;
				}
				if (isRandomRoomfailed == true)
				{
					Debug.Log("랜덤방 들어가기 실패. 방생성 시도");
					isRandomRoomfailed = false;
					break;
				}
				if (i == 99)
				{
					Debug.Log("isRandomRoomfailed 값을 받을 수 없다.");
					yield break;
				}
			}



			Debug.Log("랜덤 방 생성");


			PhotonNetwork.automaticallySyncScene = true;

			// A random template plus a number from 0 to 9998, because the upper bound of
			// Random.Range(int, int) is exclusive; for example "<template> - 4821".
			string roomName = UIMain.roomNameTemplete[UnityEngine.Random.Range(0, UIMain.roomNameTemplete.Length)] + " - " + UnityEngine.Random.Range(0, 9999);
			ExitGames.Client.Photon.Hashtable roomOption = new ExitGames.Client.Photon.Hashtable();

			// Quick-play rooms are always ZombieSurvival, 600 s, auto team, map 1.
			roomOption["GameMode"] = GameMode.ZombieSurvival;
			roomOption["time"] = 600;
			roomOption["roundtime"] = dmTimeCode.hideAndStopTime;
            roomOption["starttime"] = dmTimeCode.hideAndStopTime;
            roomOption["wave"] = 1;
            roomOption["zsState"] = 0;

            roomOption["isAutoTeam"] = true;
			roomOption["masterName"] = PhotonNetwork.playerName;
			roomOption["MapNumber"] = 1;
			roomOption["GamePerRounds"] = "0";

			roomOption["LevelName"] = "intro";
			roomOption["RoomState"] = "False";
			roomOption["PassWord"] = "@None";

			//GameBase추가분
			roomOption["isStartConditionReady"] = false;
			roomOption["HasStarted"] = false;
			roomOption["GameState"] = GameStateForMaster.WaitForGameStartCondition;

			string[] roomPropInLobby = { "GamePerRounds", "TimeRoom", "LevelName", "RoomState", "PassWord", "isStartConditionReady", "HasStarted", "GameMode", "MapNumber", "masterName", "isAutoTeam" };

			// If a room with this random name already exists, it is joined; otherwise it is
			// created with these options.
			PhotonNetwork.JoinOrCreateRoom(roomName, new RoomOptions() { MaxPlayers = 10, CleanupCacheOnLeave = true, CustomRoomProperties = roomOption, CustomRoomPropertiesForLobby = roomPropInLobby }, null);
			// Set right after the request, so a second QuickPlay is rejected until a callback runs
			// resetEventValues.
			Joining = true;
		}
		/// <summary>
		/// Called by name through Invoke from Awake; confirming the message quits at once, without
		/// the graceful turnOff.
		/// </summary>
		public void turnOffDueToConnectionFailed()
		{
			dmMessageBoxManager.instance.AddMessage("인터넷 연결이 되지 않습니다.", _ExitGameInstantly);
		}
		public static NetworkManagerCustom GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Shows the message and then exits through the graceful path: chat and Photon disconnect,
		/// a log mail, then quit.
		/// </summary>
		public void ExitGameByDoubleLogin()
		{
			dmMessageBoxManager.instance.AddMessage("중복 로그인되어 종료합니다.", _ExitGame);
		}
		/// <summary>
		/// Does nothing when there is no connection, so it is fine to call it repeatedly.
		/// </summary>
		public static void _Disconnect()
		{
			if (PhotonNetwork.connected == true)
			{
				PhotonNetwork.Disconnect();
			}
		}

		/// <summary>
		/// Same polling pattern as the disconnect coroutine, but with a 20 s limit; a success is
		/// only logged, and the loading window closes in OnJoinedLobby.
		/// </summary>
		public IEnumerator<float> _ConnectToPhoton()
		{
			float _waitTime = Time.time + 20f;
			_Connect();
			while (true)
			{
				yield return Timing.WaitForSeconds(0.1f);
				Debug.Log("포톤 연결 시도중_loop");
				if (Time.time > _waitTime)
				{
					Debug.Log("대기 시간 만료");
					if (connectionFailedEvent != null)
					{
						connectionFailedEvent();
					}
					break;
				}
				if (PhotonNetwork.connected)
				{
					Debug.Log("포톤 연결 성공");
					break;
				}
			}
		}

		public void _Connect()
		{
			// The loading window opens first and closes right away if a connection already exists;
			// otherwise it stays open until OnJoinedLobby, because autoJoinLobby is on.
			dmMessageBoxManager.instance.LoadingWindowEnabled(true);
			if (PhotonNetwork.connected == true)
			{
                dmMessageBoxManager.instance.LoadingWindowEnabled(false);
                return;
			}
            tryToConnectPhoton = true;
            // Uses the Korean region, with Application.version as the game version, so only builds
            // with the same version share rooms.
            PhotonNetwork.ConnectToRegion(CloudRegionCode.kr, Application.version);
		}

        /// <summary>
        /// Clears room-scoped flags. It runs when a room is left, when a join or create fails, when
        /// the connection drops, and at the start of OnJoinedRoom.
        /// </summary>
        public void resetEventValues()
		{
			isAlreadyGameover = false;
			Joining = false;
			isRandomRoomSuccessed = false;
			isTeamChoosed = false;
			isMasterStartToWait = false;

			activated_DoTimeCounter = false;
			activated_DoWaitUntilTeamReady = false;
			PlayerExtensions.SetWaitTimeForBackgroundPlayer(PhotonNetwork.player, 0);
		}
		/// <summary>
		/// PhotonPlayer 초기화할때 예시
		/// playerName
		/// </summary>
		public void SetPlayerPropsFromAccountData()
		{
			// An empty nickname becomes "[None]", so the player always has a display name.
			if (string.IsNullOrEmpty((string)(dmAccountDataManager.instance.nickname)))
			{
				PhotonNetwork.playerName = "[None]";
			}
			else
			{
				PhotonNetwork.playerName = (string)(dmAccountDataManager.instance.nickname);
			}
			// currentSelected slots 0 to 5 are, in order, character, rifle, pistol, sniper, SM and
			// machine gun; each is cast to int.
			PlayerExtensions.SetCurrentCharacter(PhotonNetwork.player, (int)dmAccountDataManager.instance.currentSelected[0]);
			PlayerExtensions.SetCurrentRifle(PhotonNetwork.player, (int)dmAccountDataManager.instance.currentSelected[1]);
			PlayerExtensions.SetCurrentPistol(PhotonNetwork.player, (int)dmAccountDataManager.instance.currentSelected[2]);
			PlayerExtensions.SetCurrentSniper(PhotonNetwork.player, (int)dmAccountDataManager.instance.currentSelected[3]);
			PlayerExtensions.SetCurrentSM(PhotonNetwork.player, (int)dmAccountDataManager.instance.currentSelected[4]);
			PlayerExtensions.SetCurrentMachineGun(PhotonNetwork.player, (int)dmAccountDataManager.instance.currentSelected[5]);
			PlayerExtensions.SetPerformanceScore(PhotonNetwork.player, (int)dmAccountDataManager.instance.performanceScore);
		}
		/// <summary>
		/// The master runs this after joining. Once per frame it checks whether the active scene's
		/// build index equals the room's map number, then calls OnPhotonPlayerConnected for itself
		/// so it also receives RPC_StartFunc.
		/// </summary>
		private IEnumerator<float> _WaitForSceneChange()
		{
			while (SceneManager.GetActiveScene().buildIndex != PhotonNetwork.room.GetMapNum())
			{
				yield return 0f;

			}
			OnPhotonPlayerConnected(PhotonNetwork.player);
		}
		public void leaveRoom()
		{
			UnityEngine.Debug.Log("[DM] leaveRoom");
			if (dmPhotonChat.instance != null)
			{
				dmPhotonChat.instance.ChangeChatModeToMenu(lastGameRoomName);
			}
			// Set before leaving, so that if this object is destroyed, OnDestroy also drops the
			// connection.
			isDueToLeftRoom = true;
			// Stops every MEC coroutine, including the game and wave loops, so none of them
			// touches the room while it is being left.
			Timing.KillCoroutines();
			PhotonNetwork.LeaveRoom();
		}
		private void FixedUpdate()
		{
			// Auto-connects only for a logged-in user with a nickname in Intro, when no connect is
			// pending and no exit is under way.
			if((dmAccountDataManager.instance.loginState) != LoginState.NotLoggedIn && !string.IsNullOrEmpty(dmAccountDataManager.instance.nickname))
			{
				Scene currScene = SceneManager.GetActiveScene();

				if (currScene.name == "Intro")
				{
					if (tryToConnectPhoton == false)
					{
						if(exitInProgress == false)
						{
							if (PhotonNetwork.connected == false)
							{
								Timing.RunCoroutine(_ConnectToPhoton());
							}
						}
					}
				}
			}
			// Logging out while still connected in Intro starts a disconnect coroutine; this check
			// repeats every physics step until the connection is gone.
			if (SceneManager.GetActiveScene().name == "Intro")
			{
				if (PhotonNetwork.connected == true)
				{
					if(dmAccountDataManager.instance.loginState == LoginState.NotLoggedIn)
					{
						Timing.RunCoroutine(_DisconnectFromPhoton());
					}
					
				}


			}
		}
		/// <summary>
		/// Looks up the view by ID and destroys it over the network; a missing view is only logged.
		/// </summary>
		public static void pDestroy(int viewId)
		{
			PhotonView photonView = PhotonView.Find(viewId);
			if (photonView != null)
			{
				PhotonNetwork.Destroy(photonView);
			}
			else
			{
				Debug.Log("[DM] 포톤뷰가 널이라 제거 취소, DestroyWithViewID");
			}
		}

		/// <summary>
		/// Same as the ID overload, for callers that already hold the view.
		/// </summary>
		public static void pDestroy(PhotonView pv)
		{
			if (pv != null)
			{
				PhotonNetwork.Destroy(pv);
			}
			else
			{
				Debug.Log("[DM] 포톤뷰가 널이라 제거 취소, DestroyWithViewID");
			}
		}

		/// <summary>
		/// Sets the name early; OnConnectedToMaster later rewrites it through
		/// SetPlayerPropsFromAccountData, including the "[None]" fallback.
		/// </summary>
		public override void OnConnectedToPhoton()
		{
            PhotonNetwork.playerName = (string)dmAccountDataManager.instance.nickname;
		}

		/// <summary>
		/// Keeps the room's master name, one of the lobby-visible keys, in line with whoever is
		/// master now.
		/// </summary>
		public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
		{
			PhotonNetwork.room.SetMasterName(newMasterClient.NickName);
			UnityEngine.Debug.Log("마스터 변경됨 = " + newMasterClient.NickName);
		}
		/// <summary>
		/// Coroutines are killed and flags reset before Intro loads, so nothing keeps running
		/// against the room that was left.
		/// </summary>
		public override void OnLeftRoom()
		{

			Timing.KillCoroutines();

			resetEventValues();
			UnityEngine.Debug.Log("OnLeftRoom");
			UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");

		}

		/// <summary>
		/// Only raises the flag; _QuickPlayProgress then creates a room.
		/// </summary>
		public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
		{
			Debug.Log("방을 못찾아 직접 만든다.");
			isRandomRoomfailed = true;
		}
		/// <summary>
		/// The first element is the error code, cast to short. Codes other than the four checked
		/// here show no message but still close the loading window and reset the flags.
		/// </summary>
		public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
		{
			UnityEngine.Debug.Log("OnPhotonJoinRoomFailed");
			dmMessageBoxManager.instance.LoadingWindowEnabled(false);
			if ((short)codeAndMsg[0] == 32765) //방이 가득 찬 경우
			{
				dmMessageBoxManager.instance.AddMessage("방이 가득찼습니다.");
			}
			if ((short)codeAndMsg[0] == 32764) //방이 폐쇄되었을 경우
			{
				dmMessageBoxManager.instance.AddMessage("방이 닫혔습니다.");
			}
			if ((short)codeAndMsg[0] == 32758) //방이 없을 경우
			{
				dmMessageBoxManager.instance.AddMessage("방이 없습니다.");
			}
			if ((short)codeAndMsg[0] == 32766) //방 이름이 이미 있는 경우
			{
				dmMessageBoxManager.instance.AddMessage("방 이름이 이미 존재합니다.");
			}
			resetEventValues();
		}

		/// <summary>
		/// A duplicate name gets its own message; every other code shows a generic connection
		/// error.
		/// </summary>
		public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
			dmMessageBoxManager.instance.LoadingWindowEnabled(false);
			if ((short)codeAndMsg[0] == 32766) //방 이름이 이미 있는 경우
			{
				dmMessageBoxManager.instance.AddMessage("방 이름이 이미 존재합니다.");
			}
			else
			{
				dmMessageBoxManager.instance.AddMessage("연결 오류.");
			}
			resetEventValues();
		}

		/// <summary>
		/// Runs only on the client that created the room, which also becomes master.
		/// </summary>
		public override void OnCreatedRoom()
		{
			UnityEngine.Debug.Log("[DM] OnCreatedRoom");

			// Clears the creator's own properties before the match starts.
			PlayerExtensions.Clear(PhotonNetwork.player);

			ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
			// Two-slot arrays indexed by team: 0 is the blue button's team and 1 the red one's.
			// Both start at {0, 0}.
			roomProp.Add("size", new int[2]);
			roomProp.Add("score", new int[2]);
			PhotonNetwork.room.SetCustomProperties(roomProp);


			// Automatic scene sync is on, so players who join afterwards load this same level.
			PhotonNetwork.LoadLevel(PhotonNetwork.room.GetMapNum());
		}



		/// <summary>
		/// End of the connect flow: clearing tryToConnectPhoton lets FixedUpdate connect again
		/// after a later disconnect.
		/// </summary>
		public override void OnJoinedLobby()
		{
			UnityEngine.Debug.Log("[DM] Enter Lobby");
			tryToConnectPhoton = false;
			isTeamChoosed = false;

			dmMessageBoxManager.instance.LoadingWindowEnabled(false);

			if (startInstantly != false)
			{
				QuickPlay();
			}


		}
		public override void OnJoinedRoom()
		{


			// -1 marks a player who has not chosen a team yet.
			PlayerExtensions.SetTeam(PhotonNetwork.player, -1);

			PhotonPlayer p = PhotonNetwork.player;

			// A timeForOrder of -1 tells GetOrderInTeam to skip this player until a team is
			// chosen.
			ExitGames.Client.Photon.Hashtable timeForOrder = new ExitGames.Client.Photon.Hashtable();
			timeForOrder.Add("timeForOrder", -1);
			p.SetCustomProperties(timeForOrder);


			dmPhotonChat.instance.ChangeChatModeToGameRoom(PhotonNetwork.room.Name);
			GetInstance().lastGameRoomName = PhotonNetwork.room.Name;


		

			// RpcGameOver_NMC closes the room at game over, so a late joiner is told the game has
			// ended and then leaves.
			if (PhotonNetwork.room.IsOpen == false)
			{
				dmMessageBoxManager.instance.AddMessage("게임이 이미 종료되었습니다.", leaveRoom);
				return;
			}

			UnityEngine.Debug.Log("[DM] OnJoinedRoom Mode : " + PhotonNetwork.room.GetMode());
			UnityEngine.Debug.Log("[DM] Player Count : " + PhotonNetwork.room.PlayerCount);
			UnityEngine.Debug.Log("[DM] Map number : " + PhotonNetwork.room.GetMapNum());
			UnityEngine.Debug.Log("[DM] GetTime : " + PhotonNetwork.room.GetTime());

			// The reset comes before setting the success flag, because resetEventValues clears
			// isRandomRoomSuccessed.
			resetEventValues();
			isRandomRoomSuccessed = true;



			// Other clients wait for the master, whose OnPhotonPlayerConnected sends them
			// RPC_StartFunc.
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}

			Timing.RunCoroutine(_WaitForSceneChange());


		}
		/// <summary>
		/// A leaver with team -1 never counted toward team sizes, so nothing else needs updating.
		/// </summary>
		public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
		{
			dmPhotonChat.instance.AddLine(player.NickName + " 님이 나갔습니다.");
			int team = player.GetActualTeam();

			if (team == -1)
			{
				UnityEngine.Debug.Log("-1 = 팀 안고르고 나갔다. 신경안써도 됨.");
				return;
			}


			int outPlayerOrder = player.GetOrder();

			// Every remaining client recomputes its own order; only the master recounts sizes and
			// broadcasts the enter/exit event.
			Timing.RunCoroutine(_roomUpdateProgress(team, outPlayerOrder));

			if (PhotonNetwork.isMasterClient)
			{
				PerformPhotonRaiseEvent(RaiseEventCode.PlayerEnterOrExitEvent);
			}



		}
		/// <summary>
		/// Photon calls this on clients already in the room when someone joins; _WaitForSceneChange
		/// also calls it on the master with the local player.
		/// </summary>
		public override void OnPhotonPlayerConnected(PhotonPlayer player)
		{
            dmPhotonChat.instance.AddLine(player.NickName + " 님이 접속했습니다.");

			UnityEngine.Debug.Log("OnPhotonPlayerConnected");


			GameManager.GetInstance().ui.ResetDashBoard();
			// Each client resets its dashboard and then broadcasts its own player, so every
			// dashboard gets rebuilt from all clients.
			photonView.RPC("updateDashBoard", PhotonTargets.AllViaServer, PhotonNetwork.player);

			if (PhotonNetwork.isMasterClient == true)
			{
				// Only the master clears the newcomer's properties and tells that player to start
				// its loops.
				player.Clear();
				photonView.RPC("RPC_StartFunc", player);
			}
		}

		public override void OnDisconnectedFromPhoton()
		{
			resetEventValues();
			// Stays put while the game-over menu is visible, so the results remain on screen.
			if (GameManager.GetInstance() && GameManager.GetInstance().ui.gameOverMenu.activeInHierarchy)
			{
				return;
			}
			//일단 로비이외에선 나간다.
			if (SceneManager.GetActiveScene().buildIndex != offlineSceneIndex)
			{
				leaveRoom();
			}
		}
		public override void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
			Debug.Log("연결 실패" + cause);
			if (connectionFailedEvent != null)
			{
				connectionFailedEvent();
			}
		}
		public override void OnConnectionFail(DisconnectCause cause)
		{
			if (connectionFailedEvent != null)
			{
				connectionFailedEvent();
			}
		}
		/// <summary>
		/// Completes the leaveRoom path: if the object goes away after a leave, the connection is
		/// dropped as well.
		/// </summary>
		void OnDestroy()
		{
			if (isDueToLeftRoom != false)
			{
				isDueToLeftRoom = false;
				_Disconnect();
			}
		}
		/// <summary>
		/// Times 10 GameObject.Find calls in Stopwatch ticks, whose length depends on
		/// Stopwatch.Frequency; a higher result means a slower device.
		/// </summary>
		public int GetPerformance()
		{
			long timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			for (int i = 0; i < 10; i ++)
			{
				GameObject.Find("test");
			}
			float t = (System.Diagnostics.Stopwatch.GetTimestamp() - timestamp);
			UnityEngine.Debug.Log("성능 시간 = " + t);

			return (int)t;
		}

		/// <summary>
		/// Runs on the player it was sent to and starts that client's game loop and team choice,
		/// plus the wave loop in ZombieSurvival.
		/// </summary>
		[PunRPC] protected void RPC_StartFunc()
		{
			Timing.RunCoroutine(_GameControlForAll());
            Timing.RunCoroutine(_TeamChoose());
            if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
            {
                Timing.RunCoroutine(_ZombieSurvivalGameControl());
            }

            // A player who joins after the start announcement never sees the start text.
            if (PhotonNetwork.room.GetGameState() > GameStateForMaster.SayGameStart)
			{
				GameManager.GetInstance().ui.startGameText.text = string.Empty;
			}
			// Team deathmatch uses neither the round timer nor the start timer.
			if (PhotonNetwork.room.GetMode() == GameMode.TeamDeathmatch)
			{
				GameManager.GetInstance().ui.roundTimeText.enabled = false;
				GameManager.GetInstance().ui.startTimeText.enabled = false;
			}

		}

		private IEnumerator<float> _TeamChoose()
		{
			// Waits one short tick before looking up the tagged team buttons; the first tagged
			// object of each tag is used.
			yield return Timing.WaitForSeconds(0.1f);
			Button blueTeamButton = Tags.FindGameObjectsWithTag("BlueTeamButton")[0].GetComponent<Button>();
			Button redTeamButton = Tags.FindGameObjectsWithTag("RedTeamButton")[0].GetComponent<Button>();


			// In auto-team mode the player cannot click; the loop below picks the team.
			if (PhotonNetwork.room.GetIsAutoTeam())
			{
				blueTeamButton.interactable = false;
				redTeamButton.interactable = false;
			}

			blueTeamButton.onClick.AddListener(() => { TeamButtonPusshed(0); });
			redTeamButton.onClick.AddListener(() => { TeamButtonPusshed(1); });

			// Every 0.1 s: in manual mode a team button is enabled only while that team has fewer
			// than 5 players; in auto mode the player joins the smaller team, and ties go to team
			// 0. For example, sizes {3, 2} pick team 1 and {2, 2} pick team 0.
			while (true)
			{
				if (!PhotonNetwork.room.GetIsAutoTeam())
				{
					if (PhotonNetwork.room.GetSize()[0] >= 5)
					{
						blueTeamButton.interactable = false;
					}
					else if (PhotonNetwork.room.GetSize()[0] < 5)
					{
						blueTeamButton.interactable = true;
					}

					if (PhotonNetwork.room.GetSize()[1] >= 5)
					{
						redTeamButton.interactable = false;
					}
					else if (PhotonNetwork.room.GetSize()[1] < 5)
					{
						redTeamButton.interactable = true;
					}
				}
				else if (PlayerExtensions.GetActualTeam(PhotonNetwork.player) == -1)
				{

					if (PhotonNetwork.room.GetSize()[0] > PhotonNetwork.room.GetSize()[1])
					{
						TeamButtonPusshed(1);
					}
					else if (PhotonNetwork.room.GetSize()[0] == PhotonNetwork.room.GetSize()[1])
					{
						TeamButtonPusshed(0);
					}
					else if (PhotonNetwork.room.GetSize()[0] < PhotonNetwork.room.GetSize()[1])
					{
						TeamButtonPusshed(0);
					}
				}





				yield return Timing.WaitForSeconds(0.1f);
				// TeamButtonPusshed sets the flag only when the choice is accepted, so a full team
				// keeps the loop running.
				if (isTeamChoosed)
				{
					break;
				}
			}
			// After half a second the UI switches to in-game and this client spawns its own
			// player.
			yield return Timing.WaitForSeconds(0.5f);
			GameManager.GetInstance().ui.SetUIWithCurrState(GameUIState.InGame);
			AddPlayer();
		}
		[PunRPC]
		public void RPC_ShowWave()
		{
			// CancelWith stops the text display if this GameObject is destroyed.
			Timing.RunCoroutine(ShowWave().CancelWith(gameObject));
		}

		/// <summary>
		/// Plays the wave sound, and one second later shows "Wave N" for 3 s.
		/// </summary>
		private IEnumerator<float> ShowWave() //wave 텍스트 나오도록하는 이벤트성 메서드
		{
			RPC_sound(SoundEffect.waveStartSound);
			yield return Timing.WaitForSeconds(1);
			GameManager.GetInstance().ui.waveText.text = "Wave " + PhotonNetwork.room.GetWave();
			yield return Timing.WaitForSeconds(3);
			GameManager.GetInstance().ui.waveText.text = "";
		}

		private int GetWave() {  return PhotonNetwork.room.GetWave(); }
		private ZSState GetZSState() { return PhotonNetwork.room.GetZSState(); }

		/// <summary>
		/// Every client runs this loop, but only the master acts, and only in the Playing state.
		/// ZSState steps through showWaveText, zombieSpawn, waitForClear and restTime, and
		/// NextState bumps the wave when the cycle wraps.
		/// </summary>
		private IEnumerator<float> _ZombieSurvivalGameControl()
		{
			while (true)
			{
				yield return Timing.WaitForSeconds(0.1f);
				if (PhotonNetwork.isMasterClient)
				{
					if (PhotonNetwork.room.GetGameState() != GameStateForMaster.Playing)
					{
						continue;
					}

					if (GetZSState() == ZSState.showWaveText)
					{
						photonView.RPC("RPC_ShowWave", PhotonTargets.All);
						// Each wave starts with 300 s on the clock, which _GameControlForAll
						// counts down only during waitForClear.
						PhotonNetwork.room.SetTime(300);
						yield return Timing.WaitForSeconds(3f);
						NextState();
					}

                    if (GetZSState() == ZSState.zombieSpawn)
					{
                        SpawnZombieWithWave();
						NextState();
						yield return Timing.WaitForSeconds(0.1f);
					}


					// Checks every second until no AIPathCustom objects are left.
					if (GetZSState() == ZSState.waitForClear)
					{
						while (true)
						{
							yield return Timing.WaitForSeconds(1f);
							if (isNoAIZombie())
							{
								// Waves 5 and 10 pay a bonus on every client.
								if (PhotonNetwork.room.GetWave() == 5 || PhotonNetwork.room.GetWave() == 10)
								{
									photonView.RPC("WaveBonus", PhotonTargets.AllViaServer, PhotonNetwork.room.GetWave());
								}

								if (PhotonNetwork.room.GetWave() != maxWave)
								{
									// Starts the rest countdown; the clock is parked at
									// int.MaxValue so it stays above zero until the next wave sets
									// 300.
									PhotonNetwork.room.SetStartTime(restTime);
									PhotonNetwork.room.SetTime(int.MaxValue);
									NextState();

									break;
								}
								else
								{
									// After the last wave the wave is stored as 11, which
									// RpcGameOver_NMC turns into result -3.
									PhotonNetwork.room.SetWave(maxWave + 1);
									photonView.RPC("RpcGameOver_NMC", PhotonTargets.All);
									yield break;

								}
							}
						}
					}
					// Counts the start time down once per second; with restTime 15 it drops below
					// 1 after 15 s, then the timer is hidden and the next wave begins.
					if (PhotonNetwork.room.GetZSState() == ZSState.restTime)
					{
						while (true)
						{
							yield return Timing.WaitForSeconds(1f);
							PhotonNetwork.room.AddStartTime(-1);
							if (PhotonNetwork.room.GetStartTime() < 1)
							{
								PhotonNetwork.room.SetStartTime(dmTimeCode.hideAndStopTime);
								NextState();
								break;
							}
						}

					}

				}


			}
		}
		/// <summary>
		/// Calls RPC_Kill on every object tagged ZombieAI.
		/// </summary>
		public void KillAllZombies()
		{
			ReadOnlyCollection<GameObject> zombies = Tags.FindGameObjectsWithTag("ZombieAI");
			for (int i = 0; i < zombies.Count; i++)
			{
				zombies[i].GetComponent<AIPathCustom>().RPC_Kill();
			}
		}
		/// <summary>
		/// Runs on every client through an RPC that the master sends after waves 5 and 10.
		/// </summary>
		[PunRPC]
		public void WaveBonus(int wave)
		{
			GameManager.GetInstance().AddWaveBonusAndDisplay(wave);
			RPC_sound(SoundEffect.wave5Clear);

		}
		/// <summary>
		/// Picks per-type counts for waves 1 to 10; any other wave spawns nothing. For example,
		/// wave 4 spawns 15 + 7 + 1 + 3 = 26 zombies.
		/// </summary>
		private void SpawnZombieWithWave()
		{
			int currWave = PhotonNetwork.room.GetWave();
			if (currWave == 1)
			{
				spawnZombieGroup(3, 0, 0, 0);
			}

			if (currWave == 2)
			{
				spawnZombieGroup(5, 2, 0, 1);
			}
			if (currWave == 3)
			{
				spawnZombieGroup(10, 5, 0, 2);
			}
			if (currWave == 4)
			{
				spawnZombieGroup(15, 7, 1, 3);
			}
			if (currWave == 5)
			{
				spawnZombieGroup(8, 9, 1, 3);
			}
			if (currWave == 6)
			{
				spawnZombieGroup(10, 3, 5, 5);
			}
			if (currWave == 7)
			{
				spawnZombieGroup(15, 8, 8, 3);
			}
			if (currWave == 8)
			{
				spawnZombieGroup(5, 11, 3, 5);
			}
			if (currWave == 9)
			{
				spawnZombieGroup(0, 20, 5, 8);
			}
			if (currWave == 10)
			{
				spawnZombieGroup(0, 20, 5, 10);
			}
		}

		/// <summary>
		/// Treats ZSState as the values 0 to 3 in order; for example, restTime (3) + 1 = 4 adds a
		/// wave and wraps to 0 (showWaveText).
		/// </summary>
		private void NextState()
		{
			int state = (int)PhotonNetwork.room.GetZSState();
			state++;
			if (state == 4)
			{
				PhotonNetwork.room.AddWave();
				state = 0;
			}
			PhotonNetwork.room.SetZSState((ZSState)state);
		}
		/// <summary>
		/// a, b, c and d are the counts for aiZombieNames entries 0 to 3, spawned in that order.
		/// </summary>
		private void spawnZombieGroup(int a, int b, int c, int d)
		{
			for (int i = 0; i < a; i++)
			{
				spawnAiZombie(0);
			}
			for (int i = 0; i < b; i++)
			{
				spawnAiZombie(1);

			}
			for (int i = 0; i < c; i++)
			{
				spawnAiZombie(2);
			}
			for (int i = 0; i < d; i++)
			{
				spawnAiZombie(3);
			}
		}

		/// <summary>
		/// FindObjectsOfType returns active objects only, so a disabled AIPathCustom counts as
		/// cleared.
		/// </summary>
		private bool isNoAIZombie() //AIpath스크립트가 적용된 좀비가 있나?
		{
			if (GameObject.FindObjectsOfType(typeof(AIPathCustom)).Length > 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Spawned as a scene object owned by the room, at a position from the zombie spawn points.
		/// </summary>
		public void spawnAiZombie(int num)
		{
			PhotonNetwork.InstantiateSceneObject("Prefabs/" + aiZombieNames[num], GameManager.GetInstance().GetSpawnPosition("SpawnPositionForZombieAI"), Quaternion.identity, 0, null);

		}

		/// <summary>
		/// Ticks once per second on every client. Each client publishes its ping every 5 s, and the
		/// state changes below are made by the master.
		/// </summary>
		private IEnumerator<float> _GameControlForAll()
		{
			// Starts at -1 so the first tick gives 0 and ping is sent at once, then every fifth
			// tick.
			int frame = -1;
			while (true)
			{

				yield return Timing.WaitForSeconds(1f);
				frame++;
				frame %= 5;
				if (frame == 0)
				{
					PlayerExtensions.SetPing(PhotonNetwork.player, PhotonNetwork.GetPing());
				}

				if (PhotonNetwork.room.GetGameState() == GameStateForMaster.WaitForGameStartCondition)
				{
					if (PhotonNetwork.isMasterClient)
					{
						// Start conditions: team deathmatch needs someone on both teams, Zombie
						// mode needs at least two players on teams, and ZombieSurvival needs at
						// least one.
						if (PhotonNetwork.room.GetMode() == GameMode.TeamDeathmatch)
						{
							if (PhotonNetwork.room.GetSize()[0] > 0 && PhotonNetwork.room.GetSize()[1] > 0)
							{
								PhotonNetwork.room.SetGameState(GameStateForMaster.SayGameStart);
							}
						}
						if (PhotonNetwork.room.GetMode() == GameMode.Zombie)
						{
							if ((PhotonNetwork.room.GetSize()[0] + PhotonNetwork.room.GetSize()[1]) > 1)
							{
								PhotonNetwork.room.SetGameState(GameStateForMaster.SayGameStart);
							}
						}
						if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
						{
							if ((PhotonNetwork.room.GetSize()[0] + PhotonNetwork.room.GetSize()[1]) > 0)
							{
								PhotonNetwork.room.SetGameState(GameStateForMaster.SayGameStart);
							}
						}
					}

				}
				if (PhotonNetwork.room.GetGameState() == GameStateForMaster.SayGameStart)
				{
					// Every client shows the start text for 3 s; after that the master switches
					// the room to Playing.
					GameManager.GetInstance().ui.startGameText.text = "게임을 시작합니다.";
					yield return Timing.WaitForSeconds(3f);
					GameManager.GetInstance().ui.startGameText.text = string.Empty;
					GameManager.GetInstance().ui.dashboard.SetActive(false);

					if (PhotonNetwork.room.GetMode() == GameMode.TeamDeathmatch)
					{
						if (GameManager.GetInstance().localPlayer != null)
						{
							GameManager.GetInstance().localPlayer.ResetPosition();
						}
						GameManager.GetInstance().ui.roundTimeText.enabled = false;
						GameManager.GetInstance().ui.startTimeText.enabled = false;
					}

					if (PhotonNetwork.room.GetMode() == GameMode.Zombie)
					{
						if (PhotonNetwork.isMasterClient)
						{
							PerformPhotonRaiseEvent(RaiseEventCode.ResetZombieModeRound); //처음에 깨어날 사람을 선정하기 위함
						}
					}

					if(PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
					{
						if (GameManager.GetInstance().localPlayer != null)
						{
							GameManager.GetInstance().localPlayer.ResetPosition();
						}
						GameManager.GetInstance().ui.roundTimeText.enabled = false;
					}
					if (PhotonNetwork.isMasterClient)
					{
						PhotonNetwork.room.SetGameState(GameStateForMaster.Playing);
					}
				}
				//게임타이머
				if (PhotonNetwork.room.GetGameState() == GameStateForMaster.Playing)
				{
					if (PhotonNetwork.isMasterClient)
					{
						if (PhotonNetwork.room.GetTime() > 0)
						{
							// In ZombieSurvival the clock runs only while zombies are being
							// cleared; in every other mode it runs every tick.
							if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival && PhotonNetwork.room.GetZSState() == ZSState.waitForClear)
							{
								PhotonNetwork.room.AddTime(-1);
							}
                            else if(PhotonNetwork.room.GetMode() != GameMode.ZombieSurvival)
                            {
                                PhotonNetwork.room.AddTime(-1);
                            }
							if (PhotonNetwork.room.GetMode() == GameMode.Zombie)
							{
								// hideAndStopTime marks a stopped timer. When the round timer
								// reaches 0, the humans win the round.
								if (PhotonNetwork.room.GetRoundTime() != dmTimeCode.hideAndStopTime)
								{
									PhotonNetwork.room.AddRoundTime(-1);
									if (PhotonNetwork.room.GetRoundTime() == 0)
									{
										PhotonNetwork.room.SetRoundTime(dmTimeCode.hideAndStopTime);
										cmdZombieRoundOver(false);
									}
								}

								// When the start countdown reaches 0, a random player becomes a
								// zombie; resetting to the stopped value first keeps it from
								// firing twice.
								if (PhotonNetwork.room.GetStartTime() != dmTimeCode.hideAndStopTime)
								{
									PhotonNetwork.room.AddStartTime(-1);
									if (PhotonNetwork.room.GetStartTime() == 0)
									{

										PhotonNetwork.room.SetStartTime(dmTimeCode.hideAndStopTime);
										PerformPhotonRaiseEvent(RaiseEventCode.ChangeSomeOneToZombie); // startTime을 다시 계속 0으로 만들지않도록 조심하자.

									}
								}
							}
						}
						else
						{
							// Once the clock is at 0 or below, the game moves to the result state.
							PhotonNetwork.room.SetGameState(GameStateForMaster.GameResult);
						}

					}


				}
				if (PhotonNetwork.room.GetGameState() == GameStateForMaster.GameResult)
				{
					if (PhotonNetwork.isMasterClient)
					{
						// Buffered, so players who join during the result state still receive the
						// game-over call.
						photonView.RPC("RpcGameOver_NMC", PhotonTargets.AllBufferedViaServer);
						yield return Timing.WaitForSeconds(3f);
						PhotonNetwork.room.SetGameState(GameStateForMaster.GameOver);
					}

				}
				// Each client shows the game-over screen and ends its loop here.
				if (PhotonNetwork.room.GetGameState() == GameStateForMaster.GameOver)
				{
					UnityEngine.Debug.Log("Game Over");
					GameManager.GetInstance().ui.ShowGameOver();

					yield break;

				}
			}



		}

		public void PerformPhotonRaiseEvent(RaiseEventCode raiseEventCode)
		{
			// Reliable and delivered to everyone including the sender; ReplaceCache keeps the
			// latest copy in the room cache, replacing any earlier cached copy, so players who
			// join later also receive it.
			var raiseEventOptions = RaiseEventOptions.Default;
			raiseEventOptions.CachingOption = EventCaching.ReplaceCache;
			raiseEventOptions.Receivers = ReceiverGroup.All;
			PhotonNetwork.RaiseEvent((byte)raiseEventCode, null, true, raiseEventOptions);
		}

		/// <summary>
		/// Maps the three codes to coroutines bound to this GameObject; any other code is ignored.
		/// </summary>
		private void OnPhotonRaiseEvent(byte eventcode, object content, int senderid)
		{
			if (eventcode == (byte)RaiseEventCode.PlayerEnterOrExitEvent) //Connected or Exit Room
			{
				Timing.RunCoroutine(_PlayerEnterOrExitEvent().CancelWith(gameObject));
			}
			else if (eventcode == (byte)RaiseEventCode.ResetZombieModeRound)
			{
				Timing.RunCoroutine(_ResetZombieModeRound().CancelWith(gameObject));
			}
			else if (eventcode == (byte)RaiseEventCode.ChangeSomeOneToZombie)
			{
				Timing.RunCoroutine(_ChangeSomeOneToZombie().CancelWith(gameObject));
			}
		}

		/// <summary>
		/// Every client receives the event, but only the master picks a random tagged player (index
		/// 0 to Count - 1) and turns that player into a zombie.
		/// </summary>
		private IEnumerator<float> _ChangeSomeOneToZombie()
		{
			yield return Timing.WaitForSeconds(0.01f);
			if (PhotonNetwork.isMasterClient)
			{
				ReadOnlyCollection<GameObject> playerList = Tags.FindGameObjectsWithTag("Player");
				int n = UnityEngine.Random.Range(0, playerList.Count);
				playerList[n].GetComponent<Player>().ChangeThisPlayerToZombie(true);
			}
		}

		private IEnumerator<float> _ResetZombieModeRound()
		{
			//PhotonNetwork.player == PhotonNetwork.masterClient를 사용하면 마지막에 들어온사람이 마스터사용자임으로 이를 만족 시킬수가 없다.
			//사용하지말것
			if (!GameManager.GetInstance().localPlayer)
			{
				yield break;
			}

			// Each client resets only its own player, then tells everyone about that reset.
			GameManager.GetInstance().localPlayer.GetView().SetIsZombie(false);
			GameManager.GetInstance().localPlayer.GetView().RPC("RPC_ZombieModeReset", PhotonTargets.AllViaServer); // 중복으로 1번 더 불리지 않도록
			yield return Timing.WaitForSeconds(0.5f);
			//좀비 제외 멤버 새로고침
			if (PhotonNetwork.isMasterClient)
			{
				// After 0.5 s the master refreshes team colours on all clients.
				PerformPhotonRaiseEvent(RaiseEventCode.PlayerEnterOrExitEvent);
			}

			GameManager.GetInstance().localPlayer.GetView().RPC("RPC_RemoveAllMineOfThisView", PhotonTargets.All);

			if (PhotonNetwork.isMasterClient)
			{
				// The next round lasts 90 s, and the first zombie is chosen 10 s after this point,
				// when the start countdown in _GameControlForAll reaches 0.
				PhotonNetwork.room.SetRoundTime(90);
				PhotonNetwork.room.SetStartTime(10);
			}

		}

		public void TeamButtonPusshed(int teamIndex)
		{
			// Ignored when there is no local player or a team is already chosen.
			if (PhotonNetwork.player == null || PlayerExtensions.GetActualTeam(PhotonNetwork.player) != -1)
			{
				return;
			}
			// Accepts the choice only if the team has fewer than 5 players. It then writes the
			// team and the choice time, and recomputes the team size and this player's rank from
			// every player's properties.
			if (PhotonNetwork.room.GetSize()[teamIndex] < 5)
			{ //팀정원 제한은 UI에 비활성화 효과로 해놨으니 개별적인 슬롯으로 방인원정원이 5명을 초과하지않도록
				GameManager.GetInstance().ui.teamSelectButton[0].interactable = false;
				GameManager.GetInstance().ui.teamSelectButton[1].interactable = false;
				PlayerExtensions.SetTeam(PhotonNetwork.player, teamIndex);
				PlayerExtensions.SetTimeForOrder(PhotonNetwork.player);
				PhotonNetwork.room.SetSize(teamIndex, GetSizeOfTeam(teamIndex));
				PlayerExtensions.SetOrder(PhotonNetwork.player, GetOrderInTeam(teamIndex));
				isTeamChoosed = true;


				// Every client then rebuilds its dashboard entry for this player.
				photonView.RPC("updateDashBoard", PhotonTargets.AllViaServer, PhotonNetwork.player);
			}
			else
			{
				return;
			}

		}
		/// <summary>
		/// Counts players whose team property equals the index; players who have not chosen (-1)
		/// are skipped.
		/// </summary>
		public int GetSizeOfTeam(int teamIndex)
		{
			int count = 0;
			foreach (PhotonPlayer player in PhotonNetwork.playerList)
			{
				int team = PlayerExtensions.GetActualTeam(player);
				if (team == -1)
				{
					continue;
				}
				if (team == teamIndex)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Rank is 1 plus the number of teammates who chose earlier, skipping self and anyone with
		/// time -1. For example, own time 5 with teammates at 3 and 8 gives order 2; equal times do
		/// not raise the rank.
		/// </summary>
		public int GetOrderInTeam(int teamIndex)
		{
			int order = 1; //최고등수
			PhotonPlayer[] players = PhotonNetwork.playerList;
			float timeCheck = PhotonNetwork.player.GetTimeForOrder();

			for (int i = 0; i < players.Length; i++)
			{
				float otherPlayersTime = players[i].GetTimeForOrder();

				if (PhotonNetwork.player == players[i])
				{
					continue;
				}
				if (otherPlayersTime == -1)
				{
					continue;
				}

				if (players[i].GetActualTeam() != teamIndex)
				{
					continue;
				}

				if (timeCheck > PlayerExtensions.GetTimeForOrder(players[i]))
				{
					order++;
				}
			}
			return order;
		}

		[PunRPC]
		public void updateDashBoard(PhotonPlayer player)
		{
			// An RPC can arrive before the game scene's manager or UI exists, and it is then only
			// logged.
			if (GameManager.GetInstance() != null && GameManager.GetInstance().ui != null)
			{
				GameManager.GetInstance().ui.OnTeamDataChanged(player);
			}
			else
			{
				Debug.Log("[DM] 너무 빨리 들어와서 대시보드 업데이트해서인지 ui나 게임매니저 instance가 널이다.");
			}

		}

		/// <summary>
		/// Moves this player up one place when a teammate ranked above them leaves; for example, a
		/// leaver at order 2 turns own order 4 into 3.
		/// </summary>
		public void reOrdering(int outPlayerTeam, int outPlayerOrder) //fps게임이라 네트워크 딜레이는 없으니 OnPhotonPlayerDisconnected 에서 따로 동기화는 안했음.
		{
			int myOrder = PlayerExtensions.GetOrder(PhotonNetwork.player);
			int myTeam = PlayerExtensions.GetActualTeam(PhotonNetwork.player);

			if (myTeam != outPlayerTeam)
			{
				Debug.Log("난 이 팀과 무관해서 순번을 안바꿨다.");
				return;
			}


			if (myOrder > outPlayerOrder)
			{
				myOrder--;

				PlayerExtensions.SetOrder(PhotonNetwork.player, myOrder);
			}
			else
			{
				return;
			}

		}
		/// <summary>
		/// Waits briefly, and on clients that have a local player it clears the minimap and
		/// recolours every tagged player as friend or foe.
		/// </summary>
		private IEnumerator<float> _PlayerEnterOrExitEvent()
		{
			yield return Timing.WaitForSeconds(0.1f);

			//이벤트가 일어나는 사람들 대상으로 처리해야함
			if (GameManager.GetInstance().localPlayer == null)
			{
				yield break;
			}
			GameManager.GetInstance().ui.ResetMinimap();
			int thisClientTeam = PlayerExtensions.GetTeam(GameManager.GetInstance().localPlayer.GetView());

			ReadOnlyCollection<GameObject> playerList = Tags.FindGameObjectsWithTag("Player");

			for (int i = 0; i < playerList.Count; i++)
			{
				Player p = playerList[i].GetComponent<Player>();
				p.SetPlayerComponentsColor((thisClientTeam == PlayerExtensions.GetTeam(p.GetView())));
			}

			yield return Timing.WaitForSeconds(0.1f);

			// The master then checks for game over. In Zombie mode it ends the round as a human
			// win when no zombie remains, the start countdown has already run out and a round is
			// running.
			if (PhotonNetwork.isMasterClient)
			{
				if (GameManager.GetInstance().IsGameOver() == true)
				{
					photonView.RPC("RpcGameOver_NMC", PhotonTargets.AllViaServer);
				}
				else if (PhotonNetwork.room.GetMode() == GameMode.Zombie && GameManager.GetInstance().CheckIsThereNoZombie() && PhotonNetwork.room.GetStartTime() == dmTimeCode.hideAndStopTime && PhotonNetwork.room.GetRoundTime() != dmTimeCode.hideAndStopTime && PhotonNetwork.room.GetGameState() > GameStateForMaster.SayGameStart)
				{
					PhotonNetwork.room.SetRoundTime(dmTimeCode.hideAndStopTime);
					cmdZombieRoundOver(false);
				}


			}



		}
		[PunRPC]
		public void RPC_sound(SoundEffect snd)
		{
			AudioManager.GetInstance().PlaySoundEffect(snd);
		}

		/// <summary>
		/// Both room-creation paths store this key as a bool, so the direct cast finds one.
		/// </summary>
		public bool GetHasStarted()
		{
			return (bool)(PhotonNetwork.room.CustomProperties["HasStarted"]);
		}
		public void SetHasStarted(bool b)
		{
			Room photonRoom = PhotonNetwork.room;

			ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
			roomProp.Add("HasStarted", b);
			photonRoom.SetCustomProperties(roomProp);
		}

		public bool GetIsStartConditionReady()
		{
			return (bool)(PhotonNetwork.room.CustomProperties["isStartConditionReady"]);
		}
		public void SetIsStartConditionReady(bool b)
		{
			Room photonRoom = PhotonNetwork.room;

			ExitGames.Client.Photon.Hashtable roomProp = new ExitGames.Client.Photon.Hashtable();
			roomProp.Add("isStartConditionReady", b);
			photonRoom.SetCustomProperties(roomProp);
		}
		public void cmdZombieRoundOver(bool isZombieWin)
		{
			// AllViaServer delivers the round end to every client, including the sender, in server
			// order.
			photonView.RPC("RPC_ZombieRoundOver", PhotonTargets.AllViaServer, isZombieWin);
		}
		[PunRPC]
		public void RPC_ZombieRoundOver(bool isZombieWin)
		{

			Timing.RunCoroutine(_ZombieRoundOver(isZombieWin));

		}
		/// <summary>
		/// On each client: a human win adds to score slot 0 and gives a still-human local player 2
		/// kills; a zombie win adds to slot 1. After 3 s the master starts the next round.
		/// </summary>
		private IEnumerator<float> _ZombieRoundOver(bool isZombieWin)
		{
			if (PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.room.SetRoundTime(dmTimeCode.hideAndStopTime);
			}

			//end text 활성화

			if (!isZombieWin)
			{
				GameManager.GetInstance().ui.roundWinnerText.text = "Human Win.";
				PhotonNetwork.room.AddScore(0);
				if (GameManager.GetInstance().localPlayer != null)
				{
					if (!GameManager.GetInstance().localPlayer.GetView().GetIsZombie())
					{
						GameManager.GetInstance().localPlayer.GetView().AddKill(2); //생존보너스2점
					}
				}
			}
			else
			{
				GameManager.GetInstance().ui.roundWinnerText.text = "Zombie Win.";
				PhotonNetwork.room.AddScore(1);
			}
			yield return Timing.WaitForSeconds(3f);

			//end text 비활성화
			GameManager.GetInstance().ui.roundWinnerText.text = string.Empty;


			if (PhotonNetwork.isMasterClient)
			{
				PerformPhotonRaiseEvent(RaiseEventCode.ResetZombieModeRound);
			}

		}
		[PunRPC]
		protected void RpcGameOver_NMC()
		{
			// Only the first call per room acts; resetEventValues clears the flag for the next
			// room.
			if (isAlreadyGameover == true)
			{
				return;
			}
			isAlreadyGameover = true;
			GameManager.GetInstance().isInstantReviveButtonPressed = true; //UI 글리치방지
			// The master stops all timers and closes the room, so late joiners are turned away in
			// OnJoinedRoom.
			if (PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.room.SetTime(0);
				PhotonNetwork.room.SetStartTime(dmTimeCode.hideAndStopTime);
				PhotonNetwork.room.SetRoundTime(dmTimeCode.hideAndStopTime);
				PhotonNetwork.room.IsOpen = false;
			}

			//스코어 비교하여 결과 결정, -1 == 무 / -2 == 좀비데스 / -3 == 좀비서바이벌클리어
			int[] score = PhotonNetwork.room.GetScore();

			// Results: ZombieSurvival gives -3 when the wave stands at 11 and -2 otherwise; other
			// modes give -1 for a tie, 0 when team 0 leads and 1 when team 1 leads. For example,
			// scores {4, 6} give 1.
			int result = 0;

			if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
			{
				if (PhotonNetwork.room.GetWave() == maxWave + 1)
				{
					result = -3;
				}
				else
				{
					result = -2;
				}
			}
			else if (score[0] == score[1])
			{
				result = -1;
			}
			else if (score[0] > score[1])
			{
				result = 0;
			}
			else if (score[0] < score[1])
			{
				result = 1;
			}

			GameManager.GetInstance().DisplayGameOver(result);

		}
		public void KickMe()
		{
			// Asks Photon to close this client's own connection.
			PhotonNetwork.CloseConnection(PhotonNetwork.player);
		}

		[PunRPC]
		protected void AddPlayer()
		{
			// The spawn tag is built from the team; for example, team 1 uses
			// "SpawnPositionForTeam1".
			Vector3 spawnPos = GameManager.GetInstance().GetSpawnPosition("SpawnPositionForTeam" + PlayerExtensions.GetTeam(PhotonNetwork.player)); //어디로 호출되든 이 팀의 스폰으로 보낸다.
			// Always spawns playerPrefabs[0] and adds the Photon player ID to its name.
			GameObject go = PhotonNetwork.Instantiate("Prefabs/" + playerPrefabs[0].name, spawnPos, Quaternion.identity, 0);
			go.name = go.name + "_" + PhotonNetwork.player.ID;

		}

		[PunRPC]
		private void SetMasterToFasterDevice()
		{
			// Picks the lowest performance score, and the first such player on a tie; master moves
			// only when that player is someone else.
			PhotonPlayer[] players = PhotonNetwork.playerList;

			int bestScore = int.MaxValue;
			int fastIndex = -1;

			for (int i = 0; i < players.Length; i++)
			{
				int score = PlayerExtensions.GetPerformanceScore(players[i]);

				if (score < bestScore)
				{
					bestScore = score;
					fastIndex = i;
				}
			}

			if (fastIndex != -1)
			{
				if (players[fastIndex] != PhotonNetwork.player)
				{
					PhotonNetwork.SetMasterClient(players[fastIndex]);
				}
			}
		}

		/// <summary>
		/// Refreshes the room list only while the find-room window is open in Intro.
		/// </summary>
		public override void OnReceivedRoomListUpdate()
		{
			if (SceneManager.GetActiveScene().name == "Intro")
			{
				if (UIMain.GetInstance().currWindow == Windows.FindRoom)
				{
					UIMain.GetInstance().RefreshRoom();
				}
			}

		}

		//인게임리스트 총 새로고침
		private IEnumerator<float> _roomUpdateProgress(int outPlayerTeam, int outPlayerOrder)
		{
			// The master recounts the leaver's team size without them.
			if (PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.room.SetSize(outPlayerTeam, GetSizeOfTeam(outPlayerTeam));
			}


			// Each client recomputes its own rank from the remaining players' choice times.
			PlayerExtensions.SetOrder(PhotonNetwork.player, GetOrderInTeam(PlayerExtensions.GetActualTeam(PhotonNetwork.player)));

			GameManager.GetInstance().ui.ResetDashBoard();
			// The short wait comes after the local reset, before the dashboard broadcast to all
			// clients.
			yield return Timing.WaitForSeconds(0.1f);
			photonView.RPC("updateDashBoard", PhotonTargets.AllViaServer, PhotonNetwork.player);
		}

		/// <summary>
		/// Opens a one-second window in which a second back press exits.
		/// </summary>
		IEnumerator<float> WaitForPressOneMoreBackButton()
		{
			IsEscapeButtonAlreadyPressed = true;

			UIMain.GetInstance().backButtonAgainPanel.SetActive(true);
			yield return Timing.WaitForSeconds(1f);
			IsEscapeButtonAlreadyPressed = false;
			UIMain.GetInstance().backButtonAgainPanel.SetActive(false);
		}

		bool IsEscapeButtonAlreadyPressed = false;
		/// <summary>
		/// A second press inside the window exits the game; otherwise the window opens.
		/// </summary>
		public void EscapeButtonPressed()
		{
			if (IsEscapeButtonAlreadyPressed)
			{
				_ExitGame();
			}
			else
			{

				Timing.RunCoroutine(WaitForPressOneMoreBackButton().CancelWith(gameObject));
			}
		}

		/// <summary>
		/// Drops the Photon connection and quits with no delay or log mail.
		/// </summary>
		public void _ExitGameInstantly()
		{
			if (PhotonNetwork.connected)
			{
				PhotonNetwork.Disconnect();
			}
			Application.Quit();
		}
		public void _ExitGame()
		{
			Timing.RunCoroutine(turnOff());
		}

		/// <summary>
		/// Runs only once; it disconnects chat and Photon, mails the debug log when there are
		/// errors, and quits 0.5 s later.
		/// </summary>
		IEnumerator<float> turnOff()
		{
			UnityEngine.Debug.Log("[DM] turnOff");
			if (exitInProgress)
			{
				yield break;
			}

			exitInProgress = true;
			dmMessageBoxManager.instance.LoadingWindowEnabled(true);
			dmPhotonChat.instance._Disconnect();
			_Disconnect();

			UnityEngine.Debug.Log("이메일 실행 함");
			dmLogManager.instance.SendDebugLogViaEmailIfThereIsError();

			yield return Timing.WaitForSeconds(0.5f);

			Application.Quit();
		}

		/// <summary>
		/// Outside Intro, any pause or resume opens the exit panel if it is not already open.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			UnityEngine.Debug.Log("[DM] OnApplicationPause : " + pauseStatus);

			if (SceneManager.GetActiveScene().name != "Intro")
			{
				if (GameManager.GetInstance() != null)
				{
					if (GameManager.GetInstance().exitGamePanel.activeInHierarchy == false)
					{
						GameManager.GetInstance().exitGamePanel.SetActive(true);
					}
				}

			}
		}
		void OnApplicationQuit()
		{
			// A logged-in user gets the current-selection save request and the logout request on
			// quit.
			if(dmAccountDataManager.instance.loginState != LoginState.NotLoggedIn)
			{
				HttpMgr.instance.saveCurrSel.Perform();
				HttpMgr.instance.logout.Perform();
			}
		}

		/// <summary>
		/// Thin wrappers that write room timers on the current room.
		/// </summary>
		public void SetTime(int v)
		{
			PhotonNetwork.room.SetTime(v);
		}
		public void SetRoundTime(int v)
		{
			PhotonNetwork.room.SetRoundTime(v);
		}
		public void SetStartTime(int v)
		{
			PhotonNetwork.room.SetStartTime(v);
		}

		public void SetFpsCounterEnable(bool b)
		{
			fpsCounter.enabled = b;
		}
		/// <summary>
		/// Expects exactly three characters for the FPS, memory and device counters; for example,
		/// "tff" turns on only the FPS counter.
		/// </summary>
		public void SetFpsCounterMode(string boolStr)
		{
			if (boolStr.Length != 3)
			{

				Debug.Log("규격이 맞지않다. (ex> 3글자 tff)");
				return;
			}
			fpsCounter.fpsCounter.Enabled = GetBoolFromBoolString(boolStr, 0);
			fpsCounter.memoryCounter.Enabled = GetBoolFromBoolString(boolStr, 1);
			fpsCounter.deviceInfoCounter.Enabled = GetBoolFromBoolString(boolStr, 2);

		}
		/// <summary>
		/// An index past the end, or any character other than T or t, gives false.
		/// </summary>
		public bool GetBoolFromBoolString(string boolStr, int i)
		{
			if (boolStr.Length <= i)
			{
				return false;
			}
			Debug.Log(boolStr.Substring(i));
			if (boolStr[i] == 'T' || boolStr[i] == 't')
			{
				return true;
			}

			else if (boolStr[i] == 'F' || boolStr[i] == 'f')
			{
				return false;
			}

			return false;
		}
	}
}
