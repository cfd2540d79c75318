/*
 * Keeps reusable instances of one prefab in two lists: active for objects handed out and inactive
 * for objects waiting to be reused. Awake registers the pool with PoolManager and preloads
 * instances when a prefab is assigned. Spawn takes an inactive object, or creates a new one if the
 * cap allows, and Despawn returns it to the inactive list. Both broadcast a message to the object
 * and keep it parented under the pool. The remaining methods delay a despawn or destroy inactive
 * objects to shrink the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TanksMP
{

    /// <summary>
    /// Pairs an instance with a delay in seconds for DespawnInTime.
    /// </summary>
    [System.Serializable]
    public class PoolTimeObject
    {
        public GameObject instance;
        public float time;
    }




    public class Pool : MonoBehaviour
    {

        public GameObject prefab;
        public int preLoad = 0;
        /// <summary>
        /// When true, Spawn returns null instead of instantiating once active.Count reaches
        /// maxCount; reusing inactive objects is never capped.
        /// </summary>
        public bool limit = false;
        public int maxCount;
        [HideInInspector]
        public List<GameObject> active = new List<GameObject>();
        [HideInInspector]
        public List<GameObject> inactive = new List<GameObject>();




        public void Awake()
        {
            if (prefab == null) return;
            PoolManager.Add(this);
            PreLoad();
        }

        public void PreLoad()
        {
            if (prefab == null)
            {
                Debug.LogWarning("Prefab in pool empty! No Preload happening. Please check references.");
                return;
            }
            // Starts from totalCount, so a repeat call only tops up to preLoad, and active objects
            // count too. For example, 3 existing and preLoad 5 creates 2.
            for (int i = totalCount; i < preLoad; i++)
            {
                GameObject _instance = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                _instance.transform.SetParent(transform);
                Rename(_instance.transform);
                _instance.SetActive(false);
                inactive.Add(_instance);
            }
        }

        private void Rename(Transform instance)
        {
            // The suffix uses totalCount + 1 before the instance joins a list and is padded to
            // three digits. For example, the first preload gets "001".
            instance.name = instance.name + (totalCount + 1).ToString("#000");
        }

        public GameObject Spawn(Vector3 position, Quaternion rotation)
        {
            GameObject _instance;
            Transform _instanceTrans;

            if (inactive.Count > 0)
            {
                // Takes from the front while Despawn appends at the back, so the oldest returned
                // object is reused first.
                _instance = inactive[0];
                inactive.RemoveAt(0);
                _instanceTrans = _instance.transform;
            }
            else
            {
                // Callers must handle null when the cap is reached.
                if (limit && active.Count >= maxCount) return null;
                _instance = Instantiate(prefab);
                _instanceTrans = _instance.transform;
                Rename(_instanceTrans);
            }
            _instanceTrans.position = position;
            _instanceTrans.rotation = rotation;

            // Re-parents the object in case it was moved elsewhere while it was active.
            if (_instanceTrans.parent != this.transform)
            {
                _instanceTrans.parent = transform;
            }
            active.Add(_instance);
            _instance.SetActive(true);
            _instance.BroadcastMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
            return _instance;
        }


        public void Despawn(GameObject instance)
        {
            // Unknown or already despawned objects only log a warning.
            if (!active.Contains(instance))
            {
                Debug.LogWarning("Can't despawn - Instance not found: " + instance.name + " in Pool " + this.name);
                return;
            }

            if (instance.transform.parent != transform)
            {
                instance.transform.parent = transform;
            }
            active.Remove(instance);
            inactive.Add(instance);

            // Broadcast before deactivation so receivers still get it.
            instance.BroadcastMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
            instance.SetActive(false);
        }

        public void Despawn(GameObject instance, float time)
        {
            PoolTimeObject obj = new PoolTimeObject();
            obj.instance = instance;
            obj.time = time;
            StartCoroutine(DespawnInTime(obj));
        }

        IEnumerator DespawnInTime(PoolTimeObject timeObject)
        {
            GameObject instance = timeObject.instance;
            float timer = Time.time + timeObject.time;
            // Polls each frame until the deadline passes or something else deactivates the object
            // first.
            while (instance.activeInHierarchy && Time.time < timer)
            {
                yield return null;
            }
            // An object already inactive is skipped, so no warning is logged.
            if (!instance.activeInHierarchy) yield break;
            Despawn(instance);
        }

        public void DestroyUnused(bool limitToPreLoad)
        {
            if (limitToPreLoad)
            {
                // Keeps the first preLoad entries. For example, with 8 inactive and preLoad 5,
                // indices 7, 6 and 5 are destroyed and then RemoveRange(5, 3) drops them.
                for (int i = inactive.Count - 1; i >= preLoad; i--)
                {
                    Destroy(inactive[i]);
                }
                // With preLoad or fewer inactive, there is nothing to remove.
                if (inactive.Count > preLoad)
                {
                    inactive.RemoveRange(preLoad, inactive.Count - preLoad);
                }
            }
            else
            {
                for (int i = 0; i < inactive.Count; i++)
                {
                    Destroy(inactive[i]);
                }
                inactive.Clear();
            }
        }

        public void DestroyCount(int count)
        {
            if (count > inactive.Count)
            {
                Debug.LogWarning("Destroy Count value: " + count + " is greater than inactive Count: " + inactive.Count +
                                 ". Destroying all available inactive objects of type: " + prefab.name +
                                 ". Use DestroyUnused(false) instead to achieve the same."
                                 );
                DestroyUnused(false);
                return;
            }


            // Destroy leaves the list untouched, so the bound stays fixed. For example, with 6
            // inactive and count 2, indices 5 and 4 are destroyed and then RemoveRange(4, 2) drops
            // them.
            for (int i = inactive.Count - 1; i >= inactive.Count - count; i--)
            {
                Destroy(inactive[i]);
            }
            inactive.RemoveRange(inactive.Count - count, count);
        }


        private int totalCount
        {
            get
            {
                return active.Count + inactive.Count;
            }
        }

        /// <summary>
        /// Only empties the lists; instances parented under the pool go with its hierarchy.
        /// </summary>
        private void OnDestroy()
        {
            active.Clear();
            inactive.Clear();
        }

    }
}
