/*
 * Defines the commands a debug console can run by name. Start registers every static method in
 * this type marked CommandHandler, and OnDestroy unregisters them. Most commands reach into the
 * running game through the GameManager singleton, NetworkManagerCustom, dmPerformanceTestManager
 * or PhotonNetwork, and change local player fields, room properties or network send rates
 * directly. They assume the scene is set up for them: a GameManager with a local player, and a
 * joined Photon room for the room commands. Nothing checks for null first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using TanksMP;
using Lean;
using DarkTonic.MasterAudio;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;

/**
* 디버그 콘솔에 입력시 실행되는 명령어들을 정의해놓음.
*
**/
public class dmGameConsoleScript : MonoBehaviour {
    private void Start() {
        // Registration is by type, so every static CommandHandler method below becomes callable
        // from the console once an instance of this component starts.
        Opencoding.CommandHandlerSystem.CommandHandlers.RegisterCommandHandlers(typeof(dmGameConsoleScript));
        
    }

    void OnDestroy() {
        // Removes the handlers registered in Start, so they cannot be called after this component
        // is destroyed.
        Opencoding.CommandHandlerSystem.CommandHandlers.UnregisterCommandHandlers(typeof(dmGameConsoleScript));
    }

    public void DebugConsoleButtonPressed() {
        // Hook for a UI button that opens the console without its usual transition.
        DebugConsole.Instance.ShowConsoleInstantly();
    }

    [CommandHandler]
    static void ChangeMovingSpeed(float value) {
        // Finds the manager by object name on every call, so an active object named "GameManager"
        // with a GameManager component and a non-null localPlayer must exist.
        GameObject.Find("GameManager").transform.GetComponent<GameManager>().localPlayer.moveSpeed = value;
        Debug.Log("change moving speed to " + value);
    }

    [CommandHandler]
    static void ChangeAttackRange(float value) {
        GameObject.Find("GameManager").transform.GetComponent<GameManager>().localPlayer.attackRange = value;
        Debug.Log("change attack range to " + value);
    }

    [CommandHandler]
    static void ChangeFramerate(int frame) {
        // In Unity a value of -1 means the platform default frame rate.
        Application.targetFrameRate = frame;
    }

    [CommandHandler]
    static void disconnectPhoton() {
        NetworkManagerCustom._Disconnect();
    }

    [CommandHandler]
    static void GoToHome(bool b) {
        // Passing true pauses Photon's incoming message queue and marks the player as in the
        // background; false resumes both, so the two settings always stay opposite.
        PhotonNetwork.isMessageQueueRunning = !b;
        PhotonNetwork.player.SetIsInBackground(b);
    }

    [CommandHandler]
    static void QuitRoom() {
        PhotonNetwork.Disconnect();
        // Disconnects first, then loads the scene whose index the network manager holds as its
        // offline scene.
        SceneManager.LoadScene(NetworkManagerCustom.GetInstance().offlineSceneIndex);
    }

    [CommandHandler]
    static void ChangeMaxScore(int value) {
        // Uses the same name lookup as ChangeMovingSpeed, not the GetInstance singleton the later
        // commands use.
        GameObject.Find("GameManager").transform.GetComponent<GameManager>().maxScore = value;
    }

    [CommandHandler]
    static void KickMe() {
        NetworkManagerCustom.GetInstance().KickMe();
    }

    [CommandHandler]
    static void FPSCounterEnable(bool b) {
        // Takes the first active dmFPSCounter found; the cast leaves t null if there is none, and
        // the next line then throws.
        dmFPSCounter t = UnityEngine.Object.FindObjectOfType(typeof(dmFPSCounter)) as dmFPSCounter;
        t.enabled = b;
    }

    [CommandHandler]
    static void SetMapFaction(int i) {
        GameManager.GetInstance().ChangeShowFaction(i);
    }

    [CommandHandler]
    static void GetMapFaction() {
        Debug.Log(FogOfWar.RevealFaction);
    }

    [CommandHandler]
    static void SetPlayerFaction(int i) {
        GameManager.GetInstance().localPlayer.ChangeFaction(i);
    }

    [CommandHandler]
    static void GetPlayerFaction() {
        Debug.Log(GameManager.GetInstance().localPlayer.Faction);
    }

    [CommandHandler]
    static void ChangeLOD(int i) {
       
    }

    [CommandHandler]
    static void MinimapEnable(bool b) {
        GameManager.GetInstance().ui.MinimapEnable(b);
    }

    [CommandHandler]
    static void SetCharacterRangeAndAdapt(float f) {
        // Changes the minimap range and the player's RevealerScript range together so both use the
        // same value; SetMinimapRange below changes only the minimap.
        dmMinimapScript.instance.mySightRange = f;
        GameManager.GetInstance().localPlayer.GetComponent<RevealerScript>().ChangeRange(f);
    }

    [CommandHandler]
    static void SetMinimapRange(float f) {
        dmMinimapScript.instance.mySightRange = f;
    }

    [CommandHandler]
    static void MinimapReset() {
        GameManager.GetInstance().ui.ResetMinimap();
    }

    [CommandHandler]
    static void AddKillText(int attackerID, int victimID) {
        GameManager.GetInstance().localPlayer.TestKillMessage(attackerID, victimID);
    }

    [CommandHandler]
    static void SetMaxPlayer(int v) {
        // PhotonNetwork.room is only set while in a room, and this command and the other room ones
        // need it.
        PhotonNetwork.room.MaxPlayers = v;
    }

    [CommandHandler]
    static void SetKill(int v) {
        GameManager.GetInstance().localPlayer.GetView().SetKill(v);
    }

    [CommandHandler]
    static void TestMode() {
        // Sets very large ammo and health values so the local player can keep firing and survive
        // while testing.
        GameManager.GetInstance().localPlayer.ammo = 999999;
        GameManager.GetInstance().localPlayer.GetView().SetHealth(1000000f);

    }

    [CommandHandler]
    static void SetFirerate(float v) {
        Player localPlayer = GameManager.GetInstance().localPlayer;
        // Reads the index of the character currently in use, so the new rate applies to that
        // character only.
        int currentChar = localPlayer.GetView().GetCurrentCharacter();
        GameManager.GetInstance().localPlayer.ChangeFireRate(v, currentChar);
    }

    [CommandHandler]
    static void SetReloadSpeed(float v) {
        Player localPlayer = GameManager.GetInstance().localPlayer;
        int currentChar = localPlayer.GetView().GetCurrentCharacter();

        GameManager.GetInstance().localPlayer.ChangeReloadSpeed(v, currentChar);
    }

    [CommandHandler]
    static void SetDamage(float v) {
        // The float is truncated toward zero by the cast, so 12.9 sets a damage of 12.
        GameManager.GetInstance().localPlayer.damage = (int)v;
    }

    [CommandHandler]
    static void KillAllZombies() {
        NetworkManagerCustom.GetInstance().KillAllZombies();
    }

    [CommandHandler]
    static void SetWave(int v) {
        PhotonNetwork.room.SetWave(v);
    }

    [CommandHandler]
    static void GetAllTheTagsCount(string str) {
        // Logs how many objects carry the given tag, as counted by the AllTheTags helper.
        Debug.Log(PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag(str).Count);
    }

    [CommandHandler]
    static void GetTeam() {
        Debug.Log(GameManager.GetInstance().localPlayer.GetView().GetTeam());
    }

    [CommandHandler]
    static void SetRoomIsOpen(bool b) {
        PhotonNetwork.room.IsOpen = b;
    }

    [CommandHandler]
    static void ToggleRoomIsOpen() {
        // Flips whatever the current open state is; SwitchRoomIsOpen below does the same.
        PhotonNetwork.room.IsOpen = !PhotonNetwork.room.IsOpen;
    }

    [CommandHandler]
    static void SwitchRoomIsOpen() {
        PhotonNetwork.room.IsOpen = !PhotonNetwork.room.IsOpen;
    }

    [CommandHandler]
    static void AddPhotonChatLine(string str) {
        dmPhotonChat.instance.AddLine(str);
    }

    [CommandHandler]
    static void SetAutoAttacker() {
        // Holds the attack input down, fixes damage at 50 and gives very high health, so the
        // player keeps attacking without dying.
        GameManager.GetInstance().localPlayer.isAttackBtnPressed = true;
        GameManager.GetInstance().localPlayer.damage = 50;
        GameManager.GetInstance().localPlayer.GetView().SetHealth(1000000f);
    }

    [CommandHandler]
    static void SetIsAutoFire(bool b) {
        GameManager.GetInstance().isAutoFire = b;
    }

    [CommandHandler]
    static void SetHealthTo1() {
        GameManager.GetInstance().localPlayer.GetView().SetHealth(1f);
    }

    [CommandHandler]
    static void SetHealth(int i) {
        GameManager.GetInstance().localPlayer.GetView().SetHealth(i);
    }

    [CommandHandler]
    static void LeaveRoom(int i) {
        GameManager.GetInstance().leaveRoom();
    }

    [CommandHandler]
    static void SubscribeChatChannel(string str) {
        // Wraps the single name in an array because Subscribe takes a list of channels.
        dmPhotonChat.instance.chatClient.Subscribe(new string[] { str });
    }

    [CommandHandler]
    static void raiseEventTest(RaiseEventCode raiseEvent) {
        NetworkManagerCustom.GetInstance().PerformPhotonRaiseEvent(raiseEvent);
    }

    [CommandHandler]
    static void EnableOutline(bool b) {
        GameManager.GetInstance().localPlayer.SetOutlineEnable(b);
    }

    [CommandHandler]
    static void EnableCharacterDebugPanel(bool b) {
        GameManager.GetInstance().EnableCharacterDebugPanel(b);
    }

    [CommandHandler]
    static void SetTime() {
        // Always passes 2; SetTimeTo passes the caller's value instead.
        NetworkManagerCustom.GetInstance().SetTime(2);
    }

    [CommandHandler]
    static void SetTimeTo(int val) {
        NetworkManagerCustom.GetInstance().SetTime(val);
    }

    [CommandHandler]
    static void SetRoundTime() {
        NetworkManagerCustom.GetInstance().SetRoundTime(2);
    }


    [CommandHandler]
    static void SetStartTime() {
        NetworkManagerCustom.GetInstance().SetStartTime(2);
    }



    [CommandHandler]
    static void ChangeWatchTarget(int i) {
        GameManager.GetInstance().localPlayer.camFollow.SwitchWatchModeTarget(i);
    }

    [CommandHandler]
    static void ChangeToZombie(bool b) {
        Player localPlayer = GameManager.GetInstance().localPlayer;
        localPlayer.Debug_ChangeThisPlayerToZombie(b);

    }

    [CommandHandler]
    static void SetSpreadRange(float v) {
     
    }

    [CommandHandler]
    static void SetAllSendRate(int val) {
        // Sets both the general send rate and the serialize rate to one value; the next two
        // commands set each rate alone.
        PhotonNetwork.sendRate = val;
        PhotonNetwork.sendRateOnSerialize = val;
    }

    [CommandHandler]
    static void SetSendRate(int val) {
        PhotonNetwork.sendRate = val;
    }

    [CommandHandler]
    static void SetSerialSendRate(int val) {
        PhotonNetwork.sendRateOnSerialize = val;
    }

    /**
    * 총알 수 변경.
    **/
    [CommandHandler]
    static void SetAmmo(int val) {
        GameManager.GetInstance().localPlayer.ammo = val;
    }

    [CommandHandler]
    static void ResetZombieModeRound() {
        // Sends the round reset as a Photon raise event through the network manager, not as a
        // local change.
        NetworkManagerCustom.GetInstance().PerformPhotonRaiseEvent(RaiseEventCode.ResetZombieModeRound);
        
    }
    /**
    * 부활 처리.
    **/
    [CommandHandler]
    static void Respawn() {
        GameManager.GetInstance().localPlayer.CmdRespawn();
    }

    [CommandHandler]
    static void RespawnTime() {
        // Only sets a flag on GameManager; whatever reads that flag does the revive.
        GameManager.GetInstance().isInstantReviveButtonPressed = true;
    }


    [CommandHandler]
    static void PlayerNumberChangedEvent() {
        NetworkManagerCustom.GetInstance().PerformPhotonRaiseEvent(RaiseEventCode.PlayerEnterOrExitEvent);
    }

    [CommandHandler]
    static void SetJoystickDynamic(bool b) {
        GameManager.GetInstance().SetJoystickType(b);
    }

    [CommandHandler]
    static void ChangeWorldShader(int val) {
        GameManager.GetInstance().ChangeWorldShader(val);
    }

    [CommandHandler]
    static void EnableSeeThrough(bool b) {
        Color c;
        // When on, the see-through colour is opaque white (alpha 1); when off, it is the same
        // colour with alpha 0.
        if (b)
            c = new Color(1, 1, 1, 1);
        else
            c = new Color(1, 1, 1, 0);
        for (int i = 0; i < GameManager.GetInstance().localPlayer.characterRenderers.Length; ++i) {
            // Sets the colour on each character renderer's material under the shader property name
            // "_SeeThroughColor".
            GameManager.GetInstance().localPlayer.characterRenderers[i].material.SetColor("_SeeThroughColor", c);
            Debug.Log("seethrough");
        }
    }

    [CommandHandler]
    static void tp() {
        // Moves the local player to a fixed world position; the overload with an int below does
        // the same.
        GameManager.GetInstance().localPlayer.gameObject.transform.position = new Vector3(37, 0, 37);
    }
    [CommandHandler]
    static void tp(int i) {
        GameManager.GetInstance().localPlayer.gameObject.transform.position = new Vector3(37, 0, 37);
    }


    [CommandHandler]
    static void ToSpawnObjectsList() {
        dmPerformanceTestManager.instance.ShowSpawnObjectsList();
    }


    /**
    * canvas 밑에 object를 생성해서 그에 따른 drawing 처리량을 본다.
    **/
    [CommandHandler]
    static void spawnCanvasObject(int i, int cnt) {
        // Passes the object index and the count to the performance test manager, which creates
        // them under the canvas.
        dmPerformanceTestManager.instance.SpawnInCanvas(i, cnt);
    }
    /**
    * photon으로 네트워크 오브젝트를 만들고 퍼포먼스 정도를 본다.
    **/
    [CommandHandler]
    static void spawnPhotonObject(int i, int cnt) {
        // Same arguments as spawnCanvasObject, but the objects are created as Photon network
        // objects.
        dmPerformanceTestManager.instance.SpawnPhotonObject(i, cnt);
    }
    /**
    * spawn되어있는 photon object를 모두 제거한다.
    **/
    [CommandHandler]
    static void DestroyAllSpawnedPhotonObject() {
        dmPerformanceTestManager.instance.DestroyAllSpawnedPhotonObject();
    }
}
