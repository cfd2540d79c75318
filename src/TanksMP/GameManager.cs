/*
 * Coordinates a multiplayer tank match on the local client, reading the room's mode, timers,
 * scores and state from Photon room properties and driving the UI, music, world shaders and fog of
 * war from them. Awake registers the static instance and schedules AdjustMapProperties, which
 * fetches the scene's map properties that ChangeWorldShader and ChangeShowFaction later rely on.
 * During play, IsGameOver is polled by SpawnRoutine while the local player waits to respawn.
 * DisplayGameOver converts the local player's kills, deaths and assists into coins and experience,
 * saves them, and shows the result screen after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using MovementEffects;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TanksMP
{
    public class GameManager : Photon.PunBehaviour
    {
        /// <summary>
        /// Match ends when either team's score in the room reaches this value (see IsGameOver).
        /// </summary>
        public int maxScore = 30;               

        /// <summary>
        /// Assigned in Awake; stays unset if Awake returns early to load the intro scene.
        /// </summary>
        private static GameManager instance;

        [HideInInspector] public Player localPlayer;

        public UIGame ui;
        public Team[] teams;

        public bool enable_auto_change_scene;

        /// <summary>
        /// Seconds the local player waits before respawning; AdjustMapProperties raises it to 30 in
        /// ZombieSurvival.
        /// </summary>
        private int respawnTime = 10;

        /// <summary>
        /// Cumulative wave-clear rewards written by _AddWaveBonusAndDisplay. They are always added
        /// to the account in DisplayGameOver, but only listed in the result text for
        /// ZombieSurvival.
        /// </summary>
        [HideInInspector] public ObscuredInt perWave5BonusExp = 0;
        [HideInInspector] public ObscuredInt perWave5BonusCoin = 0;

        public Text debugText;
        public string[] debugTextArr;

        [HideInInspector] public ObscuredInt clearBonusWave = 0;

        [HideInInspector] public bool isAutoFire = true;

        [HideInInspector] public ObscuredInt[] perWave5Bonus = new ObscuredInt[3];

        /// <summary>
        /// Read by the SpawnRoutine wait loop to skip the remaining delay, then cleared once that
        /// routine finishes.
        /// </summary>
        public bool isInstantReviveButtonPressed;

        public bool isFogMode;

        public GameObject exitGamePanel;

        public bool isShowDebugLabel;
        public AudioClip[] bgm;

        public AudioResources audioResources;
        public ParticleResources particleResources;

        public void SwitchCameraButtonPressed()
        {            
            if (localPlayer)
            {
                // Cycles the follow camera to another watch target on the local player's team.
                localPlayer.camFollow.SwitchWatchModeTarget( localPlayer.GetView().GetTeam() );
            }
        }

        public void EnableCharacterDebugPanel(bool b)
        {
            isShowDebugLabel = b;
        }
       
        public void AddWaveBonusAndDisplay(int wave)
        {
            // Runs through the Timing coroutine scheduler so the bonus text can be cleared five
            // seconds later without blocking the caller.
            Timing.RunCoroutine(_AddWaveBonusAndDisplay(wave));
        }

        public void SwitchAutoButtonPressed()
        {
            AudioManager.Play2D(audioResources.SwitchAutoModeButtonPushed);
            // Goes through the static instance rather than this object; sprite 0 marks auto fire
            // on and sprite 1 marks it off.
            GetInstance().isAutoFire = !GetInstance().isAutoFire;

            if (GetInstance().isAutoFire)
            {
                ui.autoModeStateImage.sprite = ui.autoModeStateSprites[0];
            }
            else
            {
                ui.autoModeStateImage.sprite = ui.autoModeStateSprites[1];
            }
        }

        public void SetJoystickType(bool b)
        {
            ui.moveJoystick.SetType(b);
        }

        /// <summary>
        /// Only waves 5 and 10 pick a tier; any other wave keeps tier 0 and leaves clearBonusWave
        /// unchanged. Totals are summed over tiers 0..lastIndex, so wave 10 gives 5+10 = 15 exp and
        /// 20+40 = 60 coins, while the message shows only that tier's 10 exp and 40 coins.
        /// </summary>
        IEnumerator<float> _AddWaveBonusAndDisplay(int wave)
        {
            int[] clearBonusExp = new int[] {5, 10, 15, 20, 25};
            int[] clearBonusCoin = new int[] {20, 40, 60, 80, 100};
            int lastIndex = 0;

            if (wave == 5)
            {
                clearBonusWave = 5;
                lastIndex = 0;
            }

            if (wave == 10)
            {
                clearBonusWave = 10;
                lastIndex = 1;
            }

            // Reset before summing so repeated calls replace the totals instead of stacking them.
            perWave5BonusExp = 0;
            perWave5BonusCoin = 0;

            for (int i = 0; i < lastIndex + 1; i++)
            {
                perWave5BonusExp += clearBonusExp[i];
                perWave5BonusCoin += clearBonusCoin[i];
            }


            ui.waveBonusText.text = clearBonusWave + "클리어 보너스!\n" + "경험치 + " +
                                    clearBonusExp[lastIndex] + "\n" +
                                    "코인 + " + clearBonusCoin[lastIndex];

            yield return Timing.WaitForSeconds(5);

            ui.waveBonusText.text = string.Empty;
        }

        private dmMapProperties mapProperties;

        void Awake()
        {
            //강제로 끄기.
            if (dmMessageBoxManager.instance != null)
                dmMessageBoxManager.instance.LoadingWindowEnabled(false);

            // Loading the intro scene returns before instance is set, so nothing else in this
            // scene gets registered here.
            if (enable_auto_change_scene)
            {
                if (!PhotonNetwork.connected)
                {
                    SceneManager.LoadScene("intro");
                    return;
                }
            }

            instance = this;

            // With no saved key, haptics default to on; a saved 1 means on and any other value
            // means off.
            if (!PlayerPrefs.HasKey("IsHaptic"))
            {
                isHaptic = true;
            }
            else
            {
                isHaptic = PlayerPrefs.GetInt("IsHaptic") == 1;
            }


            // A missing key reads as 0, so the joystick type defaults to the false setting.
            ui.moveJoystick.SetType(PlayerPrefs.GetInt("IsDynamicJoystick") == 1);

            // Deferred by 0.01 s, so mapProperties is still unset during Awake and anything that
            // touches it must run after this call.
            Invoke("AdjustMapProperties", 0.01f);
        }

        public bool isHaptic;

        void AdjustMapProperties()
        {
            // Takes the first object tagged MapProperties and assumes at least one exists.
            mapProperties = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("MapProperties")[0]
                .GetComponent<dmMapProperties>();

            float volumeNormalized = PlayerPrefs.GetFloat("MusicVolume");
            var cameraAudioSource = Camera.main.GetComponent<AudioSource>();
            cameraAudioSource.volume = volumeNormalized;

            // A saved volume of 0, which is also what a missing key reads as, disables the
            // camera's music source entirely.
            if (volumeNormalized == 0)
            {
                cameraAudioSource.enabled = false;
            }
            else
            {
                cameraAudioSource.enabled = true;
                cameraAudioSource.volume = volumeNormalized;
            }


            // Each supported mode chooses fog on or off, a world shader and the background track.
            // TeamDeathmatch uses the plain diffuse shader and picks a random track.
            if (PhotonNetwork.room.GetMode() == GameMode.TeamDeathmatch)
            {
                isFogMode = false;
                ChangeWorldShader(1);

                var rndVal = UnityEngine.Random.Range(0, AudioManager.instance.musicClips.Length - 1);

                cameraAudioSource.clip = bgm[rndVal];
                cameraAudioSource.Play();
            }

            // Both zombie modes switch to the fog-of-war shader and play track 3.
            if (PhotonNetwork.room.GetMode() == GameMode.Zombie)
            {
                isFogMode = true;

                ChangeWorldShader(0);

                cameraAudioSource.clip = bgm[3]; //배틀 3굳.
                cameraAudioSource.Play();
            }

            if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
            {
                isFogMode = true;

                ChangeWorldShader(0);

                this.respawnTime = 30;

                cameraAudioSource.clip = bgm[3]; //배틀 3굳.
                cameraAudioSource.Play();

                // Only ZombieSurvival starts the zombie counter; CancelWith ends it when this
                // GameObject is destroyed.
                Timing.RunCoroutine(_CountLeftZombies().CancelWith(this.gameObject));
            }

            ui.minimapScript.minimap.sprite = mapProperties.MinimapSprite;
            ui.minimapScript.actualMapWidth = mapProperties.MinimapWidth;
            ui.minimapScript.actualMapHeight = mapProperties.MinimapHeight;
            ui.minimapScript.ResetProperties();
        }


        /// <summary>
        /// Clears the local player first so per-frame checks on localPlayer stop, hides in-game
        /// controls, shows the loading window, then hands the actual room exit to
        /// NetworkManagerCustom.
        /// </summary>
        public void leaveRoom()
        {
            localPlayer = null;

            ui.setControllerVisible(false);
            exitGamePanel.SetActive(false);

            dmMessageBoxManager.instance.LoadingWindowEnabled(true);

            ui.dashboardSwitchButton.SetActive(false);
            NetworkManagerCustom.GetInstance().leaveRoom();
        }


        void Update()
        {
            // Once the room is closed, the exit panel is forced shut. If Escape opens it while the
            // room is closed, this branch hides it again on the next frame.
            if (PhotonNetwork.room != null && !PhotonNetwork.room.IsOpen && exitGamePanel.activeInHierarchy)
            {
                exitGamePanel.SetActive(false);
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (exitGamePanel.activeInHierarchy)
                    {
                        exitGamePanel.SetActive(false);
                    }
                    else
                    {
                        exitGamePanel.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Changes the shader on every world material, so it affects all objects that share those
        /// materials. 0 selects the fog-of-war shader, 1 the plain diffuse shader, and any other
        /// value leaves materials unchanged.
        /// </summary>
        public void ChangeWorldShader(int val)
        {
            //Ufow = 0, Diffuse = 1
            for (int i = 0; i < mapProperties.WorldMaterials.Length; i++)
            {
                switch (val)
                {
                    case 0:
                        mapProperties.WorldMaterials[i].shader = Shader.Find("Mobile/Diffuse_UFOW");
                        break;

                    case 1:
                        mapProperties.WorldMaterials[i].shader = Shader.Find("Mobile/Diffuse");
                        break;
                }
            }
        }

        /// <summary>
        /// A faction of -1 is mapped to 0 before it reaches the fog-of-war manager.
        /// </summary>
        public void ChangeShowFaction(int i)
        {
            if (i == -1)
            {
                //this is probably because of zombiesurvive (FactionNum is -1)
                //FOW manager 는 0 번을 디폴트로 보여줌 
                i = 0;
            }

            mapProperties.fogOfWarManager.ShowFaction(i);
        }


        public static GameManager GetInstance()
        {
            return instance;
        }

        public static bool isMaster()
        {
            return PhotonNetwork.isMasterClient;
        }

        /// <summary>
        /// Picks one of the spawn objects with the given tag at random. If it has a BoxCollider,
        /// the spawn height is pinned to the collider's transform and x/z are sampled inside its
        /// bounds for up to 10 tries; after that the last sample is returned.
        /// </summary>
        public Vector3 GetSpawnPosition(string tagName)
        {
            var objs = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag(tagName);
            //각각이 에디터에서 배치되어있는 Spawn 포인트임.

            var randomObjIndex = UnityEngine.Random.Range(0, objs.Count);

            var spawnPoint = objs[randomObjIndex].transform;

            Vector3 spawn_pos = spawnPoint.position;

            //플레이어가 스폰될 최종 위치.
            BoxCollider bc = spawnPoint.GetComponent<BoxCollider>();

            if (bc != null)
            {
                spawn_pos.y = bc.transform.position.y; //언제나 바닥에 닿아야 잖아?

                //x와 z는 해결해야 하는 거라서.
                var tryCount = 10;
                do
                {
                    spawn_pos.x = UnityEngine.Random.Range(bc.bounds.min.x, bc.bounds.max.x);
                    spawn_pos.z = UnityEngine.Random.Range(bc.bounds.min.z, bc.bounds.max.z);
                    tryCount--;
                } while (!bc.bounds.Contains(spawn_pos) && tryCount > 0);
            }


            return spawn_pos;
        }

        public void DoReloading()
        {
            if (localPlayer)
            {
                localPlayer.DoReloading();
            }
        }

        /// <summary>
        /// Returns true when no tagged player is a zombie, including when there are no players at
        /// all.
        /// </summary>
        public bool CheckIsThereNoZombie()
        {
            var players = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("Player");

            for (int i = 0; i < players.Count; i++)
            {
                var p = players[i].GetComponent<Player>();

                if (p.GetView().GetIsZombie())
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Returns true when every tagged player is a zombie; an empty player list also returns
        /// true.
        /// </summary>
        public bool CheckIsZombieRoundOver()
        {
            var players = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("Player");

            for (int i = 0; i < players.Count; i++)
            {
                var p = players[i].GetComponent<Player>();

                if (!p.GetView().GetIsZombie())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Refreshes every 0.1 s for as long as the coroutine lives. The count of ZombieAI-tagged
        /// objects is shown only while the room's ZS state is waitForClear.
        /// </summary>
        IEnumerator<float> _CountLeftZombies()
        {
            while (true)
            {
                yield return Timing.WaitForSeconds(0.1f);

                if (PhotonNetwork.room.GetZSState() == ZSState.waitForClear)
                {
                    ui.leftZombiesText.text = "남은 좀비: " + PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("ZombieAI").Count;
                }
                else
                {
                    ui.leftZombiesText.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Checks are made in order: time expired, either team at maxScore, then, once the game has
        /// passed WaitForGameStartCondition, too few players. The minimum is 1 player in
        /// ZombieSurvival, at least 1 per team in TeamDeathmatch, and 2 otherwise.
        /// </summary>
        public bool IsGameOver()
        {
            //HashTable으로 검사해서, 게임이 끝나야 하는지 판단.
            if (PhotonNetwork.room.GetTime() <= 0)
            {
                return true;
            }

            var score = PhotonNetwork.room.GetScore();
            if (score[0] >= maxScore || score[1] >= maxScore)
            {
                return true;
            }

            //zombieSurvive 유저가 1명이하일 경우, (게임 시작되었을때에만, 단, 게임 처음부터 좀비 유저 수가 0명일수도 있잖음!!)
            //방이 파괴됨.
            var players = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("Player");
            if (PhotonNetwork.room.GetGameState() > GameStateForMaster.WaitForGameStartCondition)
            {
                if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
                {
                    if (players.Count < 1)
                    {
                        return true;
                    }
                }
                else if (PhotonNetwork.room.GetMode() == GameMode.TeamDeathmatch)
                {
                    var sizes = PhotonNetwork.room.GetSize();
                    if (sizes[0] < 1 || sizes[1] < 1)
                    {
                        return true;
                    }
                }
                else
                {
                    if (players.Count < 2)
                    {
                        return true;
                    }
                }
            }


            // In ZombieSurvival after start, the game ends only when every tagged player is Dead;
            // a single living player returns false.
            if (PhotonNetwork.room.GetGameState() > GameStateForMaster.WaitForGameStartCondition &&
                PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
            {
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].GetComponent<Player>().charState != CharacterLifeState.Dead)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires localPlayer.killedBy to hold an object with a Player component; the death text
        /// uses the killer's name and team.
        /// </summary>
        public void DisplayDeath(bool skipAd = false)
        {
            // get killer
            Player killer = localPlayer.killedBy.GetComponent<Player>();

            // display information
            ui.SetDeathText(killer.GetView().GetName(), teams[killer.GetView().GetTeam()]);
        }

        /// <summary>
        /// The wait ends on whichever comes first: the instant-revive flag, respawnTime elapsing,
        /// or IsGameOver. Checks run every 0.1 s.
        /// </summary>
        public IEnumerator<float> SpawnRoutine()
        {
            //update killfeed
            DisplayDeath();            
            GetInstance().ui.respawningPanel.SetActive(true);
            // reset delay
            float targetTime = Time.time + respawnTime;

            // wait until respawn delay has passed
            while (!isInstantReviveButtonPressed && targetTime - Time.time > 0)
            {
                //게임 종료시에는 강제로 끊어줌.
                if (IsGameOver())
                {
                    //cleaning
                    GetInstance().ui.deathText.text = string.Empty;
                    GetInstance().ui.spawnDelayText.text = string.Empty;

                    break;
                }

                // update display
                ui.SetSpawnDelay(targetTime - Time.time);

                yield return Timing.WaitForSeconds(0.1f);
            }
            
            GetInstance().ui.respawningPanel.SetActive(false);
            // Cleared here so the next death waits the full delay again.
            isInstantReviveButtonPressed = false;
            // reset display
            ui.DisableDeath();
        }

        /// <summary>
        /// Negative team indices are passed to the UI as result codes: -1 draw, -2 done, -3 defeat.
        /// Any other value indexes teams.
        /// </summary>
        public void DisplayGameOver(int teamIndex)
        {
            // disable local player control
            if (localPlayer != null)
            {
                localPlayer.enabled = false;

                localPlayer.camFollow.HideMask(true);
            }

            // Both room timers are set to the hide-and-stop code so the countdown displays stop
            // with the round.
            PhotonNetwork.room.SetRoundTime(dmTimeCode.hideAndStopTime);

            PhotonNetwork.room.SetStartTime(dmTimeCode.hideAndStopTime);

            ui.roundTimeText.enabled = false;
            ui.startTimeText.enabled = false;

            if (teamIndex == -1)
            {
                //무승부
                ui.SetGameOverText(null, -1);
                //draw
            }
            else if (teamIndex == -2)
            {
                //done를 표시
                ui.SetGameOverText(null, -2);
                //done
            }
            else if (teamIndex == -3)
            {
                //패배를 표시함.
                ui.SetGameOverText(null, -3);
            }
            else
            {
                ui.SetGameOverText(teams[teamIndex], teamIndex);
            }


            // Stats stay 0 when there is no local player, so a spectator gains nothing beyond the
            // wave bonus.
            float killPoint = 0;
            float deathPoint = 0;
            float assistPoint = 0;

            if (localPlayer != null)
            {
                killPoint = localPlayer.GetView().GetKill();
                deathPoint = localPlayer.GetView().GetDeath();
                assistPoint = localPlayer.GetView().GetAssist();
            }

            float gainingCoin = 0;
            float gainingExp = 0;

            // Per-mode weights: ZombieSurvival counts kills and assists at 0.1 and deaths fully;
            // Zombie weights all three at 0.3; other modes use them unchanged.
            if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
            {
                killPoint *= 0.1f;
                deathPoint *= 1f;
                assistPoint *= 0.1f;
            }
            else if (PhotonNetwork.room.GetMode() == GameMode.Zombie)
            {
                killPoint *= 0.3f;
                deathPoint *= 0.3f;
                assistPoint *= 0.3f;
            }
            else //Deathmatch
            {
                killPoint *= 1;
                deathPoint *= 1;
                assistPoint *= 1;
            }

            // Casting truncates the weighted values, so in Zombie mode 2 kills (0.6) add 0 to
            // totalkill.
            dmAccountDataManager.instance.totalkill += (int) killPoint;
            dmAccountDataManager.instance.totaldeath += (int) deathPoint;
            dmAccountDataManager.instance.totalassi += (int) assistPoint;

            // Example in Zombie mode with 10 kills, 5 deaths and 0 assists: 3*10 + 0 - 1.5*3 =
            // 25.5 exp, which becomes 255 coins.
            gainingExp = (killPoint * 10) + (assistPoint * 5) - (deathPoint * 3);


            // Clamped so heavy deaths never subtract coins or experience.
            if (gainingExp < 0)
            {
                gainingExp = 0;
            }
            gainingCoin = gainingExp * 10f;



            //강화 게임으로서의 밸런스 강화
            int key_gain = 3;
            // The cast applies before the multiply, so 25.5 exp becomes 25*3 = 75 exp, matching
            // what is added to the account below.
            var expText = (int) gainingExp * key_gain + " 경험치 획득!";
            string coinText = (int) gainingCoin + "코인 획득!";

            if (PhotonNetwork.room.GetMode() == GameMode.ZombieSurvival)
            {
                expText += " + " + perWave5BonusExp + " 보너스";
                coinText += " + " + perWave5BonusCoin + " 보너스";
            }

            ui.ResultText.text = coinText + "\n" + expText;

            dmAccountDataManager.instance.coin += (int) gainingCoin + perWave5BonusCoin;
            //                  위 dmAccountDataManager 는 AntiCheatObscured 을 쓰고 있음.

            dmAccountDataManager.instance.exp += (int) gainingExp * key_gain + perWave5BonusExp;

            dmAccountDataManager.instance.totalrecord++;


            // Saves the updated account after the rewards have been added.
            HttpMgr.instance.saveGameData.Perform();

            // CancelWith stops the delayed result screen if this GameObject is destroyed within
            // the 3 s wait.
            Timing.RunCoroutine(DisplayGameOver_Co().CancelWith(this.gameObject));
        }

        IEnumerator<float> DisplayGameOver_Co()
        {
            yield return Timing.WaitForSeconds(3f);

            ui.ShowGameOver();
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Rebuilds the whole label from debugTextArr, with each entry ending in a newline.
        /// </summary>
        public void reDrawDebugText()
        {
            debugText.text = string.Empty;

            for (int i = 0; i < debugTextArr.Length; i++)
            {
                debugText.text = debugText.text + debugTextArr[i] + "\n";
            }
        }

        /// <summary>
        /// col must be a valid index into debugTextArr; the full label is redrawn on every call.
        /// </summary>
        public void setDebugText(int col, string str)
        {
            debugTextArr[col] = str;
            reDrawDebugText();
        }
    }

    /// <summary>
    /// Serializable so team entries can be edited in the inspector through GameManager.teams; team
    /// indices from the room index this array.
    /// </summary>
    [Serializable]
    public class Team
    {
        public string name; // name of the team
        public Material material; // color/material of team, used for units

        public Transform spawn; // spawn position of the team
    }
}
