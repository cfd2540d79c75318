using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 보이기만 하는 투사체: from 에서 to 까지 speed 로 날아간다 (힐링 미사일).
    /// </summary>
    public class dmDummyProjectile : MonoBehaviour
    {
        public float speed = 40f;
        [HideInInspector] public bool arrived = true;
        private Vector3 from, to;
        private float t, duration;

        public void Activate(Vector3 from, Vector3 to)
        {
            this.from = from;
            this.to = to;
            transform.position = from;
            duration = speed > 0f ? (to - from).magnitude / speed : 0f;
            t = 0f;
            arrived = false;
            if (duration <= 0f) Arrive();
        }

        void Update()
        {
            if (arrived) return;
            t += Time.deltaTime / duration;
            transform.position = Vector3.Lerp(from, to, System.Math.Min(t, 1f));
            if (t >= 1f) Arrive();
        }

        void Arrive()
        {
            arrived = true;
            transform.position = to;
            // PoolParticle 이 있으면 그쪽이 반환한다
            if (GetComponent<PoolParticle>() == null) PoolManager.Despawn(gameObject, 0f);
        }
    }
}
