using System.Collections.Generic;
using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// 프리팹마다 하나의 Pool. 등록된 풀이 없는 프리팹은 실행 중에 풀을 만든다.
    /// </summary>
    public static class PoolManager
    {
        private static Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();

        public static void Add(Pool pool)
        {
            pools[pool.prefab] = pool;
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            Pool pool;
            // 씬이 바뀌면 풀도 없어진다
            if (!pools.TryGetValue(prefab, out pool) || pool == null)
            {
                // Awake 는 prefab 이 비어 있어 등록하지 않으므로 여기서 등록한다
                pool = new GameObject(prefab.name + "Pool").AddComponent<Pool>();
                pool.prefab = prefab;
                Add(pool);
            }
            return pool.Spawn(position, rotation);
        }

        public static void Despawn(GameObject instance, float delay)
        {
            foreach (Pool pool in pools.Values)
                if (pool.active.Contains(instance)) { pool.Despawn(instance, delay); return; }
        }
    }
}
