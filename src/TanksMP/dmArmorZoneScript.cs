/*
 * Once RPC_Activate arrives, each frame this marks every same-team Player within the horizontal
 * radius as armoured, and the owning client schedules the zone's network removal after
 * despawnDelay.
 */
using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 방어 구역: 반경 안의 같은 팀 플레이어는 피해가 절반 (Player.armoredUntil). despawnDelay 뒤 주인이 제거한다.
    /// </summary>
    public class dmArmorZoneScript : Photon.MonoBehaviour
    {
        public float despawnDelay = 5f;
        private float radius = 3f;
        private int ownerTeam;
        private bool activated;

        [PunRPC]
        void RPC_Activate(int teamIndex)
        {
            ownerTeam = teamIndex;
            activated = true;
            if (photonView.isMine) Invoke("Remove", despawnDelay);
        }

        void Update()
        {
            if (!activated) return;
            foreach (Object o in FindObjectsOfType(typeof(Player)))
            {
                Player p = (Player)o;
                if (p.GetView().GetTeam() != ownerTeam) continue;
                Vector3 d = p.transform.position - transform.position;
                // Height is ignored, so the zone acts as a vertical cylinder, not a sphere.
                d.y = 0f;
                // The 0.1 s stamp lapses soon after a player leaves or the zone is removed, so it
                // is refreshed every frame.
                if (d.sqrMagnitude <= radius * radius) p.armoredUntil = Time.time + 0.1f;
            }
        }

        void Remove()
        {
            NetworkManagerCustom.pDestroy(photonView);
        }
    }
}
