/*
 * A console-driven load test. It lists the configured prefabs, instantiates copies of a chosen UI
 * prefab under canvas, and spawns networked Photon objects at random ground positions. Only the
 * networked ones are tracked, so they can all be destroyed together.
 */
using System.Collections.Generic;
using UnityEngine;

// 콘솔 성능 테스트: 캔버스/포톤 오브젝트를 여러 개 만들어 본다.
public class dmPerformanceTestManager : MonoBehaviour
{
    public static dmPerformanceTestManager instance;

    public GameObject[] canvasObjects;       // 캔버스 아래 만들 UI 프리팹
    public Transform canvas;
    public string[] photonObjectNames;       // Resources "Prefabs/" 아래 이름

    private List<GameObject> spawned = new List<GameObject>();

    void Awake()
    {
        instance = this;
    }

    public void ShowSpawnObjectsList()
    {
        for (int i = 0; i < canvasObjects.Length; i++)
            Debug.Log("canvas " + i + ": " + canvasObjects[i].name);
        for (int i = 0; i < photonObjectNames.Length; i++)
            Debug.Log("photon " + i + ": " + photonObjectNames[i]);
    }

    /// <summary>
    /// index must be valid for canvasObjects. The copies are not recorded, so
    /// DestroyAllSpawnedPhotonObject leaves them in place.
    /// </summary>
    public void SpawnInCanvas(int index, int count)
    {
        for (int n = 0; n < count; n++)
        {
            GameObject go = (GameObject)Instantiate(canvasObjects[index], Vector3.zero, Quaternion.identity);
            go.transform.SetParent(canvas);
        }
    }

    public void SpawnPhotonObject(int index, int count)
    {
        for (int n = 0; n < count; n++)
        {
            // x and z are each random in [-10, 10], and y is fixed at 0.
            Vector3 pos = new Vector3(Random.Range(-10f, 10f), 0f, Random.Range(-10f, 10f));
            // The resource path is "Prefabs/" plus the name, so each name must match a prefab
            // under a Resources/Prefabs folder.
            spawned.Add(PhotonNetwork.Instantiate("Prefabs/" + photonObjectNames[index], pos, Quaternion.identity, 0));
        }
    }

    public void DestroyAllSpawnedPhotonObject()
    {
        foreach (GameObject go in spawned)
            PhotonNetwork.Destroy(go.GetComponent<PhotonView>());
        spawned.Clear();
    }
}
