using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 맵에 놓인 파워업 생성기. 파워업을 자식으로 만들고 자신을 넘겨준다 (Powerup.spawner).
    /// 사용된 파워업은 Destroy RPC 로 모든 클라이언트에서 숨기고 respawnTime 뒤 다시 보인다.
    /// </summary>
    public class ObjectSpawner : Photon.MonoBehaviour
    {
        public GameObject prefab;
        public float respawnTime = 10f;
        [HideInInspector] public GameObject obj;

        void Start()
        {
            obj = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
            obj.transform.SetParent(transform);
            // Powerup.Start 전에 넘겨준다
            obj.GetComponent<Powerup>().spawner = this;
        }

        [PunRPC]
        void Destroy()
        {
            // OnDespawn 이 소리를 내고 SetRespawn 을 부른다 (비활성 오브젝트엔 메시지가 안 가므로 먼저)
            obj.BroadcastMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
            obj.SetActive(false);
        }

        // respawnTime (+ delay) 뒤에 다시 나타난다
        public void SetRespawn(float delay)
        {
            Invoke("Respawn", respawnTime + delay);
        }

        void Respawn()
        {
            obj.SetActive(true);
        }
    }
}
