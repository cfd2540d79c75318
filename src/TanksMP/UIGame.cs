/*
 * Drives the game scene's on-screen elements: it starts on the team-selection dashboard with the
 * joysticks hidden, and SetUIWithCurrState switches to play mode by hiding the team buttons and
 * showing the dashboard toggle, the controls and the minimap. Each frame it reads the room's
 * remaining, round and start times and formats them as m:ss. The dashboard's name slots are
 * rebuilt from every room player's properties whenever team data changes, and the remaining
 * methods fill the death, respawn, game-over and kill texts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TanksMP
{
    /// <summary>
    /// 게임 씬의 UI: 팀 선택 대시보드, 조이스틱, 시간/웨이브/사망/게임오버 텍스트, 미니맵.
    /// </summary>
    public class UIGame : MonoBehaviour
    {
        public MoveJoystickController moveJoystick;
        public SkillJoystickController attackJoystick;
        public SkillJoystickController[] skillJoystick;
        public Button reloadBtn;
        public Image skillCancelImage;
        public Image autoModeStateImage;
        public Sprite[] autoModeStateSprites;

        // 대시보드: 팀 선택 버튼(0 블루, 1 레드)과 팀*5 + 순번-1 자리의 이름 텍스트
        public GameObject dashboard;
        public GameObject dashboardSwitchButton;
        public Button[] teamSelectButton;
        public new Text[] name;

        public dmMinimapScript minimapScript;

        public Text startGameText;
        public Text timeText;               // 방의 남은 시간 (웨이브 사이 휴식 중에는 int.MaxValue: 표시 안 함)
        public Text roundTimeText;
        public Text startTimeText;
        public Text roundWinnerText;
        public Text waveText;
        public Text waveBonusText;
        public Text leftZombiesText;

        public GameObject respawningPanel;
        public Text deathText;
        public Text spawnDelayText;

        public GameObject gameOverMenu;
        public Text gameOverText;           // 승/패 (좀비 라운드의 roundWinnerText 와 따로)
        public Text ResultText;

        [HideInInspector] public bool isInGame;

        // 팀 선택 화면: 대시보드와 팀 버튼 (씬의 처음 상태), 조작 숨김
        void Start()
        {
            dashboardSwitchButton.SetActive(false);
            setControllerVisible(false);
        }

        // 방의 시간들: 남은 시간, 라운드/시작 시간 (hideAndStopTime 이면 비움)
        void Update()
        {
            if (PhotonNetwork.room == null) return;
            ShowTime(timeText, PhotonNetwork.room.GetTime());
            ShowTime(roundTimeText, PhotonNetwork.room.GetRoundTime());
            ShowTime(startTimeText, PhotonNetwork.room.GetStartTime());
        }

        static void ShowTime(Text t, int sec)
        {
            // A label is left empty for the hide sentinel or int.MaxValue; otherwise minutes and
            // zero-padded seconds are shown, so 125 becomes "2:05".
            t.text = sec == dmTimeCode.hideAndStopTime || sec == int.MaxValue ? string.Empty : sec / 60 + ":" + (sec % 60).ToString("00");
        }

        public void SetUIWithCurrState(GameUIState state)
        {
            isInGame = true;
            for (int i = 0; i < teamSelectButton.Length; i++)
                teamSelectButton[i].gameObject.SetActive(false);
            dashboardSwitchButton.SetActive(true);
            setControllerVisible(true);
            MinimapEnable(true);
        }

        // 대시보드 전환 버튼
        public void SwitchDashboard()
        {
            // The toggle reads activeInHierarchy, so when a parent is inactive the dashboard is
            // switched on rather than off.
            dashboard.SetActive(!dashboard.activeInHierarchy);
        }

        public void ResetDashBoard()
        {
            for (int i = 0; i < name.Length; i++)
                name[i].text = string.Empty;
        }

        // 방의 모든 플레이어 속성으로 대시보드를 다시 채운다
        public void OnTeamDataChanged(PhotonPlayer player)
        {
            ResetDashBoard();
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                // 팀을 아직 고르지 않은 플레이어는 자리가 없다
                int team = p.GetActualTeam();
                int order = p.GetOrder();
                // Players outside teams 0–1 or orders 1–5 are skipped, keeping the index inside
                // the ten slots; team 1, order 3 fills slot 1*5+3−1 = 7.
                if (team < 0 || team > 1 || order < 1 || order > 5) continue;
                name[team * 5 + order - 1].text = p.NickName + "  " + p.GetKill() + " / " + p.GetDeath() + " / " + p.GetAssist();
            }
        }

        // 화면 좌표가 스킬 취소 이미지 사각형 안인가
        public bool IsFingerPosToCancelImage(Vector2 pos)
        {
            RectTransform rt = skillCancelImage.rectTransform;
            Vector2 c = rt.anchoredPosition;
            Vector2 s = rt.sizeDelta;
            // The rectangle is the anchored position plus or minus half the size delta; with
            // centre (100,50) and size (80,40), x 60–140 and y 30–70 count as inside.
            return System.Math.Abs(pos.x - c.x) <= s.x * 0.5f && System.Math.Abs(pos.y - c.y) <= s.y * 0.5f;
        }

        public void MinimapEnable(bool b)
        {
            minimapScript.gameObject.SetActive(b);
        }

        public void ResetMinimap()
        {
            minimapScript.AssignAgain();
        }

        public void setControllerVisible(bool b)
        {
            moveJoystick.SetVisible(b);
            attackJoystick.SetVisible(b);
            for (int i = 0; i < skillJoystick.Length; i++)
                skillJoystick[i].SetVisible(b);
        }

        public void SetDeathText(string killerName, Team team)
        {
            deathText.text = killerName + " (" + team.name + ")에게 처치당했습니다.";
        }

        public void SetSpawnDelay(float time)
        {
            // Rounds up, so 2.1 seconds left shows as 3.
            spawnDelayText.text = (int)System.Math.Ceiling(time) + "초 후 부활";
        }

        public void DisableDeath()
        {
            deathText.text = string.Empty;
            spawnDelayText.text = string.Empty;
        }

        // teamIndex: 0/1 승리 팀, -1 무승부, -2 좀비 서바이벌 전멸, -3 좀비 서바이벌 클리어
        public void SetGameOverText(Team team, int teamIndex)
        {
            string s;
            if (teamIndex == -1) s = "무승부";
            else if (teamIndex == -2) s = "전멸! 게임 종료";
            else if (teamIndex == -3) s = "클리어!";
            else
            {
                // Win or loss comes from comparing the local player's team with teamIndex; the
                // winning team's name follows on a new line.
                s = (PhotonNetwork.player.GetTeam() == teamIndex ? "승리!" : "패배") + "\n" + team.name + " 팀 승리";
            }
            gameOverText.text = s;
        }

        public void ShowGameOver()
        {
            gameOverMenu.SetActive(true);
        }

        public void showKillMessage(string a, string b)
        {
            dmKillTextScript.instance.AddKillText(a + "  =>  " + b);
        }
    }
}
