using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 보이기만 하는 투사체: from 에서 to 까지 speed 로 날아간다 (힐링 미사일). 풀 반환은 PoolParticle 이 한다.
    /// </summary>
    public class dmDummyProjectile : MonoBehaviour
    {
        private float speed = 40f;
        [HideInInspector] public bool arrived = true;
        private Vector3 from, to;
        private float t, duration;

        public void Activate(Vector3 from, Vector3 to)
        {
            this.from = from;
            this.to = to;
            transform.position = from;
            duration = (to - from).magnitude / speed;
            t = 0f;
            arrived = false;
        }

        void Update()
        {
            if (arrived) return;
            t += Time.deltaTime / duration;
            transform.position = Vector3.Lerp(from, to, System.Math.Min(t, 1f));
            arrived = t >= 1f;
        }
    }
}
