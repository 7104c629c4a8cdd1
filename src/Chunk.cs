using UnityEngine;
using ThreadUnity;

/// <summary>
/// A 16x16x16 part of the world. Its GameObject (under the Map object, at position * 16) holds
/// the mesh: vertices are local, so the block at local cell c spans c - 0.5 .. c + 0.5.
/// </summary>
public class Chunk {
    public const int SIZE = 16;

    public Vector3i position;
    public BlockData[,,] blocks = new BlockData[SIZE, SIZE, SIZE];

    private GameObject gameObject;
    private MeshFilter meshFilter;
    private MeshCollider meshCollider;
    private Mesh colliderMesh;
    private Mesh renderMesh;

    public Chunk(Vector3i position) {
        this.position = position;
    }

    /// <summary>
    /// Floor division, so -1 is in chunk -1.
    /// </summary>
    public static Vector3i ToChunkPosition(Vector3i worldPos) {
        return new Vector3i(worldPos.x >> 4, worldPos.y >> 4, worldPos.z >> 4);
    }

    public static Vector3i ToLocalPosition(Vector3i worldPos) {
        return new Vector3i(worldPos.x & (SIZE - 1), worldPos.y & (SIZE - 1), worldPos.z & (SIZE - 1));
    }

    public void Save() {
        MapSaverFactory.GetMapSaver().SaveChunk(this);
    }

    /// <summary>
    /// Builds the meshes from the blocks and light on the calling thread, then puts them on the
    /// GameObject on the main thread and shows the chunk's prefab objects. Returns when done.
    /// </summary>
    public void Build() {
        MeshBuilder solid = new MeshBuilder();
        MeshBuilder other = new MeshBuilder();
        Vector3i origin = new Vector3i(position.x * SIZE, position.y * SIZE, position.z * SIZE);
        for (int z = 0; z < SIZE; z++) {
            for (int y = 0; y < SIZE; y++) {
                for (int x = 0; x < SIZE; x++) {
                    Block block = blocks[z, y, x].block;
                    if (block != null) {
                        block.Build(origin + new Vector3i(x, y, z), new Vector3(x, y, z), solid, other);
                    }
                }
            }
        }

        ThreadsManager.ExecInMainThread(delegate() {
            if (gameObject == null) {
                CreateGameObject();
            }
            colliderMesh = solid.ToMesh(colliderMesh);
            meshCollider.sharedMesh = null;
            meshCollider.sharedMesh = colliderMesh;
            if (other.IsEmpty()) {
                meshFilter.sharedMesh = colliderMesh;
            } else {
                solid.Add(other);
                renderMesh = solid.ToMesh(renderMesh);
                meshFilter.sharedMesh = renderMesh;
            }

            foreach (BlockData data in blocks) {
                if (data.associatedObject != null) {
                    if (!data.associatedObject.activeSelf) {
                        data.associatedObject.SetActive(true);
                    }
                    // Each rebuild, the prefab takes its cell's light and its neighbours (a fence's rails) anew.
                    data.associatedObject.GetComponent<Prefab>().OnBuild(new Vector3i(data.associatedObject.transform.position), data.GetDirection());
                }
            }
        }, true);
    }

    void CreateGameObject() {
        gameObject = new GameObject();
        gameObject.name = "Chunk " + position;
        gameObject.transform.parent = Map.Instance.transform;
        gameObject.transform.position = new Vector3(position.x * SIZE, position.y * SIZE, position.z * SIZE);
        meshFilter = gameObject.AddComponent<MeshFilter>();
        gameObject.AddComponent<MeshRenderer>();
        meshCollider = gameObject.AddComponent<MeshCollider>();
    }
}
