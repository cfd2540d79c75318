using UnityEngine;
using UnityEngine.UI;

namespace TanksMP
{
    // 방 목록의 한 줄 (roomItem 프리팹): 방 정보 표시, 입장
    public class roomInfo : MonoBehaviour
    {
        public Text text_RoomName;
        public Text text_PlayerCount;
        public Text text_GameMode;

        public string roomName;
        public string password = "@None";

        public void GetInfo(RoomInfo info)
        {
            roomName = info.Name;
            object pw = info.CustomProperties["PassWord"];
            password = pw as string ?? "@None";
            text_RoomName.text = info.Name;
            if (text_PlayerCount != null) text_PlayerCount.text = info.PlayerCount + "/" + info.MaxPlayers;
            if (text_GameMode != null)
            {
                object mode = info.CustomProperties["GameMode"];
                text_GameMode.text = mode == null ? "" : ModeName((GameMode)mode);
            }
        }

        static string ModeName(GameMode mode)
        {
            switch (mode)
            {
                case GameMode.Zombie: return "좀비";
                case GameMode.ZombieSurvival: return "좀비 서바이벌";
                default: return "팀 데스매치";
            }
        }

        public void EnterRoom()
        {
            PhotonNetwork.automaticallySyncScene = true;
            PhotonNetwork.JoinRoom(roomName);
        }
    }
}
