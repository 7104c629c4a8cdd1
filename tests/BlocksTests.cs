/*
 * Game-level tests of the block world, each run on the game's main thread through GameHarness.Run
 * and each starting from a freshly created world. Arena flattens that world, and small helpers put
 * cells, read them back and aim the camera at a face. Tap and Dig then call the Builder at the
 * screen centre, the same way the input controller does. Most checks read state straight after a
 * call, and Engine.Frame is advanced only where the game finishes work on a later frame:
 * destroying objects, saving queued chunks, chained blasts and tree growth.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BlocksTests
{
    static Map M { get { return Map.Instance; } }
    static Builder B { get { return Builder.Instance; } }
    /// <summary>
    /// The screen point that Builder.touchBlock and Builder.Dig act on. Aim places the camera so
    /// that this point falls on the wanted face. The halves use integer division.
    /// </summary>
    static readonly Vector3 Centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);

    // A small world cleared above a Stone floor at y 21, lit and built as the loader does.
    static void Arena()
    {
        // Every cell from y 21 up to the top is overwritten, while the cells below keep whatever
        // the generator made. Light is computed for the whole map before the chunks build their
        // meshes, so those meshes carry the new lighting.
        GameHarness.NewWorld();
        CharacterMotor.flying = true;
        Block stone = M.GetBlockSet().GetBlock(EnumBlocks.Stone);
        for (int x = 0; x < WorldGenerator.SizeX; x++)
            for (int z = 0; z < WorldGenerator.SizeZ; z++)
                for (int y = 21; y < Map.SizeY; y++)
                    M.SetBlock(y == 21 ? new BlockData(stone) : new BlockData(), new Vector3i(x, y, z));
        M.ComputeAllLight();
        foreach (Chunk chunk in M.GetChunks()) chunk.Build();
    }

    /// <summary>
    /// Air is written as an empty BlockData with no Block. Other types get the position, so any
    /// prefab they carry is placed there. SetBlockAndRecompute updates light and meshes straight
    /// away, so the checks that follow can read them with no frame in between.
    /// </summary>
    static void Put(EnumBlocks type, int x, int y, int z)
    {
        Vector3i p = new Vector3i(x, y, z);
        M.SetBlockAndRecompute(type == EnumBlocks.Air ? new BlockData() : new BlockData(M.GetBlockSet().GetBlock(type), p), p);
    }

    /// <summary>
    /// Empty cells, including those outside the map, come back as Air instead of null.
    /// </summary>
    static EnumBlocks At(int x, int y, int z)
    {
        Block b = M.GetBlock(x, y, z).block;
        return b == null ? EnumBlocks.Air : b.GetBlockType();
    }

    /// <summary>
    /// Reads a component from the GameObject tied to the cell. The cell must have one.
    /// </summary>
    static T Part<T>(int x, int y, int z) { return M.GetBlock(x, y, z).associatedObject.GetComponent<T>(); }

    // BuildUtils is internal to the game.
    static Color Lit(int x, int y, int z)
    {
        // The tests read r as block light and a as sunlight, each a level out of 15.
        return (Color)typeof(Map).Assembly.GetType("BuildUtils").GetMethod("GetBlockLight").Invoke(null, new object[] { new Vector3i(x, y, z) });
    }

    // The camera looks at at from before the face with normal n; the player turns that way.
    static void Aim(Vector3 at, Vector3i n)
    {
        // For a top or bottom face the eye sits 1.5 away along the normal and 2 back along z. For
        // a side face it sits 2 away and 0.5 up. Example: Face(8,21,8,up) aims at (8,21.5,8) from
        // the eye (8,23,6).
        Vector3 eye = at + (Vector3)n * (n.y != 0 ? 1.5f : 2) + (n.y != 0 ? new Vector3(0, 0, -2) : new Vector3(0, 0.5f, 0));
        // The player body sits 0.7 below the eye and only turns about y, so the player faces the
        // target horizontally. The camera alone pitches toward it.
        B.transform.position = eye - new Vector3(0, 0.7f, 0);
        B.transform.rotation = Quaternion.LookRotation(new Vector3(at.x - eye.x, 0, at.z - eye.z));
        Camera.main.transform.rotation = Quaternion.LookRotation(at - eye);
    }

    /// <summary>
    /// Cell centres are at integer coordinates, so a face lies half a cell out along its normal.
    /// </summary>
    static void Face(int x, int y, int z, Vector3i n) { Aim(new Vector3(x, y, z) + (Vector3)n * 0.5f, n); }

    // Aimed at a face of a cell, what the input controller calls for a tap and for a held finger.
    static void Tap(EnumBlocks selected, int x, int y, int z, Vector3i n) { B.SetSelectedBlock(selected); Face(x, y, z, n); B.touchBlock(Centre); }

    static void Dig(int x, int y, int z, Vector3i n) { Face(x, y, z, n); B.Dig(Centre); }

    [Fact]
    public void MapCellsChunksAndSaveQueue()
    {
        GameHarness.Run(() =>
        {
            Arena();
            // Chunks are 16 cells wide and indices are floored, so negative coordinates fall into
            // chunk -1. For x -1: chunk -1, local 15. For y 17: chunk 1, local 1. For z 33: chunk
            // 2, local 1.
            BlockInMap place = M.GetBlockInMap(new Vector3i(-1, 17, 33));
            Assert.Equal(new Vector3i(-1, 1, 2), place.chunkPosition);
            Assert.Equal(new Vector3i(15, 1, 1), place.localPosition);
            Assert.Equal(new Vector3i(-1, 17, 33), M.GetWorldPosition(place));
            // Reads outside the map, at x -1 or at y SizeY, give empty cells rather than throwing.
            Assert.True(M.GetBlock(-1, 22, 5).IsEmpty() && M.GetBlock(5, Map.SizeY, 5).IsEmpty());
            Assert.Equal(new Rect(0, WorldGenerator.SizeZ - 1, WorldGenerator.SizeX - 1, 0), Map.limites);

            Put(EnumBlocks.Stone, 16, 28, 8);
            Assert.Equal(28, Map.highestBlockY);
            // Two chunks, dark under the floor: clearing (15,15,8) shows the face of (16,15,8).
            Put(EnumBlocks.Air, 14, 15, 8); Put(EnumBlocks.Stone, 15, 15, 8); Put(EnumBlocks.Stone, 16, 15, 8);
            // Both stones were placed with the cell at 14 already cleared. Once (15,15,8) is
            // cleared too, the ray from 14 reaches the -x face of (16,15,8) at x 15.5. That face
            // sits on the boundary between chunk 0 and chunk 1.
            Put(EnumBlocks.Air, 15, 15, 8);
            RaycastHit hit;
            Assert.True(Physics.Raycast(new Vector3(14, 15, 8), Vector3.right, out hit, 10));
            Assert.Equal(15.5f, hit.point.x, 3);

            // Written straight into two chunks, as a blast does: one saved a frame.
            Block wood = M.GetBlockSet().GetBlock(EnumBlocks.Wood);
            foreach (int cx in new[] { 0, 1 })
            {
                // Local (8,10,8) in chunks 0 and 1 on the x axis is world (8,26,8) and (24,26,8).
                // Writing into the array bypasses lighting and the mesh, so only the save queue
                // records the change.
                M.GetChunkInstance(new Vector3i(cx, 1, 0)).blocks[8, 10, 8] = new BlockData(wood);
                Map.chunksToSaveQueue.Enqueue(new Vector3i(cx, 1, 0));
            }
            M.StartCoroutine(M.saveChunksInQueue());
            // The coroutine saves one queued chunk when it starts and the next one a frame later.
            Assert.Single(Map.chunksToSaveQueue);
            Engine.Frame();
            Assert.Empty(Map.chunksToSaveQueue);
            M.SetBlock(new BlockData(), new Vector3i(24, 26, 8));
            // The world cell was cleared without a save, so the Wood that comes back can only come
            // from the file saved through the queue.
            MapSaverFactory.GetMapSaver().LoadChunk(new Chunk(new Vector3i(1, 1, 0)));
            Assert.Equal(EnumBlocks.Wood, At(24, 26, 8));
        });
    }

    [Fact]
    public void LightAndSunlightAreRecomputedAndTaken()
    {
        GameHarness.Run(() =>
        {
            Arena();
            // The tap puts the Light on top of the floor at (8,22,8). Level 15 there loses one per
            // cell: at d 3 the red is 12/15.
            Tap(EnumBlocks.Light, 8, 21, 8, Vector3i.up);
            for (int d = 0; d < 4; d++)
                Assert.Equal((15 - d) / 15f, Lit(8 + d, 22, 8).r, 3);

            Put(EnumBlocks.Stone, 10, 22, 8);
            Tap(EnumBlocks.Ladder, 10, 22, 8, Vector3i.left);
            // The ladder goes on the stone's -x face, into (9,22,8), one cell from the light. Its
            // mesh colour is expected to be 14/15.
            Assert.Equal(14 / 15f, Part<MeshFilter>(9, 22, 8).mesh.colors[0].r, 3);
            B.SetSelectedBlock(EnumBlocks.Stone);
            B.transform.position = new Vector3(8, 22, 7);
            Engine.Frames(2);
            Color arm = CharacterInputController.Instance.RightArm.GetComponent<MeshFilter>().mesh.colors[0];
            // After two frames with Stone in hand, the arm mesh is expected to take this tint at
            // that position.
            Assert.Equal(new Color(13 / 15f, 13 / 15f, 13 / 15f, 1), arm);

            // Dug, the light goes out.
            Dig(8, 21, 8, Vector3i.up);
            Assert.Equal(0f, Lit(9, 22, 8).r);

            // Under a roof only what spreads from beside comes in.
            Put(EnumBlocks.Stone, 20, 23, 20);
            // With a roof directly above, sunlight arrives only from open neighbours, one level
            // lower: 14/15 rather than 1.
            Assert.Equal(14 / 15f, Lit(20, 22, 20).a, 3);
            Put(EnumBlocks.Air, 20, 23, 20);
            Assert.Equal(1f, Lit(20, 22, 20).a);
        });
    }

    /// <summary>
    /// Chunk (1,1,1) covers world cells 16 to 31 on each axis, so (24,26,24) and (25,26,24) fall in
    /// it.
    /// </summary>
    static Mesh ChunkMesh() { return M.transform.Find("Chunk " + new Vector3i(1, 1, 1)).GetComponent<MeshFilter>().sharedMesh; }

    [Fact]
    public void ChunkMeshFacesAndHandMesh()
    {
        GameHarness.Run(() =>
        {
            Arena();
            int before = ChunkMesh().vertexCount;
            Put(EnumBlocks.Stone, 24, 26, 24);
            // One free cube adds 24 vertices, four for each of six faces. A second cube beside it
            // adds only 16, since 24 + 24 minus the two hidden faces of 4 gives 40.
            Assert.Equal(before + 24, ChunkMesh().vertexCount);
            Put(EnumBlocks.Stone, 25, 26, 24);
            Assert.Equal(before + 40, ChunkMesh().vertexCount);
            // Top corners (local y 10.5), in the open sky.
            Mesh mesh = ChunkMesh();
            // Local y 10.5 is the top of world row 26, because 26 minus 16 is 10, plus half a
            // cell. These top corners are expected to show no block light and full sun.
            var top = Enumerable.Range(0, mesh.vertexCount).Where(i => mesh.vertices[i].y == 10.5f).ToList();
            Assert.NotEmpty(top);
            Assert.All(top, i => Assert.Equal(new Color(0, 0, 0, 1), mesh.colors[i]));

            Dig(24, 26, 24, Vector3i.left);
            Assert.Equal(before + 24, ChunkMesh().vertexCount);

            MeshFilter hand = CharacterInputController.Instance.RightArm.GetComponent<MeshFilter>();
            B.SetSelectedBlock(EnumBlocks.Stone);
            // The hand mesh is rebuilt whenever the selection changes: a full cube gives 24
            // vertices, a Flower 16.
            Assert.Equal(24, hand.mesh.vertexCount);
            B.SetSelectedBlock(EnumBlocks.Flower);
            Assert.Equal(16, hand.mesh.vertexCount);
        });
    }

    [Fact]
    public void BlockSetAndInventoryTabs()
    {
        GameHarness.Run(() =>
        {
            GameHarness.NewWorld();
            BlockSet set = M.GetBlockSet();
            Assert.Null(set.GetBlock(EnumBlocks.Air));
            // Air has no Block, and the helper type PrefabExtension is kept out of the list. The
            // set is expected to hold 21 blocks.
            Assert.Equal(21, set.GetBlocks().Count());
            Assert.DoesNotContain(set.GetBlocks(), b => b.GetBlockType() == EnumBlocks.PrefabExtension);

            GameHarness.Key(KeyCode.E);
            foreach (BlockPestania tab in new[] { BlockPestania.Blocks, BlockPestania.Furniture })
            {
                GameHarness.ClickButton(LanguageSet.GetText(tab == BlockPestania.Blocks ? EnumWords.Blocks : EnumWords.Furniture));
                // Each tab's names are taken from the set in set order and then matched as a run
                // within the drawn textures, starting at the first name.
                string[] expected = set.GetBlocks().Where(b => b.GetBlockPestania() == tab).Select(b => b.GetName()).ToArray();
                Assert.Equal(expected.Length, set.GetBlockPestaniaCount(tab));
                Assert.Equal(expected, GUI.Drawn.Where(d => d.Kind == "texture").Select(d => d.Text)
                    .SkipWhile(t => t != expected[0]).Take(expected.Length));
            }
        });
    }

    [Fact]
    public void TapPutsOnTheFaceNotIntoThePlayerAndSlabsStack()
    {
        GameHarness.Run(() =>
        {
            Arena();
            // A real tap on the rotate pad, mid-screen.
            Aim(new Vector3(8, 21.5f, 8), Vector3i.up);
            // A real touch goes through the input controller instead of calling the Builder
            // directly. The block already in hand at this point is expected to be Dirt.
            Engine.Frames(12);
            InputDevice.Touch(1, TouchPhase.Began, 512, 300);
            Engine.Frame();
            InputDevice.Touch(1, TouchPhase.Ended, 512, 300);
            Engine.Frames(3);
            Assert.Equal(EnumBlocks.Dirt, At(8, 22, 8));
            Tap(EnumBlocks.Stone, 8, 22, 8, Vector3i.left);
            Assert.Equal(EnumBlocks.Stone, At(7, 22, 8));

            // Not into the player's cell, unless the block may be stood in.
            B.transform.position = new Vector3(12, 22.8f, 12);
            // Looking straight down from (12,22.8,12), the face aimed at is the top of the floor
            // below the player. A target cell inside the player is refused for Stone but accepted
            // for Flower.
            Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
            B.touchBlock(Centre);
            Assert.Equal(EnumBlocks.Air, At(12, 22, 12));
            B.SetSelectedBlock(EnumBlocks.Flower);
            B.touchBlock(Centre);
            Assert.Equal(EnumBlocks.Flower, At(12, 22, 12));

            // A slab's top is mid-cell; only the same slab goes on it.
            Tap(EnumBlocks.StoneSlab, 4, 21, 4, Vector3i.up);
            B.SetSelectedBlock(EnumBlocks.Dirt);
            // A slab fills only the lower half of its cell, so its top lies at y 22, the middle of
            // the cell. Dirt put there is expected to be refused. A second StoneSlab turns the
            // cell into full Stone and adds nothing above it.
            Aim(new Vector3(4, 22, 4), Vector3i.up);
            B.touchBlock(Centre);
            B.SetSelectedBlock(EnumBlocks.StoneSlab);
            B.touchBlock(Centre);
            Assert.Equal(EnumBlocks.Stone, At(4, 22, 4));
            Assert.Equal(EnumBlocks.Air, At(4, 23, 4));
        });
    }

    [Fact]
    public void AnchoredFacesAndDigging()
    {
        GameHarness.Run(() =>
        {
            Arena();
            Put(EnumBlocks.Stone, 8, 22, 8); Put(EnumBlocks.Stone, 8, 24, 8);
            Tap(EnumBlocks.Ladder, 8, 22, 8, Vector3i.up);
            Tap(EnumBlocks.Light, 8, 24, 8, Vector3i.down);
            // A ladder on a top face and a light on a bottom face are both refused, so the cell
            // between the two stones stays empty. A Flower on a side face is refused too.
            Assert.Equal(EnumBlocks.Air, At(8, 23, 8));
            Tap(EnumBlocks.Flower, 8, 22, 8, Vector3i.left);
            Assert.Equal(EnumBlocks.Air, At(7, 22, 8));

            Tap(EnumBlocks.Ladder, 8, 22, 8, Vector3i.left);
            // A ladder on the -x face goes in the cell in front of that face, with direction
            // X_PLUS.
            Assert.Equal(BlockDirection.X_PLUS, M.GetBlock(7, 22, 8).GetDirection());
            Tap(EnumBlocks.Flower, 8, 22, 8, Vector3i.up);
            Assert.Equal(EnumBlocks.Flower, At(8, 23, 8));
            GameObject ladder = M.GetBlock(7, 22, 8).associatedObject;
            Dig(8, 22, 8, Vector3i.right);
            // Removing the stone also removes what hangs on it. The ladder's GameObject compares
            // equal to null only after a frame, since Unity destroys objects at the end of the
            // frame.
            Engine.Frame();
            Assert.True(At(8, 22, 8) == EnumBlocks.Air && At(7, 22, 8) == EnumBlocks.Air && At(8, 23, 8) == EnumBlocks.Air);
            Assert.True(ladder == null);

            Put(EnumBlocks.Notpass, 12, 22, 12);
            Dig(12, 22, 12, Vector3i.up);
            // Digging a Notpass cell is expected to leave the block in place.
            Assert.Equal(EnumBlocks.Notpass, At(12, 22, 12));
            // Water beside a dug cell flows in; water below does not.
            Put(EnumBlocks.Water, 3, 21, 4);
            Dig(4, 21, 4, Vector3i.up);
            Assert.Equal(EnumBlocks.Water, At(4, 21, 4));
            Put(EnumBlocks.Stone, 20, 22, 20); Put(EnumBlocks.Water, 20, 21, 20);
            Dig(20, 22, 20, Vector3i.up);
            Assert.Equal(EnumBlocks.Air, At(20, 22, 20));
        });
    }

    [Fact]
    public void DoorAndBedTwoCellsTouchAndRemoval()
    {
        GameHarness.Run(() =>
        {
            Arena();
            // The door goes on top of the floor at (8,22,8), and an upper PrefabExtension at
            // (8,23,8) points back to it through complementPos.
            Tap(EnumBlocks.Door, 8, 21, 8, Vector3i.up);
            Door door = Part<Door>(8, 22, 8);
            // A light put beside it tints the door at once.
            Put(EnumBlocks.Light, 9, 22, 8);
            Assert.True(Lit(8, 22, 8).r > 0);
            Assert.Equal(Lit(8, 22, 8), door.GetComponentInChildren<MeshFilter>().mesh.colors[0]);
            PrefabExtension upper = Part<PrefabExtension>(8, 23, 8);
            Assert.True(upper.isComplement && upper.complementPos == new Vector3i(8, 22, 8));
            Tap(EnumBlocks.Stone, 8, 23, 8, Vector3i.back);
            // A touch on either half acts on the door, whatever block is in hand. Opening and
            // closing use the same door, and neither touch places the Stone in front of it.
            Assert.True(door.open);
            Tap(EnumBlocks.Stone, 8, 22, 8, Vector3i.back);
            Assert.False(door.open);
            Assert.Equal(EnumBlocks.Air, At(8, 22, 7));
            // Digging the upper half removes both halves. Their components compare equal to null
            // after the frame.
            Dig(8, 23, 8, Vector3i.back);
            Engine.Frame();
            Assert.True(At(8, 22, 8) == EnumBlocks.Air && At(8, 23, 8) == EnumBlocks.Air);
            Assert.True(door == null && upper == null);

            // A bed reaches away from the player; at night a touch on its head puts the player to bed.
            Tap(EnumBlocks.Bed, 16, 21, 16, Vector3i.up);
            // The eye is on the -z side, so the bed's second cell goes on +z at (16,22,17),
            // pointing back to the head at (16,22,16).
            Assert.Equal(new Vector3i(16, 22, 16), Part<PrefabExtension>(16, 22, 17).complementPos);
            TOD.CambiarHorario(22);
            Aim(new Vector3(16, 22, 17), Vector3i.up);
            B.touchBlock(Centre);
            Assert.True(CharacterInputController.bedAction && CharacterInputController.bedWorldPos == new Vector3i(16, 22, 16));
            Aim(new Vector3(16, 22, 16), Vector3i.up);
            B.Dig(Centre);
            Assert.True(At(16, 22, 16) == EnumBlocks.Air && At(16, 22, 17) == EnumBlocks.Air);
        });
    }

    [Fact]
    public void LampAndSwitchPairAndToggle()
    {
        GameHarness.Run(() =>
        {
            Arena();
            Put(EnumBlocks.Stone, 8, 22, 8); Put(EnumBlocks.Stone, 8, 23, 8);
            Tap(EnumBlocks.Lamp, 8, 23, 8, Vector3i.left);
            Lamp lamp = Part<Lamp>(7, 23, 8);
            // After a Lamp is placed, the hand switches to a Switch and lampWithoutSwitch stays
            // set until a switch is put down.
            Assert.True(lamp.on && Map.lampWithoutSwitch && B.GetSelectedBlock().GetBlockType() == EnumBlocks.Switch);

            // The -x face of the stone at (8,22,8), which puts the switch at (7,22,8), right below
            // the lamp.
            Aim(new Vector3(7.5f, 22, 8), Vector3i.left);
            B.touchBlock(Centre);
            Switch sw = Part<Switch>(7, 22, 8);
            // Placing the switch pairs the two: each gets the other's cell as complementPos, and
            // the hand goes back to Lamp.
            Assert.True(!Map.lampWithoutSwitch && sw.hasLamp && lamp.hasSwitch);
            Assert.True(sw.complementPos == new Vector3i(7, 23, 8) && lamp.complementPos == new Vector3i(7, 22, 8));
            Assert.Equal(EnumBlocks.Lamp, B.GetSelectedBlock().GetBlockType());

            // The same aim now lands on the switch, so each touch toggles the lamp.
            B.touchBlock(Centre);
            Assert.False(lamp.on);
            B.touchBlock(Centre);
            Assert.True(lamp.on);
            // Lamp has no action of its own (no hasActionOnTouch).
            Tap(EnumBlocks.Stone, 8, 23, 8, Vector3i.left);
            Assert.True(lamp.on && At(7, 23, 8) == EnumBlocks.Lamp);
        });
    }

    [Fact]
    public void FuseOnTntChainsBlasts()
    {
        GameHarness.Run(() =>
        {
            Arena();
            Put(EnumBlocks.TNT, 8, 22, 8); Put(EnumBlocks.TNT, 11, 22, 8); Put(EnumBlocks.Stone, 14, 22, 8);
            Tap(EnumBlocks.Fuse, 8, 22, 8, Vector3i.up);
            // The stone floor under the first TNT is cleared at once. The TNT three cells along at
            // x 11 only carries the blast to the stone at x 14 over the next frames. The stone at
            // (20,21,8) lies beyond that reach.
            Assert.Equal(EnumBlocks.Air, At(8, 21, 8));
            Assert.Equal(EnumBlocks.Stone, At(14, 22, 8));
            Engine.Frames(3);
            Assert.Equal(EnumBlocks.Air, At(14, 22, 8));
            Assert.Equal(EnumBlocks.Stone, At(20, 21, 8));

            // At the world's edge the blast stops at the border, and a later TNT still explodes.
            Put(EnumBlocks.TNT, 1, 22, 1); Put(EnumBlocks.TNT, 20, 22, 20);
            Tap(EnumBlocks.Fuse, 1, 22, 1, Vector3i.up);
            Engine.Frames(3);
            // A blast at (1,22,1) still clears the corner cell (0,21,0) without stopping at the
            // edge.
            Assert.Equal(EnumBlocks.Air, At(0, 21, 0));
            Tap(EnumBlocks.Fuse, 20, 22, 20, Vector3i.up);
            Engine.Frames(3);
            Assert.Equal(EnumBlocks.Air, At(20, 22, 20));
        });
    }

    [Fact]
    public void FenceRailsAndSaplingGrowth()
    {
        GameHarness.Run(() =>
        {
            Arena();
            Put(EnumBlocks.Stone, 19, 22, 20);
            Tap(EnumBlocks.Fence, 20, 21, 20, Vector3i.up);
            Fence fence = Part<Fence>(20, 22, 20);
            // Rails appear only on sides with a neighbour: the stone at x 19 turns on the left
            // rail. A neighbour added later turns its rail on straight away.
            Assert.True(fence.left.activeSelf);
            Assert.False(fence.right.activeSelf || fence.front.activeSelf || fence.back.activeSelf);
            Put(EnumBlocks.Stone, 21, 22, 20);
            Assert.True(fence.right.activeSelf);

            Tap(EnumBlocks.GrowingTree, 8, 21, 8, Vector3i.up);
            // A sapling on Stone is refused; it needs Grass below.
            Assert.Equal(EnumBlocks.Air, At(8, 22, 8));
            Put(EnumBlocks.Grass, 8, 21, 8);
            Tap(EnumBlocks.GrowingTree, 8, 21, 8, Vector3i.up);
            GrowingTree tree = Part<GrowingTree>(8, 22, 8);
            // A planted sapling is registered in GrowingTrees.trees at its own posInArray.
            Assert.Same(tree, GrowingTrees.trees[tree.posInArray]);
            // With the counter one short of the sapling's time it does not grow. Once the counter
            // reaches that time, the tree grows within ten frames and the sapling leaves the list.
            GrowingTrees.counter = tree.time - 1;
            Engine.Frame();
            Assert.Equal(EnumBlocks.GrowingTree, At(8, 22, 8));
            GrowingTrees.counter = tree.time;
            Engine.Frames(10);
            Assert.Empty(GrowingTrees.trees);
            // The grown tree has Wood from y 22 to 25 and Leaves reaching out to (10,24,8).
            Assert.All(Enumerable.Range(22, 4), y => Assert.Equal(EnumBlocks.Wood, At(8, y, 8)));
            Assert.Equal(EnumBlocks.Leaves, At(10, 24, 8));
        });
    }
}
