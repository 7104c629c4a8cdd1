/*
 * End-to-end tests drive the game through GameHarness: they launch it, click menu buttons by their
 * localized text, step engine frames and send taps and keys. They then check the map's blocks, the
 * save folder's files and the player's state. Helpers build a flat floor, aim the camera to tap a
 * cell, snapshot the save folder to count changed files, and go back to the menu or reopen a
 * world. Tests that restart pass the folder from NewDataFolder back to Launch so the same world is
 * listed again.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameHarness;

public class WorldTests
{
    static string T(EnumWords word) { return LanguageSet.GetText(word); }

    static Transform Player { get { return CharacterInputController.charTransform; } }

    /// <summary>
    /// TrimEnd drops a trailing slash, which would otherwise make GetFileName return nothing
    /// useful.
    /// </summary>
    static string WorldName { get { return Path.GetFileName(MainMenu.savePath.TrimEnd('/')); } }

    static Vector3i V(int x, int y, int z) { return new Vector3i(x, y, z); }

    /// <summary>
    /// Null when the cell holds no block; the ?. yields a null type instead of throwing.
    /// </summary>
    static EnumBlocks? TypeAt(Vector3i cell) { return Map.Instance.GetBlock(cell).block?.GetBlockType(); }

    /// <summary>Every cell's type, column by column, each from the bottom.</summary>
    static List<EnumBlocks?> Blocks()
    {
        // The index is x*SizeZ*SizeY + z*SizeY + y, so i*Map.SizeY is the bottom cell of column i,
        // which the Notpass check relies on.
        var types = new List<EnumBlocks?>();
        for (int x = 0; x < WorldGenerator.SizeX; x++)
            for (int z = 0; z < WorldGenerator.SizeZ; z++)
                for (int y = 0; y < Map.SizeY; y++) types.Add(TypeAt(V(x, y, z)));
        return types;
    }

    static P Part<P>(Vector3i cell) { return Map.Instance.GetBlock(cell).associatedObject.GetComponent<P>(); }

    /// <summary>Setup: a 7x7 Dirt floor at that column's top, air above; returns its centre.</summary>
    static Vector3i Floor(int x, int z)
    {
        // Lets the world settle before its top is read.
        Engine.Frames(10);
        // Scans down from the highest layer to the first non-empty cell of column (x,z); that
        // height becomes the floor level.
        int top = Map.SizeY - 1;
        while (Map.Instance.GetBlock(x, top, z).IsEmpty()) top--;
        Block dirt = Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Dirt);
        // i covers a 7x7 square: i % 7 - 3 and i / 7 - 3 give offsets from -3 to 3, e.g. i = 10
        // gives (x, z-2). Each cell from top up is set, with Dirt at top and empty above.
        for (int i = 0; i < 49; i++)
            for (int y = top; y < Map.SizeY; y++)
                Map.Instance.SetBlock(y == top ? new BlockData(dirt) : new BlockData(), V(x + i % 7 - 3, y, z + i / 7 - 3));
        // One recompute covers the whole edited box, x-3..x+3 and z-3..z+3 from top to the highest
        // layer.
        Map.Instance.RecomputeArea(V(x - 3, top, z - 3), V(x + 3, Map.SizeY - 1, z + 3));
        return V(x, top, z);
    }

    /// <summary>Flies the eye there facing the point, taps the centre of the view (held: digs).</summary>
    static void TapAt(Vector3 point, Vector3 eye, int frames = 1)
    {
        CharacterMotor.flying = true;
        Transform cam = Camera.main.transform;
        // Offsets the player so the camera, at its local position, lands exactly on eye.
        Player.position = eye - cam.localPosition;
        // Yaw goes on the player from the flat direction and pitch on the camera. For TapTop, d =
        // (0,-3,1), so the pitch is atan2(3,1) ≈ 71.6° downward.
        Vector3 d = point - eye, flat = new Vector3(d.x, 0, d.z);
        Player.rotation = Quaternion.LookRotation(flat);
        cam.localRotation = Quaternion.Euler(Mathf.Atan2(-d.y, flat.magnitude) * Mathf.Rad2Deg, 0, 0);
        // The touch is held for the given number of frames, then released; three more frames let
        // the game handle the release.
        InputDevice.Touch(1, TouchPhase.Began, 512, 300);
        Engine.Frames(frames);
        InputDevice.Touch(1, TouchPhase.Ended, 512, 300);
        Engine.Frames(3);
    }

    /// <summary>Taps the top face of the cell from above.</summary>
    static void TapTop(Vector3i cell, int frames = 1) { TapAt((Vector3)cell + new Vector3(0, 0.5f, 0), (Vector3)cell + new Vector3(0, 3.5f, -1f), frames); }

    static void Put(EnumBlocks block, Vector3i on)
    {
        // Tapping the top face places the block in the cell above, as TypeAt(a + up) checks later.
        Builder.Instance.SetSelectedBlock(block);
        TapTop(on);
    }

    static Dictionary<string, string> Files() { return Directory.GetFiles(MainMenu.savePath).ToDictionary(f => f, File.ReadAllText); }

    /// <summary>
    /// Counts path and text pairs missing from the snapshot, so a new or rewritten file counts once
    /// and a deleted one not at all.
    /// </summary>
    static int Changed(Dictionary<string, string> before) { return Files().Count(f => !before.Contains(f)); }

    static void PauseAndGoToMenu()
    {
        Key(KeyCode.Escape);
        ClickButton(T(EnumWords.Menu));
        WaitUntil(() => Shows(T(EnumWords.SelectWorld)));
    }

    static void RestartAndPlay(string data, string world)
    {
        // Launching on the same data folder brings the saved world back into the list.
        Launch(data);
        ClickButton(T(EnumWords.Play));
        ClickButton(world);
        WaitForPlay();
    }

    [Fact]
    public void NewWorldLoadsWithItsProgressBarAndStartsOnTheGroundNearTheMiddle()
    {
        Run(() =>
        {
            Launch();
            ClickButton(T(EnumWords.Play));
            ClickButton(T(EnumWords.New));
            ClickButton(T(EnumWords.Large));
            ClickButton(T(EnumWords.Create));
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            var done = new List<float>();
            // For each frame while loading, this checks the loading text and records the bar's
            // fill: the black square's left edge minus the bar's, over the bar's width. E.g. x 150
            // on a bar at 100 with width 200 gives 0.25.
            WaitUntil(() =>
            {
                if (CharacterInputController.state != CharacterInputController.GameState.load) return true;
                Assert.True(Shows(T(EnumWords.Loading) + "...") || Shows(T(EnumWords.ImportingOldMap) + "..."));
                Rect bar = GUI.Drawn.Single(d => d.Text == "progressTexture").ScreenRect;
                done.Add((GUI.Drawn.Last(d => d.Text == "blackSquare").ScreenRect.x - bar.x) / bar.width);
                return false;
            });
            Assert.True(done.First() == 0f && done.Last() > 0.99f && done.Distinct().Count() > 3, "the bar fills chunk by chunk");
            Assert.True(done.Zip(done.Skip(1), (a, b) => b >= a).All(up => up), "and only grows");

            // The next line ties index 2 to the size the Large button just created.
            int size = WorldGenerator.worldSizes[2].x;
            Assert.Equal(size, WorldGenerator.SizeX);
            List<EnumBlocks?> blocks = Blocks();
            Assert.True(Enumerable.Range(0, size * size).All(i => blocks[i * Map.SizeY] == EnumBlocks.Notpass), "Notpass at the bottom");
            foreach (EnumBlocks type in new[] { EnumBlocks.Stone, EnumBlocks.Dirt, EnumBlocks.Grass, EnumBlocks.Sand, EnumBlocks.Water, EnumBlocks.Leaves })
                Assert.Contains(type, blocks);
            Assert.InRange(blocks.Count(t => t == EnumBlocks.Wood), 4, 4 * 50);

            // There is one save file per chunk plus one more. E.g. size 64, Chunk.SIZE 16 and
            // SizeY 32 give 4*4*2 = 32 chunks and 33 files.
            int chunks = (size / Chunk.SIZE) * (size / Chunk.SIZE) * (Map.SizeY / Chunk.SIZE);
            Assert.Equal(chunks + 1, Directory.GetFiles(MainMenu.savePath).Length);
            // Each chunk is expected to have exactly one MeshCollider with a mesh.
            Assert.Equal(chunks, Object.FindObjectsOfType(typeof(MeshCollider)).Count(c => ((MeshCollider)c).sharedMesh != null));

            Engine.Frames(20);
            Vector3 p = Player.position;
            // The feet cell uses rounded x and z and floored y, so the cell below it is the one
            // stood on.
            Vector3i feet = V(Mathf.RoundToInt(p.x), Mathf.FloorToInt(p.y), Mathf.RoundToInt(p.z));
            EnumBlocks? ground = TypeAt(feet + Vector3i.down);
            Assert.True(Player.GetComponent<CharacterController>().isGrounded && TypeAt(feet) == null);
            Assert.True(ground == EnumBlocks.Grass || ground == EnumBlocks.Sand, "stands on " + ground);
            Assert.True(Mathf.Abs(p.x - size / 2) < size / 4 && Mathf.Abs(p.z - size / 2) < size / 4, "near the middle");
        });
    }

    [Fact]
    public void AWorldPlayedFromTheListComesBackWhereAndWhenItWasLeft()
    {
        Run(() =>
        {
            // On a phone whose language writes decimals with a comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Setting both the current and the default thread culture makes numbers format with a
            // decimal comma here and on new threads. The round trip below must then survive that
            // format.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                string data = NewDataFolder();
                NewWorld(0, data);
                Player.position += new Vector3(2.3f, 3f, -1.7f);
                Player.rotation = Quaternion.Euler(0, 135, 0);
                // Sixty frames let the moved player settle and let the clock and tree counter
                // advance before Escape pauses.
                Engine.Frames(60);
                Key(KeyCode.Escape);
                Vector3 position = Player.position, forward = Player.forward;
                float hour = TOD.hora, counter = GrowingTrees.counter;
                Assert.True(hour > 7f && counter > 2f, "time runs while playing");
                List<EnumBlocks?> blocks = Blocks();
                string world = WorldName;
                ClickButton(T(EnumWords.Menu));
                WaitUntil(() => Shows(world));

                RestartAndPlay(data, world);
                Assert.Equal(blocks, Blocks());
                Assert.True(Vector3.Distance(position, Player.position) < 0.001f && Vector3.Distance(forward, Player.forward) < 0.001f);
                // Time may run a little during the reload, hence the small windows.
                Assert.InRange(TOD.hora, hour, hour + 0.05f);
                Assert.InRange(GrowingTrees.counter, counter, counter + 0.5f);
            }
            finally
            {
                // Runs even when an assert fails, so later tests get the original culture back.
                CultureInfo.CurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        });
    }

    [Fact]
    public void ChunkSaverSavesAnEditWhenAnotherChunkIsEditedAndPauseSavesTheRest()
    {
        Run(() =>
        {
            NewWorld(0);
            // a and b lie 16 cells apart on x and z; the assertions expect them to fall in
            // separate chunks.
            Vector3i a = Floor(8, 8), b = Floor(24, 24);
            var saved = Files();
            Put(EnumBlocks.Stone, a);
            // An edit on its own writes nothing yet.
            Assert.True(TypeAt(a + Vector3i.up) == EnumBlocks.Stone && Changed(saved) == 0);
            // Held for 15 frames, the tap digs b's Dirt. That second edit writes exactly one file.
            TapTop(b, 15);
            Assert.True(TypeAt(b) == null && Changed(saved) == 1, "saved when another chunk is edited");
            saved = Files();
            // From a fresh snapshot, pausing writes two more files.
            Key(KeyCode.Escape);
            Assert.Equal(2, Changed(saved));
        });
    }

    [Fact]
    public void AfterARestartDoorsLampsSwitchesAndSaplingsComeBackAsTheyWereLeft()
    {
        Run(() =>
        {
            string data = NewDataFolder();
            NewWorld(0, data);
            // The lamp sits on the Stone at c+up; sw is the cell in front of that Stone on the -z
            // side.
            Vector3i c = Floor(16, 16), up = Vector3i.up, lamp = c + V(0, 2, 0), sw = c + V(0, 1, -1);
            Vector3i door = c + V(2, 1, 0), tree = c + V(-2, 1, 1), dug = c + V(0, 0, 2);
            // face is the Stone's -z side at c+up; before is 1 up and 2.5 further back, so TapAt
            // looks at that side from in front.
            Vector3 face = (Vector3)(c + up) + new Vector3(0, 0, -0.5f), before = face + new Vector3(0, 1f, -2.5f);
            Put(EnumBlocks.Stone, c);
            Put(EnumBlocks.Lamp, c + up);
            // After this tap, the assertions expect a Switch at sw linked to the lamp above.
            TapAt(face, before);
            Put(EnumBlocks.Door, door - up);
            // Tapping the placed door opens it.
            TapTop(door);
            Put(EnumBlocks.GrowingTree, tree - up);
            TapTop(dug, 15);
            // The growth time is read before leaving so it can be compared after the restart.
            int time = Part<GrowingTree>(tree).time;
            Assert.True(Part<Switch>(sw).hasLamp && Part<Door>(door).open && TypeAt(dug) == null);

            string world = WorldName;
            PauseAndGoToMenu();
            RestartAndPlay(data, world);
            Assert.True(TypeAt(c + up) == EnumBlocks.Stone && TypeAt(dug) == null);
            // The door fills its own cell and the one above, which holds PrefabExtension.
            Assert.True(Part<Door>(door).open && TypeAt(door + up) == EnumBlocks.PrefabExtension, "the door is still open");
            Assert.Equal(time, Part<GrowingTree>(tree).time);
            Assert.Contains(Part<GrowingTree>(tree), GrowingTrees.trees);
            Lamp l = Part<Lamp>(lamp);
            Assert.True(l.on && l.hasSwitch && l.complementPos == sw && Part<Switch>(sw).hasLamp && Part<Switch>(sw).complementPos == lamp);
            Engine.Frames(10);
            // The same tap on the face now switches the restored lamp off.
            TapAt(face, before);
            Assert.False(l.on, "its switch still works");
        });
    }

    [Fact]
    public void ABlastAndAMapEditorChangeAreSavedThroughTheQueueAndComeBack()
    {
        Run(() =>
        {
            string data = NewDataFolder();
            NewWorld(0, data);
            // The TNT goes at c+(-1,1,0). blasted is three cells east of it and edited is four
            // east and two north.
            Vector3i c = Floor(16, 6), tnt = c + V(-1, 1, 0), blasted = c + V(2, 0, 0), edited = c + V(3, 0, 2);
            Put(EnumBlocks.TNT, tnt - Vector3i.up);
            // Putting Stone beside it in the next chunk saves the TNT's chunk; the blast's changes to it are saved through the queue.
            Put(EnumBlocks.Stone, blasted);
            var saved = Files();
            Put(EnumBlocks.Fuse, tnt);
            Engine.Frames(10);
            EnumBlocks? blastedType = TypeAt(blasted);
            Assert.True(TypeAt(tnt) == null && blastedType != EnumBlocks.Dirt && Changed(saved) >= 1, "the chunks beside the TNT's are saved at once");

            // The Plus and 2 keys switch to a mode where one short tap clears edited, and that
            // single edit writes one file at once.
            Key(KeyCode.Plus);
            Key(KeyCode.Alpha2);
            saved = Files();
            TapTop(edited);
            Engine.Frames(5);
            Assert.True(TypeAt(edited) == null && Changed(saved) == 1);

            string world = WorldName;
            PauseAndGoToMenu();
            RestartAndPlay(data, world);
            Assert.True(TypeAt(tnt) == null && TypeAt(blasted) == blastedType && TypeAt(edited) == null);
            // c+(3,0,0) stays Dirt, so the blast does not reach that cell.
            Assert.Equal(EnumBlocks.Dirt, TypeAt(c + V(3, 0, 0)));
        });
    }

    [Fact]
    public void MenuWaitsForTheSaveQueueThenSavesAndGoesToTheWorldList()
    {
        Run(() =>
        {
            NewWorld(0);
            string world = WorldName;
            Key(KeyCode.Escape);
            Vector3 position = Player.position;
            // A direct block change and a hand-queued chunk are made before the save folder is
            // deleted. Any file seen later must then come from the saving run below.
            Map.Instance.SetBlock(new BlockData(Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Stone)), V(3, 30, 3));
            Map.chunksToSaveQueue.Enqueue(V(0, 1, 0));
            Directory.Delete(MainMenu.savePath, true);

            ClickButton(T(EnumWords.Menu));
            Engine.Frames(10);
            Assert.True(Shows(T(EnumWords.SavingMapPleaseWait) + "!") && !Directory.Exists(MainMenu.savePath), "waits, saving nothing yet");

            // Starting the queue's coroutine by hand lets the waiting menu go on, after which two
            // files exist.
            Map.Instance.StartCoroutine(Map.Instance.saveChunksInQueue());
            WaitUntil(() => Shows(world));
            Assert.Equal(2, Directory.GetFiles(MainMenu.savePath).Length);
            // The expected prefix is built with the current culture's number format, joined by
            // commas.
            Assert.StartsWith(position.x + "," + position.y + "," + position.z + ",", MapSaverFactory.GetMapSaver().GetPosition());
        });
    }

    [Fact]
    public void TimeRunsWhilePlayingTheBedMakesNightDayAndAlwaysDayIsKeptPerWorld()
    {
        Run(() =>
        {
            string data = NewDataFolder();
            NewWorld(0, data);
            string first = WorldName;
            float hour = TOD.hora;
            Engine.Frames(100);
            // 100 frames add 0.4 hours, checked to two decimals; while paused, the clock stands
            // still.
            Assert.Equal(hour + 0.4f, TOD.hora, 2);
            Key(KeyCode.Escape);
            hour = TOD.hora;
            Engine.Frames(100);
            Assert.Equal(hour, TOD.hora);
            ClickButton(T(EnumWords.Resume));
            // 23.99 rolls past midnight into the 0 to 1 range within five frames.
            TOD.CambiarHorario(23.99f);
            Engine.Frames(5);
            Assert.InRange(TOD.hora, 0f, 1f);

            Vector3i bed = Floor(16, 16) + Vector3i.up;
            Put(EnumBlocks.Bed, bed - Vector3i.up);
            TOD.CambiarHorario(12f);
            // Tapping the bed at noon moves the clock by at most 0.2 hours, so the bed skips
            // nothing by day.
            TapTop(bed);
            Engine.Frames(30);
            Assert.InRange(TOD.hora, 12f, 12.2f);
            // By 17.95 plus 20 frames it is night; the bed then sets the clock to about 7.
            TOD.CambiarHorario(17.95f);
            Engine.Frames(20);
            Assert.False(TOD.EsDeDia());
            TapTop(bed);
            Engine.Frames(30);
            Assert.InRange(TOD.hora, 7f, 7.2f);
            Assert.True(Vector3.Distance((Vector3)bed + Vector3.up, Player.position) < 0.01f, "the player wakes on the bed");

            Key(KeyCode.Escape);
            // The first toggle drawn on the pause screen is taken as the always-day switch.
            Rect alwaysDay = GUI.Drawn.First(d => d.Kind == "toggle").ScreenRect;
            InputDevice.Click(alwaysDay.center.x, alwaysDay.center.y);
            Engine.Frames(2);
            ClickButton(T(EnumWords.Resume));
            // Sets the clock to 20 and reports after two frames whether it still counts as day.
            System.Func<bool> dayAtEight = () => { TOD.CambiarHorario(20f); Engine.Frames(2); return TOD.EsDeDia(); };
            Assert.True(dayAtEight());
            PauseAndGoToMenu();
            ClickButton(T(EnumWords.New));
            ClickButton(T(EnumWords.Create));
            WaitForPlay();
            Assert.False(dayAtEight(), "another world has its nights");
            PauseAndGoToMenu();
            RestartAndPlay(data, first);
            Assert.True(dayAtEight(), "the first world keeps its always day");
        });
    }
}
