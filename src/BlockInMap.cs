/// <summary>
/// Pairs a chunk position with a position local to that chunk.
/// </summary>
public class BlockInMap {

    public Vector3i chunkPosition;
    public Vector3i localPosition;

    public BlockInMap(Vector3i chunkPosition, Vector3i localPosition) {
        this.chunkPosition = chunkPosition;
        this.localPosition = localPosition;
    }

    void Update() {

    }

}
