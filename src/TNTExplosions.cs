using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Needs a Builder on the same GameObject; miniDig calls it for every blasted cell.
/// </summary>
public class TNTExplosions : MonoBehaviour
{
    //List all the TNT that will explode
    List<Vector3i> explosionsQueue = new List<Vector3i>();

    //Builder variable reference
    private Builder builder;

    //Counter of explosions made
    private int explosionsCounter = 0;

    //Radius of the explosion (how many blocks aproximately will be blasted)
    private int radius = 4;

	// Use this for initialization
	void Awake ()
    {
        //Reference the builder
        builder = this.GetComponent<Builder>();

        //Load the explosion sphere
        explosionSphere = PrefabList.Load("Explosion");

	}
	
    //Init the explosion
    public void StartExplosion(Vector3i pos)
    {
        //Add to the ones there will explode
        explosionsQueue.Add(pos);

        //Register the last exploted chunk
        this.lastExplodedChunk = Map.Instance.GetChunkPosition(pos);

        //Init the coroutine explosion
        StartCoroutine(ExplosionsChain());

    }

    //Visual explosion
    GameObject explosionSphere;


    //Coroutine explosion
    IEnumerator ExplosionsChain()
    {
        // The condition is re-read every pass, so TNT queued by miniDig during a blast joins the
        // same chain, one blast per frame. Once drained, the queue is cleared, the counter reset
        // and the chunk save started.
        while (explosionsQueue.Count > explosionsCounter)
        {
            //Start the explosion
            Explode(explosionsQueue[explosionsCounter]);

            //Counter increase
            explosionsCounter++;

            //wait a frame
            yield return null;
        }

        //Clear the list
        explosionsQueue.Clear();

        //Reset the counter
        explosionsCounter = 0;

        //Save the Chunks
        StartCoroutine(Map.Instance.saveChunksInQueue());
    }

    //Last exploded X chunk
    Vector3i lastExplodedChunk;

    //Explosion logic
    void Explode(Vector3i pos)
    {
        //Some aux variables
        int x = pos.x;
        int y = pos.y;
        int z = pos.z;

        //Show the visual explosion
        Object.Instantiate(explosionSphere, (Vector3)pos, Quaternion.identity);

        //Calculate the sphere shaped explosion
        for (int i = 0; i <= radius; i++)
        {
            // Each pass i visits the surface of the cube of half-size i. It covers the whole x =
            // -i and x = i faces, then the y faces and z faces without the cells already visited.
            // At i = 0 both x passes land on the centre, so it is dug twice.
            int _x = -i;
            int _y = -i;
            for (; _y <= i; _y++)
            {
                for (int _z = -i; _z <= i; _z++)
                {
                    // The distance test trims the cube's corners. With radius 4, offset (4,0,0)
                    // gives 4 and is dug, while offset (3,3,0) gives about 4.24 and is not.
                    float distance = GetHypotenuse(x + _x, y + _y, z + _z, pos);
                    if (distance <= radius)
                    {
                        Vector3i explodePos = new Vector3i(x + _x, y + _y, z + _z);
                        miniDig(explodePos);
                    }
                }
            }
            _x = i;
            _y = -i;
            for (; _y <= i; _y++)
            {
                for (int _z = -i; _z <= i; _z++)
                {
                    float distance = GetHypotenuse(x + _x, y + _y, z + _z, pos);
                    if (distance <= radius)
                    {
                        Vector3i explodePos = new Vector3i(x + _x, y + _y, z + _z);
                        miniDig(explodePos);
                    }
                }
            }
            _y = -i;
            for (_x = -i + 1; _x <= i - 1; _x++)
            {
                for (int _z = -i; _z <= i; _z++)
                {
                    float distance = GetHypotenuse(x + _x, y + _y, z + _z, pos);
                    if (distance <= radius)
                    {
                        Vector3i explodePos = new Vector3i(x + _x, y + _y, z + _z);
                        miniDig(explodePos);
                    }
                }
            }
            _y = i;
            for (_x = -i + 1; _x <= i - 1; _x++)
            {
                for (int _z = -i; _z <= i; _z++)
                {
                    float distance = GetHypotenuse(x + _x, y + _y, z + _z, pos);
                    if (distance <= radius)
                    {
                        Vector3i explodePos = new Vector3i(x + _x, y + _y, z + _z);
                        miniDig(explodePos);
                    }
                }
            }
            int _z1 = -i;
            for (_x = -i + 1; _x <= i - 1; _x++)
            {
                for (_y = -i + 1; _y <= i - 1; _y++)
                {
                    float distance = GetHypotenuse(x + _x, y + _y, z + _z1, pos);
                    if (distance <= radius)
                    {
                        Vector3i explodePos = new Vector3i(x + _x, y + _y, z + _z1);
                        miniDig(explodePos);
                    }
                }
            }
            _z1 = i;
            for (_x = -i + 1; _x <= i - 1; _x++)
            {
                for (_y = -i + 1; _y <= i - 1; _y++)
                {
                    float distance = GetHypotenuse(x + _x, y + _y, z + _z1, pos);
                    if (distance <= radius)
                    {
                        Vector3i explodePos = new Vector3i(x + _x, y + _y, z + _z1);
                        miniDig(explodePos);
                    }
                }
            }
        }

        //Dig the TNT
        float centreDistance = GetHypotenuse(x, y, z, pos);
        if (centreDistance <= radius)
        {
            // centreDistance is the centre's distance to itself, 0, so this always runs. It writes
            // back whatever miniDig left at the centre through SetBlockAndRecompute, unlike the
            // direct array writes in miniDig.
            Map.Instance.SetBlockAndRecompute(Map.Instance.GetBlock(x, y, z), new Vector3i(x, y, z));
        }
     
    }

    //Calculate the hypotenuse between the block and the center of explosion
    private float GetHypotenuse(int x, int y, int z, Vector3i pos)
    {
        int _z = Mathf.Abs(z - pos.z);
        int _x = Mathf.Abs(x - pos.x);
        // Euclidean distance in two steps. For offset (2,1,2), xz = sqrt(8) ≈ 2.83 and the result
        // is sqrt(8 + 1) = 3.
        float xz = Mathf.Sqrt(_z * _z + _x * _x);
        int _y = Mathf.Abs(y - pos.y);
        return Mathf.Sqrt(xz * xz + _y * _y);
    }

    //Digs one blasted cell: a plain dig, without sound or counts
    private void miniDig(Vector3i pos)
    {
        BlockData source = Map.Instance.GetBlock(pos);
        BlockInMap blockInMap = Map.Instance.GetBlockInMap(pos);

        if (!source.IsEmpty())
        {
            // Destroyed TNT is queued below as a new blast centre, and ExplosionsChain reaches it
            // on a later frame.
            source.DestroyBlock(false, pos, true);

            //Explode some nearer
            if (source.block.GetName() == "TNT")
            {
                //Add the destroyed TNT to the explosions queue
                explosionsQueue.Add(pos);
            }

            if (source.IsSolid())
            {
                builder.DestroyAllAnchoredItems(true, pos);
            }
        }

        Chunk chunk = Map.Instance.GetChunkInstance(blockInMap.chunkPosition);
        if (chunk == null)
            return;

        //Remove the block
        BlockData bd;

        // Every blasted cell is overwritten, empty or not: with a default BlockData, or with water
        // when IsWaterAround reports water next to it.
        bd = new BlockData();

        if (builder.IsWaterAround(blockInMap))
        {
            bd = new BlockData((Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Water)));
        }

        // blocks is indexed [z, y, x].
        chunk.blocks[blockInMap.localPosition.z, blockInMap.localPosition.y, blockInMap.localPosition.x] = bd;

        //Save the changed block's chunk
        if (!Map.chunksToSaveQueue.Contains(blockInMap.chunkPosition))
        {
            // Every changed chunk, the blast's own included, is queued here once thanks to the
            // Contains check. They are saved after the chain ends.
            Map.chunksToSaveQueue.Enqueue(blockInMap.chunkPosition);
        }
    }
}
