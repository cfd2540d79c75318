using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 지뢰: 주인 팀에게만 보이고, 닿은 적에게 피해를 준 뒤 사라진다 (판정은 마스터 클라이언트).
    /// </summary>
    public class dmProjectileMine : dmProjectileBase
    {
        public GameObject explosionFX;
        public AudioClip explosionClip;
        [HideInInspector] public bool isVisible = true;
        private int ownerTeam;

        [PunRPC]
        void RPC_Activate(int ownerViewID, int damage, float lifetime)
        {
            PhotonView view = PhotonView.Find(ownerViewID);
            owner = view.gameObject;
            this.damage = damage;
            ownerTeam = view.GetTeam();
            SetThisMineVisibleWithMyTeamIndex(PhotonNetwork.player.GetTeam());

            if (photonView.isMine) Invoke("DestroyMineWithoutFX", lifetime);
        }

        // 같은 팀에게만 보인다
        public void SetThisMineVisibleWithMyTeamIndex(int myTeamIndex)
        {
            isVisible = myTeamIndex == ownerTeam;
            foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = isVisible;
        }

        // owner 는 RPC_Activate 가 정한다: 그 전에는 아무것도 하지 않는다
        void OnTriggerEnter(Collider col)
        {
            if (owner == null || !PhotonNetwork.isMasterClient) return;
            Player p = col.gameObject.GetComponent<Player>();
            if (p == null || p.charState == CharacterLifeState.Dead || p.GetView().GetTeam() == ownerTeam) return;

            p.TakeDamage(this);
            RPC_Explode();
            photonView.RPC("RPC_Explode", PhotonTargets.Others);
            NetworkManagerCustom.pDestroy(photonView);
        }

        [PunRPC]
        void RPC_Explode()
        {
            PoolManager.Spawn(explosionFX, transform.position, transform.rotation);
            AudioManager.Play3D(explosionClip, transform.position, 0f);
            gameObject.SetActive(false);
        }

        // 효과 없이 제거 (주인이 죽거나 좀비가 될 때, 수명이 다할 때)
        public void DestroyMineWithoutFX()
        {
            gameObject.SetActive(false);
            if (photonView.isMine || PhotonNetwork.isMasterClient) NetworkManagerCustom.pDestroy(photonView);
        }
    }
}
