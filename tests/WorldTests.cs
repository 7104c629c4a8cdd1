using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests
{
    static string T(EnumWords word) { return LanguageSet.GetText(word); }

    static Transform Player { get { return CharacterInputController.charTransform; } }

    static Builder Hand { get { return Player.GetComponent<Builder>(); } }

    static string WorldName { get { return Path.GetFileName(MainMenu.savePath.TrimEnd('/')); } }

    static EnumBlocks? TypeAt(Vector3i cell)
    {
        BlockData data = Map.Instance.GetBlock(cell);
        return data.IsEmpty() ? (EnumBlocks?)null : data.block.GetBlockType();
    }

    static TPart Part<TPart>(Vector3i cell) { return Map.Instance.GetBlock(cell).associatedObject.GetComponent<TPart>(); }

    /// <summary>Setup: a 7x7 floor of Dirt at the height of that column's top, with air above it; returns its centre.</summary>
    static Vector3i Floor(int x, int z)
    {
        Engine.Frames(10);
        int top = Map.SizeY - 1;
        while (Map.Instance.GetBlock(x, top, z).IsEmpty()) top--;
        Block dirt = Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Dirt);
        for (int dx = -3; dx <= 3; dx++)
            for (int dz = -3; dz <= 3; dz++)
                for (int y = top; y < Map.SizeY; y++)
                    Map.Instance.SetBlock(y == top ? new BlockData(dirt) : new BlockData(), new Vector3i(x + dx, y, z + dz));
        Map.Instance.RecomputeArea(new Vector3i(x - 3, top, z - 3), new Vector3i(x + 3, Map.SizeY - 1, z + 3));
        return new Vector3i(x, top, z);
    }

    /// <summary>Flies the player's eye to that place, looking at the point, and touches the centre of the view: a tap, or held to dig.</summary>
    static void TapAt(Vector3 point, Vector3 eye, int frames = 1)
    {
        CharacterMotor.flying = true;
        Transform cam = Camera.main.transform;
        Player.position = eye - cam.localPosition;
        Vector3 d = point - eye, flat = new Vector3(d.x, 0, d.z);
        Player.rotation = Quaternion.LookRotation(flat);
        cam.localRotation = Quaternion.Euler(Mathf.Atan2(-d.y, flat.magnitude) * Mathf.Rad2Deg, 0, 0);
        InputDevice.Touch(1, TouchPhase.Began, 512, 300);
        Engine.Frames(frames);
        InputDevice.Touch(1, TouchPhase.Ended, 512, 300);
        Engine.Frames(3);
    }

    /// <summary>Touches the top face of the cell from above: puts the block in hand on it, touches what stands there, or digs it.</summary>
    static void TapTop(Vector3i cell, int frames = 1)
    {
        TapAt((Vector3)cell + new Vector3(0, 0.5f, 0), (Vector3)cell + new Vector3(0, 3.5f, -1f), frames);
    }

    static Dictionary<string, string> Files()
    {
        return Directory.GetFiles(MainMenu.savePath).ToDictionary(f => f, File.ReadAllText);
    }

    static int Changed(Dictionary<string, string> before)
    {
        return Files().Count(f => !before.ContainsKey(f.Key) || before[f.Key] != f.Value);
    }

    static void PauseAndGoToMenu()
    {
        GameHarness.Key(KeyCode.Escape);
        GameHarness.ClickButton(T(EnumWords.Menu));
        GameHarness.WaitUntil(() => GameHarness.Shows(T(EnumWords.SelectWorld)));
    }

    /// <summary>Starts the game again on the same data folder and plays that world from the list.</summary>
    static void RestartAndPlay(string data, string world)
    {
        GameHarness.Launch(data);
        GameHarness.ClickButton(T(EnumWords.Play));
        GameHarness.ClickButton(world);
        GameHarness.WaitForPlay();
    }

    [Fact]
    public void NewWorldLoadsWithItsProgressBarAndStartsOnTheGroundNearTheMiddle()
    {
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            GameHarness.ClickButton(T(EnumWords.Play));
            GameHarness.ClickButton(T(EnumWords.New));
            GameHarness.ClickButton(T(EnumWords.Large));
            GameHarness.ClickButton(T(EnumWords.Create));
            Assert.Equal("Game", SceneManager.GetActiveScene().name);

            var done = new List<float>();
            GameHarness.WaitUntil(() =>
            {
                if (CharacterInputController.state != CharacterInputController.GameState.load) return true;
                Assert.True(GameHarness.Shows(T(EnumWords.Loading) + "...") || GameHarness.Shows(T(EnumWords.ImportingOldMap) + "..."));
                Rect bar = GUI.Drawn.Single(d => d.Text == "progressTexture").ScreenRect;
                done.Add((GUI.Drawn.Last(d => d.Text == "blackSquare").ScreenRect.x - bar.x) / bar.width);
                return false;
            });
            Assert.Equal(0f, done.First());
            Assert.Equal(1f, done.Last(), 2);
            Assert.True(done.Zip(done.Skip(1), (a, b) => b >= a).All(up => up), "the bar only grows");
            Assert.True(done.Distinct().Count() > 3, "the bar moves as the chunks are built");

            int size = WorldGenerator.worldSizes[2].x;
            Assert.Equal(size, WorldGenerator.SizeX);
            var counts = new Dictionary<EnumBlocks, int>();
            for (int x = 0; x < size; x++)
                for (int z = 0; z < size; z++)
                {
                    Assert.Equal(EnumBlocks.Notpass, TypeAt(new Vector3i(x, 0, z)));
                    for (int y = 1; y < Map.SizeY; y++)
                    {
                        EnumBlocks? type = TypeAt(new Vector3i(x, y, z));
                        if (type != null) counts[type.Value] = counts.GetValueOrDefault(type.Value) + 1;
                    }
                }
            foreach (EnumBlocks type in new[] { EnumBlocks.Stone, EnumBlocks.Dirt, EnumBlocks.Grass, EnumBlocks.Sand, EnumBlocks.Water, EnumBlocks.Leaves })
                Assert.True(counts.GetValueOrDefault(type) > 0, type + " is in the world");
            Assert.InRange(counts.GetValueOrDefault(EnumBlocks.Wood), 4, 4 * 50);

            int chunks = (size / Chunk.SIZE) * (size / Chunk.SIZE) * (Map.SizeY / Chunk.SIZE);
            Assert.Equal(chunks + 1, Directory.GetFiles(MainMenu.savePath).Length);
            Assert.Equal(chunks, Object.FindObjectsOfType(typeof(MeshCollider)).Count(c => ((MeshCollider)c).sharedMesh != null));

            Engine.Frames(20);
            Vector3 p = Player.position;
            Assert.True(Player.GetComponent<CharacterController>().isGrounded);
            Assert.InRange(p.x, size / 4, size * 3 / 4);
            Assert.InRange(p.z, size / 4, size * 3 / 4);
            Vector3i feet = new Vector3i(Mathf.RoundToInt(p.x), Mathf.FloorToInt(p.y), Mathf.RoundToInt(p.z));
            EnumBlocks? ground = TypeAt(feet + Vector3i.down);
            Assert.True(ground == EnumBlocks.Grass || ground == EnumBlocks.Sand, "stands on " + ground);
            Assert.Null(TypeAt(feet));
        });
    }

    [Fact]
    public void AWorldPlayedFromTheListComesBackWhereAndWhenItWasLeft()
    {
        GameHarness.Run(() =>
        {
            string data = GameHarness.NewDataFolder();
            GameHarness.NewWorld(0, data);
            System.Func<List<EnumBlocks?>> allBlocks = () =>
            {
                var types = new List<EnumBlocks?>();
                for (int x = 0; x < WorldGenerator.SizeX; x++)
                    for (int y = 0; y < Map.SizeY; y++)
                        for (int z = 0; z < WorldGenerator.SizeZ; z++) types.Add(TypeAt(new Vector3i(x, y, z)));
                return types;
            };
            Player.position += new Vector3(2.3f, 3f, -1.7f);
            Player.rotation = Quaternion.Euler(0, 135, 0);
            Engine.Frames(60);
            GameHarness.Key(KeyCode.Escape);
            Vector3 position = Player.position, forward = Player.forward;
            float hour = TOD.hora, counter = GrowingTrees.counter;
            Assert.True(hour > 7f && counter > 2f, "time runs while playing");
            List<EnumBlocks?> blocks = allBlocks();
            string world = WorldName;
            GameHarness.ClickButton(T(EnumWords.Menu));
            GameHarness.WaitUntil(() => GameHarness.Shows(world));

            RestartAndPlay(data, world);
            Assert.Equal(blocks, allBlocks());
            Assert.True(Vector3.Distance(position, Player.position) < 0.001f, "at " + Player.position + ", left at " + position);
            Assert.True(Vector3.Distance(forward, Player.forward) < 0.001f, "faces the same way");
            Assert.InRange(TOD.hora, hour, hour + 0.05f);
            Assert.InRange(GrowingTrees.counter, counter, counter + 0.5f);
        });
    }

    [Fact]
    public void ChunkSaverSavesAnEditWhenAnotherChunkIsEditedAndPauseSavesTheRest()
    {
        GameHarness.Run(() =>
        {
            string data = GameHarness.NewDataFolder();
            GameHarness.NewWorld(0, data);
            Vector3i a = Floor(8, 8), b = Floor(24, 24);
            var saved = Files();
            Hand.SetSelectedBlock(EnumBlocks.Stone);
            TapTop(a);
            Assert.Equal(EnumBlocks.Stone, TypeAt(a + Vector3i.up));
            Assert.Equal(0, Changed(saved));
            TapTop(b, 15);
            Assert.Null(TypeAt(b));
            Assert.Equal(1, Changed(saved));

            saved = Files();
            GameHarness.Key(KeyCode.Escape);
            Assert.Equal(2, Changed(saved));
            Vector3 position = Player.position;
            string world = WorldName;
            GameHarness.ClickButton(T(EnumWords.Menu));
            GameHarness.WaitUntil(() => GameHarness.Shows(world));

            RestartAndPlay(data, world);
            Assert.Equal(EnumBlocks.Stone, TypeAt(a + Vector3i.up));
            Assert.Null(TypeAt(b));
            Assert.True(Vector3.Distance(position, Player.position) < 0.001f);
        });
    }

    [Fact]
    public void AfterARestartDoorsLampsSwitchesAndSaplingsComeBackAsTheyWereLeft()
    {
        GameHarness.Run(() =>
        {
            string data = GameHarness.NewDataFolder();
            GameHarness.NewWorld(0, data);
            Vector3i c = Floor(16, 16), up = Vector3i.up;
            Vector3i lamp = c + new Vector3i(0, 2, 0), sw = c + new Vector3i(0, 1, -1);
            Vector3i door = c + new Vector3i(2, 1, 0), tree = c + new Vector3i(-2, 1, 1), dug = c + new Vector3i(0, 0, 2);
            Hand.SetSelectedBlock(EnumBlocks.Stone);
            TapTop(c);
            Hand.SetSelectedBlock(EnumBlocks.Lamp);
            TapTop(c + up);
            Vector3 face = (Vector3)(c + up) + new Vector3(0, 0, -0.5f);
            TapAt(face, face + new Vector3(0, 1f, -2.5f));
            Hand.SetSelectedBlock(EnumBlocks.Door);
            TapTop(door + Vector3i.down);
            TapTop(door);
            Hand.SetSelectedBlock(EnumBlocks.GrowingTree);
            TapTop(tree + Vector3i.down);
            TapTop(dug, 15);
            int time = Part<GrowingTree>(tree).time;
            Assert.True(Part<Lamp>(lamp).on && Part<Switch>(sw).hasLamp && Part<Door>(door).open && TypeAt(dug) == null);

            string world = WorldName;
            PauseAndGoToMenu();
            RestartAndPlay(data, world);
            Assert.Equal(EnumBlocks.Stone, TypeAt(c + up));
            Assert.Null(TypeAt(dug));
            Assert.True(Part<Door>(door).open, "the door is still open");
            Assert.Equal(EnumBlocks.PrefabExtension, TypeAt(door + up));
            Assert.Equal(time, Part<GrowingTree>(tree).time);
            Assert.Contains(Part<GrowingTree>(tree), GrowingTrees.trees);
            Lamp l = Part<Lamp>(lamp);
            Assert.True(l.on && l.hasSwitch && Part<Switch>(sw).hasLamp);
            Assert.Equal(sw, l.complementPos);
            Assert.Equal(lamp, Part<Switch>(sw).complementPos);
            Engine.Frames(10);
            TapAt(face, face + new Vector3(0, 1f, -2.5f));
            Assert.False(l.on, "the switch still turns its lamp off");
        });
    }

    [Fact]
    public void ABlastAndAMapEditorChangeAreSavedThroughTheQueueAndComeBack()
    {
        GameHarness.Run(() =>
        {
            string data = GameHarness.NewDataFolder();
            GameHarness.NewWorld(0, data);
            Vector3i c = Floor(16, 6);
            Vector3i tnt = c + new Vector3i(-1, 1, 0), blasted = c + new Vector3i(2, 0, 0), edited = c + new Vector3i(3, 0, 2);
            Hand.SetSelectedBlock(EnumBlocks.TNT);
            TapTop(tnt + Vector3i.down);
            Hand.SetSelectedBlock(EnumBlocks.Fuse);
            var saved = Files();
            TapTop(tnt);
            Engine.Frames(10);
            EnumBlocks? blastedType = TypeAt(blasted);
            Assert.True(TypeAt(tnt) == null && blastedType != EnumBlocks.Dirt);
            Assert.True(Changed(saved) >= 1, "the blasted chunks beside the TNT's are saved at once");

            GameHarness.Key(KeyCode.Plus);
            GameHarness.Key(KeyCode.Alpha2);
            saved = Files();
            TapTop(edited);
            Engine.Frames(5);
            Assert.Null(TypeAt(edited));
            Assert.Equal(1, Changed(saved));

            string world = WorldName;
            PauseAndGoToMenu();
            RestartAndPlay(data, world);
            Assert.True(TypeAt(tnt) == null && TypeAt(blasted) == blastedType && TypeAt(edited) == null);
            Assert.Equal(EnumBlocks.Dirt, TypeAt(c + new Vector3i(3, 0, 0)));
        });
    }

    [Fact]
    public void MenuWaitsForTheSaveQueueThenSavesAndGoesToTheWorldList()
    {
        GameHarness.Run(() =>
        {
            GameHarness.NewWorld(0);
            string world = WorldName;
            GameHarness.Key(KeyCode.Escape);
            Vector3 position = Player.position;
            Vector3i cell = new Vector3i(3, Map.SizeY - 2, 3);
            Map.Instance.SetBlock(new BlockData(Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Stone)), cell);
            Map.chunksToSaveQueue.Enqueue(Chunk.ToChunkPosition(cell));
            Directory.Delete(MainMenu.savePath, true);

            GameHarness.ClickButton(T(EnumWords.Menu));
            Engine.Frames(10);
            Assert.True(GameHarness.Shows(T(EnumWords.SavingMapPleaseWait) + "!"));
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.False(Directory.Exists(MainMenu.savePath), "nothing is saved before the queue is empty");

            Map.Instance.StartCoroutine(Map.Instance.saveChunksInQueue());
            GameHarness.WaitUntil(() => GameHarness.Shows(world));
            Assert.Equal(MainMenu.eScreen.WorldSelection, MainMenu.currentScreen);
            Assert.Equal(2, Directory.GetFiles(MainMenu.savePath).Length);
            string[] saved = MapSaverFactory.GetMapSaver().GetPosition().Split('\n')[0].Split(',');
            Assert.True(Vector3.Distance(position, new Vector3(float.Parse(saved[0]), float.Parse(saved[1]), float.Parse(saved[2]))) < 0.001f);
        });
    }

    [Fact]
    public void TimeRunsWhilePlayingTheBedMakesNightDayAndAlwaysDayIsKeptPerWorld()
    {
        GameHarness.Run(() =>
        {
            string data = GameHarness.NewDataFolder();
            GameHarness.NewWorld(0, data);
            string first = WorldName;
            float hour = TOD.hora;
            Engine.Frames(100);
            Assert.Equal(hour + 0.4f, TOD.hora, 2);
            GameHarness.Key(KeyCode.Escape);
            hour = TOD.hora;
            Engine.Frames(100);
            Assert.Equal(hour, TOD.hora);
            GameHarness.ClickButton(T(EnumWords.Resume));
            TOD.CambiarHorario(23.99f);
            Engine.Frames(5);
            Assert.InRange(TOD.hora, 0f, 1f);

            Vector3i bed = Floor(16, 16) + Vector3i.up;
            Hand.SetSelectedBlock(EnumBlocks.Bed);
            TapTop(bed + Vector3i.down);
            Assert.Equal(EnumBlocks.Bed, TypeAt(bed));
            TOD.CambiarHorario(12f);
            TapTop(bed);
            Engine.Frames(30);
            Assert.InRange(TOD.hora, 12f, 12.2f);
            TOD.CambiarHorario(17.95f);
            Engine.Frames(20);
            Assert.False(TOD.EsDeDia());
            TapTop(bed);
            Engine.Frames(30);
            Assert.InRange(TOD.hora, 7f, 7.2f);
            Assert.True(Vector3.Distance((Vector3)bed + Vector3.up, Player.position) < 0.01f, "the player wakes on the bed");

            GameHarness.Key(KeyCode.Escape);
            GUI.DrawnItem alwaysDay = GUI.Drawn.First(d => d.Kind == "toggle");
            InputDevice.Click(alwaysDay.ScreenRect.center.x, alwaysDay.ScreenRect.center.y);
            Engine.Frames(2);
            GameHarness.ClickButton(T(EnumWords.Resume));
            TOD.CambiarHorario(20f);
            Engine.Frames(2);
            Assert.True(TOD.EsDeDia());

            PauseAndGoToMenu();
            GameHarness.ClickButton(T(EnumWords.New));
            GameHarness.ClickButton(T(EnumWords.Create));
            GameHarness.WaitForPlay();
            TOD.CambiarHorario(20f);
            Engine.Frames(2);
            Assert.False(TOD.EsDeDia(), "another world has its nights");
            PauseAndGoToMenu();
            RestartAndPlay(data, first);
            TOD.CambiarHorario(20f);
            Engine.Frames(2);
            Assert.True(TOD.EsDeDia(), "the first world keeps its always day");
        });
    }
}
