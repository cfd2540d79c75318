/*
 * Moves and fights a networked zombie: only the master client steers it each frame toward the
 * nearest living Player, turning and stepping on the flat XZ plane until within attack range, then
 * dealing damage at most once per attack interval. Hits from any client are funnelled to the
 * master, which lowers health, credits the attacker's view with a kill and kills the zombie. Death
 * is set locally, sent to the other clients, and the master removes the object from the network a
 * second later.
 */
using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 좀비 서바이벌의 AI 좀비. 마스터 클라이언트가 가장 가까운 살아 있는 플레이어를 쫓아가
    /// 사거리 안에서 공격한다 (Player.TakeDamageFromAI). 체력이 다하면 죽고 네트워크에서 제거된다.
    /// </summary>
    public class AIPathCustom : Photon.MonoBehaviour
    {
        public AIState aiState = AIState.alive;
        public float maxHealth = 100f;
        public float speed = 3f;
        public int attackDamage = 10;
        [HideInInspector] public Player target;

        private float attackRange = 1.5f;
        private float attackInterval = 1f;
        private float health;
        private float nextAttack;

        void Awake()
        {
            health = maxHealth;
        }

        void Update()
        {
            if (aiState == AIState.dead || !PhotonNetwork.isMasterClient) return;

            target = FindTarget();
            if (target == null) return;

            Vector3 d = target.transform.position - transform.position;
            d.y = 0f;
            float dist = d.magnitude;
            if (dist > 0.001f) transform.rotation = Quaternion.LookRotation(d);

            if (dist > attackRange)
            {
                // The step is capped so the zombie halts at 90% of attack range instead of
                // overshooting; at speed 3 and 0.1 s the step is 0.3, but at distance 1.6 only 1.6
                // − 1.35 = 0.25.
                float step = System.Math.Min(speed * Time.deltaTime, dist - attackRange * 0.9f);
                transform.position = transform.position + d * (step / dist);
            }
            else if (Time.time >= nextAttack)
            {
                nextAttack = Time.time + attackInterval;
                target.TakeDamageFromAI(attackDamage);
            }
        }

        Player FindTarget()
        {
            Player best = null;
            float bestDist = float.PositiveInfinity;
            foreach (Object o in FindObjectsOfType(typeof(Player)))
            {
                Player p = (Player)o;
                if (p.charState == CharacterLifeState.Dead) continue;
                float sq = (p.transform.position - transform.position).sqrMagnitude;
                if (sq < bestDist) { bestDist = sq; best = p; }
            }
            return best;
        }

        // 플레이어의 사격이 맞았을 때 (쏜 클라이언트에서 호출; 판정은 마스터)
        public void TakeDamageByRaycast(int attackerViewID, float damage)
        {
            if (PhotonNetwork.isMasterClient) RPC_TakeDamage(attackerViewID, damage);
            else photonView.RPC("RPC_TakeDamage", PhotonTargets.MasterClient, attackerViewID, damage);
        }

        [PunRPC]
        void RPC_TakeDamage(int attackerViewID, float damage)
        {
            if (aiState == AIState.dead) return;
            health -= damage;
            if (health > 0f) return;
            PhotonView.Find(attackerViewID).AddKill(1);
            RPC_Kill();
        }

        // 즉시 죽인다 (콘솔 KillAllZombies, 체력 0). 죽은 좀비는 1초 뒤 네트워크에서 제거된다
        public void RPC_Kill()
        {
            // The dead check makes repeated kills harmless; only the master broadcasts RPC_Dead
            // and schedules removal, so other callers merely mark it dead.
            if (aiState == AIState.dead) return;
            RPC_Dead();
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("RPC_Dead", PhotonTargets.Others);
                Invoke("RemoveFromNetwork", 1f);
            }
        }

        [PunRPC]
        void RPC_Dead()
        {
            aiState = AIState.dead;
        }

        void RemoveFromNetwork()
        {
            NetworkManagerCustom.pDestroy(photonView);
        }
    }
}
