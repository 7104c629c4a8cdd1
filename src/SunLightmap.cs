/// <summary>
/// Sunlight, a level 0..15 per world cell: 15 straight down from the sky through cells that let
/// light through, then spreading one level less a step like block light. Outside the world it
/// is 15.
/// </summary>
public class SunLightmap : Lightmap {

    public SunLightmap(int sizeX, int sizeY, int sizeZ) : base(sizeX, sizeY, sizeZ) {
        outside = 15;
    }

    public byte GetLight(Vector3i chunkPos, Vector3i localPos, int worldY) {
        return GetLight(chunkPos.x * Chunk.SIZE + localPos.x, worldY, chunkPos.z * Chunk.SIZE + localPos.z);
    }

    protected override byte GetSourceLevel(BlockData data, ref bool sky) {
        if (sky && data.IsAlpha()) {
            return 15;
        }
        sky = false;
        return 0;
    }
}
