/*
 * Builds a row of terrain chunks 1000 units apart along z. It spawns AutoSpawn chunks on Awake and
 * another each time the camera controller passes the spawn threshold. Each new chunk is linked to
 * its neighbours, and the oldest chunk is dropped once the count goes over MaxChunks.
 */
using System.Collections.Generic;
using UnityEngine;

// spawns terrain chunks ahead of the camera and removes old ones
[ExecuteInEditMode]
public class DesertPathSpawner : MonoBehaviour
{

    private int _index = 0;
    public GameObject Prefab;
    private readonly List<Terrain> _terrainList = new List<Terrain>();
    
    public int MaxChunks = 2;
    public int AutoSpawn = 2;
    private float _nextSpawnPos;

    private void Awake()
    {
        // Resetting the index and list means a fresh Awake, including in edit mode, starts the row
        // again at z 0.
        _index = 0;
        _terrainList.Clear();
        for (int i = 0; i < AutoSpawn; i++)
        {
            SpawnNextChunk();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!ReferenceEquals(CameraController.Instance, null)  && CameraController.Instance.transform.position.z >
            _nextSpawnPos)
        {
            SpawnNextChunk();
        }
    }

    [ContextMenu("Spawn Next Chunk")]
    public void SpawnNextChunk()
    {
        GameObject obj = Instantiate(Prefab, new Vector3(0, 0, 1000 * (_index++)), Quaternion.identity);
        obj.transform.parent = transform;
        // Spawned chunks are flagged not to be saved, so chunks created in edit mode do not end up
        // stored in the scene.
        obj.hideFlags = HideFlags.DontSave;
        // After chunk n spawns the index is n+1, so the threshold is the start of chunk n-1; e.g.
        // after chunk 3 at z 3000, the next spawn waits until the camera is past z 2000.
        _nextSpawnPos = 1000 * (_index - 2);
        var newT = obj.GetComponent<Terrain>();
        var desertT = obj.GetComponent<DesertTerrain>();
        desertT.DuplicateTerrain = true;
        _terrainList.Add(newT);

        // Only the last two entries are relinked: the new chunk gets the previous chunk as its
        // neighbour, and the previous chunk gains the new chunk in the other slot. Null is used at
        // either end.
        for (int i = Mathf.Max(0, _terrainList.Count - 2); i < _terrainList.Count; i++)
        {
            // tell it what it's neighbors are
            _terrainList[i].SetNeighbors(null, i < _terrainList.Count - 1 ? _terrainList[i + 1] : null, null,
                i > 0 ? _terrainList[i - 1] : null);
        }

        // Trims the list back to MaxChunks by removing the oldest chunk. Destroy only works during
        // play, so edit mode uses DestroyImmediate.
        if (_terrainList.Count > MaxChunks)
        {
            if(Application.isPlaying)
                Destroy(_terrainList[0].gameObject);
            else
                DestroyImmediate(_terrainList[0].gameObject);
            
            _terrainList.RemoveAt(0);
        }
    }
}
