using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 투사체 공통: 쏜 플레이어(owner)와 피해량. Player.TakeDamage(dmProjectileBase) 가 읽는다.
    /// </summary>
    public class dmProjectileBase : Photon.MonoBehaviour
    {
        [HideInInspector] public GameObject owner;
        public int damage;
    }
}
