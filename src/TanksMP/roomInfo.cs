/*
 * Fills one room-list row from a Photon RoomInfo. It reads the password, mode and map from custom
 * properties and falls back when a room lacks them. EnterRoom joins that room by name.
 */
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
        public Text text_Map;

        public string roomName;
        public string password;

        public void GetInfo(RoomInfo info)
        {
            roomName = info.Name;
            // 이 게임이 만들지 않은 방은 속성이 없다
            object pw = info.CustomProperties["PassWord"];
            // A missing or non-string password becomes the "@None" sentinel.
            password = pw as string ?? "@None";
            text_RoomName.text = info.Name;
            text_PlayerCount.text = info.PlayerCount + "/" + info.MaxPlayers;
            object mode = info.CustomProperties["GameMode"];
            text_GameMode.text = mode == null ? "" : ModeName((GameMode)mode);
            object map = info.CustomProperties["MapNumber"];
            // MapNumber is 1-based, so map 1 reads mapDatas[0].
            text_Map.text = map == null ? "" : UIMain.GetInstance().mapDatas[(int)map - 1].mapName;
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
            // Set before joining so that this client loads whatever scene the master client has
            // loaded.
            PhotonNetwork.automaticallySyncScene = true;
            PhotonNetwork.JoinRoom(roomName);
        }
    }
}
