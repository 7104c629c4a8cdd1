/*
 * Drives whole play sessions inside GameHarness.Run. Each test builds or launches a world, feeds
 * touches, keys and clicks, and advances the engine by set frame counts. It then checks player
 * transforms, map cells, drawn GUI items and lines in Debug.LogMessages. The helpers turn the pad
 * layout in the class comment into gestures, each followed by Engine.Frames. FlatWorld, NewWorld
 * or a launch runs first in every test, because Player, Map.Instance and the GUI singletons are
 * read from the loaded world.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static EnumWords;
using static UnityEngine.TouchPhase;

// Touches: screen points, bottom-left origin, on the host's pads (joystick 0,0-300,300, jump 874,0-1024,150, rotate the rest).
public class PlayingTests
{
    /// <summary>
    /// Looks the word up through LanguageSet, so text checks match what the game draws in its
    /// current language rather than a fixed string.
    /// </summary>
    static string T(EnumWords word) { return LanguageSet.GetText(word); }

    static bool Shows(EnumWords word) { return GameHarness.Shows(T(word)); }

    static void Click(string text) { GameHarness.ClickButton(text); }

    static void Click(EnumWords word) { GameHarness.ClickButton(T(word)); }

    static void Key(KeyCode key) { GameHarness.Key(key); }

    /// <summary>
    /// Matches only items of kind "texture" with this exact name, so a button label with the same
    /// text does not count.
    /// </summary>
    static bool Drawn(string texture) { return GUI.Drawn.Any(d => d.Kind == "texture" && d.Text == texture); }

    /// <summary>
    /// Substring match over every captured log line; the list is read under a lock on itself, the
    /// same lock the tests take before clearing it.
    /// </summary>
    static bool Logged(string text) { lock (Debug.LogMessages) return Debug.LogMessages.Any(m => m.Contains(text)); }

    /// <summary>
    /// Rebuilds the exact line logged for a leaderboard submission: Sent("PUT_BLOCKS", 5) looks for
    /// "[android] EnviarLeaderboardUnity(LEADERBOARD_ID_PUT_BLOCKS, 5)", so the score must match up
    /// to the closing parenthesis.
    /// </summary>
    static bool Sent(string board, int score) { return Logged("[android] EnviarLeaderboardUnity(LEADERBOARD_ID_" + board + ", " + score + ")"); }

    static Transform Player { get { return CharacterInputController.charTransform; } }

    static bool Paused { get { return GameStateManager.manager.IsPause; } }

    /// <summary>
    /// Sends one touch with finger id 1, then runs that many frames before the next step; a Began
    /// with many frames stands for a finger kept down.
    /// </summary>
    static void Finger(TouchPhase phase, float x, float y, int frames = 1) { InputDevice.Touch(1, phase, x, y); Engine.Frames(frames); }

    /// <summary>
    /// A press and release at one point, 4 frames in all.
    /// </summary>
    static void Tap(float x, float y) { Finger(Began, x, y); Finger(Ended, x, y, 3); }

    /// <summary>
    /// Keeps a finger still at 512,300 on the rotate pad for the given frames, then lifts it; in
    /// the dig test 14 frames are enough for one block to go.
    /// </summary>
    static void Hold(int frames) { Finger(Began, 512, 300, frames); Finger(Ended, 512, 300, 2); }

    static void DoubleTapJump() { Tap(950, 120); Tap(950, 120); }

    /// <summary>
    /// Puts a finger on the joystick centre 150,150 and pushes it to the top edge at 150,300, which
    /// walks the player forward, toward +z after FlatWorld.
    /// </summary>
    static void Walk(int frames) { Finger(Began, 150, 150); Finger(Moved, 150, 300, frames); Finger(Ended, 150, 300, 2); }

    // The pause menu's sensitivity slider set to 8: twice the turn of the default 5.
    static void Sensitivity8() { InputDevice.Click(300 + 400 * 7f / 9f, 222); Engine.Frames(2); }

    /// <summary>A new world made flat (stone up to y 8), the player standing at 16,9.5,16 facing +z.</summary>
    static void FlatWorld(string data = null)
    {
        // The first argument picks the world size (0 small, 1 medium, as TemplateTests uses them);
        // data, when given, is the save folder that a later run reads.
        GameHarness.NewWorld(0, data);
        Block stone = Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Stone);
        // Every column is refilled with stone up to y 8 and air above, so the ground is flat
        // whatever the generator made.
        for (int x = 0; x < WorldGenerator.SizeX; x++)
            for (int z = 0; z < WorldGenerator.SizeZ; z++)
                for (int y = 0; y < Map.SizeY; y++)
                    Map.Instance.SetBlock(y > 8 ? new BlockData() : new BlockData(stone), new Vector3i(x, y, z));
        // The cells were written with SetBlock rather than SetBlockAndRecompute, so light is
        // computed once for the whole map and then every chunk is built.
        Map.Instance.ComputeAllLight();
        foreach (Chunk chunk in Map.Instance.GetChunks()) chunk.Build();
        Player.position = new Vector3(16, 9.5f, 16);
        Engine.Frames(12);
    }

    static void Put(EnumBlocks type, int x, int y, int z)
    {
        Block block = Map.Instance.GetBlockSet().GetBlock(type);
        // A null block from the set is written as an empty BlockData, so Put can clear a cell as
        // well as fill it.
        Map.Instance.SetBlockAndRecompute(block == null ? new BlockData() : new BlockData(block), new Vector3i(x, y, z));
    }

    /// <summary>A stone 3 cells ahead of the eye, air before it; returns the cell a tap at the centre puts into.</summary>
    static Vector3i WallAhead()
    {
        Vector3 eye = Camera.main.transform.position;
        // Two cells ahead in z of the rounded eye. After FlatWorld the eye rounds to 16,10,16, so
        // 16,10,17 and 16,10,18 are cleared, stone goes to 16,10,19, and a tap puts the block
        // against it.
        Vector3i cell = new Vector3i(Mathf.RoundToInt(eye.x), Mathf.RoundToInt(eye.y), Mathf.RoundToInt(eye.z) + 2);
        Put(EnumBlocks.Air, cell.x, cell.y, cell.z - 1);
        Put(EnumBlocks.Air, cell.x, cell.y, cell.z);
        Put(EnumBlocks.Stone, cell.x, cell.y, cell.z + 1);
        return cell;
    }

    [Fact]
    public void PadsWalkTurnAtTheSensitivityJumpAndToggleFlying() => GameHarness.Run(() =>
    {
        FlatWorld();
        // 20 frames of forward push carry the player more than 4 units past the start at z 16.
        Walk(20);
        Assert.True(Player.position.z > 20);
        for (int drag = 0; drag < 2; drag++)
        {
            // A drag 50 points right and 20 up on the rotate pad. The first gives a yaw of 20
            // degrees at the default sensitivity; the second, at 8, adds 40 for 60.
            Finger(Began, 600, 300);
            Finger(Moved, 650, 320, 3);
            Finger(Ended, 650, 320, 2);
            Assert.Equal(drag == 0 ? 20f : 60f, Player.eulerAngles.y, 1);
            // The pause menu is opened only to move the slider; the second pass sets the same
            // value again.
            Key(KeyCode.Escape);
            Sensitivity8();
            Click(Resume);
        }
        // The upward pitch from both drags reads as 360 minus 33, since Unity keeps euler angles
        // in 0 to 360.
        Assert.Equal(360f - 33f, Camera.main.transform.localEulerAngles.x, 1);

        // Holding the jump pad 6 frames lifts the player above 10; 30 frames after release they
        // stand at 9.5 again.
        Finger(Began, 950, 120, 6);
        Assert.True(Player.position.y > 10);
        Finger(Ended, 950, 120, 30);
        Assert.Equal(9.5f, Player.position.y, 2);

        // The double tap turns flying on, shown by the Flying text and the fly texture in place of
        // jump.
        DoubleTapJump();
        Assert.True(CharacterMotor.flying && Shows(Flying) && Drawn("fly"));
        float y = Player.position.y;
        // While flying, holding the upper part of the jump pad (y 120) rises over 2 units, and the
        // lower part (y 30) sinks over 2 without ending flight.
        Finger(Began, 950, 120, 10);
        Finger(Ended, 950, 120, 12);
        Assert.True(Player.position.y > y + 2);
        y = Player.position.y;
        Finger(Began, 950, 30, 10);
        Finger(Ended, 950, 30, 12);
        Assert.True(Player.position.y < y - 2 && CharacterMotor.flying);

        // A second double tap turns flying off and brings the jump texture back.
        DoubleTapJump();
        Assert.False(CharacterMotor.flying || Drawn("fly"));
        Assert.True(Shows(NotFlying) && Drawn("jump"));
    });

    [Fact]
    public void LadderClimbsWaterSlowsAndFallingBelowTheWorldPutsThePlayerOnTop() => GameHarness.Run(() =>
    {
        FlatWorld();
        // Water two cells deep along x 16 from z 20 to 27; planoBajoAgua must be active only once
        // the player is in it.
        for (int z = 20; z < 28; z++) { Put(EnumBlocks.Water, 16, 9, z); Put(EnumBlocks.Water, 16, 10, z); }
        GameObject underwater = CharacterInputController.Instance.planoBajoAgua;
        Walk(10);
        // Distance covered by 10 frames of walking on land; the same walk from z 21 in water must
        // cover half of it, to one decimal.
        float onLand = Player.position.z - 16;
        Assert.False(underwater.activeSelf);
        Player.position = new Vector3(16, 9.5f, 21);
        Engine.Frames(3);
        Assert.True(underwater.activeSelf);
        Walk(10);
        Assert.Equal(onLand / 2, Player.position.z - 21, 1);

        // A ladder three cells high at 8,16 with the player placed in its cell: pushing forward
        // climbs above 11 while z stays at 16.
        for (int y = 9; y <= 11; y++) Put(EnumBlocks.Ladder, 8, y, 16);
        Player.position = new Vector3(8, 9.5f, 16);
        Engine.Frames(3);
        Finger(Began, 150, 150);
        Finger(Moved, 150, 300, 15);
        Assert.True(Player.position.y > 11);
        Assert.Equal(16f, Player.position.z, 2);
        Finger(Ended, 150, 300, 40);

        // From y -12, below the world, 40 frames are enough for the player to be put back on top
        // of the same column at 9.5.
        Player.position = new Vector3(16, -12, 16);
        Engine.Frames(40);
        Assert.Equal(new Vector3(16, 9.5f, 16), Player.position);
    });

    [Fact]
    public void TapOnTheRotatePadPutsTheBlockAndHoldingStillDigsWithTheCircle() => GameHarness.Run(() =>
    {
        FlatWorld();
        // The tap at the screen centre, on the rotate pad, puts the selected block, Dirt here,
        // into 16,10,18 against the stone.
        Assert.Equal(new Vector3i(16, 10, 18), WallAhead());
        Tap(512, 300);
        Assert.Equal(EnumBlocks.Dirt, Map.Instance.GetBlock(16, 10, 18).block.GetBlockType());

        // Held still for 10 frames nothing is dug and no circle is drawn. By 14 frames the circle
        // shows and the dirt is gone, and by 28 the stone behind it goes too.
        Finger(Began, 512, 300, 10);
        Assert.False(Drawn("circulo") || Map.Instance.GetBlock(16, 10, 18).IsEmpty());
        Engine.Frames(4);
        Assert.True(Drawn("circulo") && Map.Instance.GetBlock(16, 10, 18).IsEmpty());
        Assert.False(Map.Instance.GetBlock(16, 10, 19).IsEmpty());
        Engine.Frames(14);
        Assert.True(Map.Instance.GetBlock(16, 10, 19).IsEmpty());
        // Lifting the finger stops the circle being drawn.
        Finger(Ended, 512, 300, 2);
        Assert.False(Drawn("circulo"));
    });

    [Fact]
    public void BackKeyPausesTellingThePhoneAndRunsEveryHandlerThenResumeRelocateHelp() => GameHarness.Run(() =>
    {
        FlatWorld();
        // All MouseLook components, taken before pausing so the count of disabled ones can be
        // checked each way.
        MouseLook[] looks = Object.FindObjectsOfType(typeof(MouseLook)).Cast<MouseLook>().ToArray();
        GameObject joystick = InventoryGUI.Instance.joystick, jump = InventoryGUI.Instance.jumpButton;
        Player.position = new Vector3(20, 9.5f, 20);
        // Clearing first makes the log checks see only what this pause wrote.
        lock (Debug.LogMessages) Debug.LogMessages.Clear();
        Key(KeyCode.Escape);
        Assert.True(Paused && Shows(Resume));
        // Pausing logs state 4 and CargarPublicidadUnity, hides both pads and disables two looks.
        // It also sends PUT_BLOCKS as 0, since nothing was put, and writes position.txt starting
        // with 20,9.5,20.
        Assert.True(Logged("[android] CambiarEstadoUnity(4)") && Logged("[android] CargarPublicidadUnity"));
        Assert.False(Logged("CambiarEstadoUnity(3)") || joystick.activeSelf || jump.activeSelf);
        Assert.Equal(2, looks.Count(look => !look.enabled));
        Assert.True(Sent("PUT_BLOCKS", 0));
        Assert.StartsWith("20,9.5,20,", File.ReadAllText(MainMenu.savePath + "position.txt"));
        // Joystick input is ignored while paused, so the position stays.
        Walk(10);
        Assert.Equal(new Vector3(20, 9.5f, 20), Player.position);

        lock (Debug.LogMessages) Debug.LogMessages.Clear();
        // Resume undoes each of these: it logs state 3, shows both pads, enables both looks and
        // closes the menu.
        Click(Resume);
        Assert.True(Logged("[android] CambiarEstadoUnity(3)") && joystick.activeSelf && jump.activeSelf);
        Assert.False(Logged("CambiarEstadoUnity(4)") || Shows(Resume));
        Assert.Equal(2, looks.Count(look => look.enabled));

        // Y 3.5 is inside the stone; RelocatePlayer brings the player back on top of the column
        // within 40 frames.
        Player.position = new Vector3(16, 3.5f, 16);
        Key(KeyCode.Escape);
        Click(RelocatePlayer);
        Engine.Frames(40);
        Assert.Equal(new Vector3(16, 9.5f, 16), Player.position);

        Key(KeyCode.Escape);
        // Help leaves the pause and starts the tutorial at its first step.
        Click(Help);
        Assert.True(!Paused && Shows(TutorialWalk));
    });

    [Fact]
    public void AlwaysDaySoundAndSensitivityAreKeptForTheNextPlay() => GameHarness.Run(() =>
    {
        // One fresh data folder for both plays, so the relaunch reads what the first play saved.
        string data = GameHarness.NewDataFolder();
        GameHarness.NewWorld(0, data);
        Key(KeyCode.Escape);
        // Clicks each toggle 5 points inside its corner. ToList fixes the set of toggles before
        // the clicks run frames that can redraw GUI.Drawn.
        foreach (GUI.DrawnItem toggle in GUI.Drawn.Where(d => d.Kind == "toggle").ToList())
        {
            InputDevice.Click(toggle.ScreenRect.x + 5, toggle.ScreenRect.y + 5);
            Engine.Frames(2);
        }
        Sensitivity8();
        Click(Resume);
        // Play 0 checks right after the settings change; play 1 checks after a relaunch on the
        // same data and opening World 1, then the loop breaks.
        for (int play = 0; ; play++)
        {
            Assert.False(SfxPlayer.Instance.SoundActive);
            Assert.Equal(8f, CharacterInputController.rotationSpeed.x, 2);
            // After CambiarHorario(22) and a frame, EsDeDia must still hold, which is how the kept
            // always-day toggle shows.
            TOD.CambiarHorario(22);
            Engine.Frames(1);
            Assert.True(TOD.EsDeDia());
            if (play == 1) break;
            GameHarness.Launch(data);
            Click(Play);
            Click(T(World) + " 1");
            GameHarness.WaitForPlay();
        }
    });

    [Fact]
    public void InventoryOpensWithEOrItsButtonAndAChosenBlockGoesToTheSelectedSlotAndHand() => GameHarness.Run(() =>
    {
        FlatWorld();
        MeshFilter hand = InventoryGUI.Instance.objetoMano;
        // E toggles the inventory and hides the joystick while it is open; the InventoryTexture
        // button also opens it, and Escape closes it without pausing.
        Key(KeyCode.E);
        Assert.True(InventoryGUI.showInventory && Drawn("FondoInventario") && !InventoryGUI.Instance.joystick.activeSelf);
        Key(KeyCode.E);
        Assert.False(InventoryGUI.showInventory);
        Click("InventoryTexture");
        Assert.True(InventoryGUI.showInventory);
        Key(KeyCode.Escape);
        Assert.False(InventoryGUI.showInventory || Paused);

        // Slot 3 (index 2) is selected; it holds Sand, which a click on the locked tab must leave
        // in place.
        Key(KeyCode.Alpha3);
        Key(KeyCode.E);
        Click(Objects);
        Assert.True(Drawn("PestaniaBloqueada") && Shows(TextLockedTab));
        // Unlock with a video that does not complete only logs VideoRewardUnity; the tab stays
        // locked and the Ladder click changes nothing.
        Click(Unlock);
        Assert.True(Logged("[android] VideoRewardUnity") && Drawn("PestaniaBloqueada"));
        // The Ladder rect is read while the tab is locked and reused after unlocking, so the item
        // is expected at the same place.
        Rect ladder = GUI.Drawn.First(d => d.Text == "Ladder").ScreenRect;
        InputDevice.Click(ladder.center.x, ladder.center.y);
        Engine.Frames(2);
        Assert.Equal(EnumBlocks.Sand, InventoryGUI.inventoryBlocks[2]);
        // RewardedVideoCompletes is static, so finally sets it back to false even when the click
        // throws.
        try
        {
            LoadLibraries.RewardedVideoCompletes = true;
            Click(Unlock);
        }
        finally
        {
            LoadLibraries.RewardedVideoCompletes = false;
        }
        Assert.False(Drawn("PestaniaBloqueada") || InventoryGUI.tabsLocked[1]);
        InputDevice.Click(ladder.center.x, ladder.center.y);
        Engine.Frames(2);
        // Choosing Ladder puts it into the selected slot and hangs a ManoLadder child on the hand.
        Assert.Equal(EnumBlocks.Ladder, Builder.Instance.GetSelectedBlock().GetBlockType());
        Assert.StartsWith("ManoLadder", hand.transform.GetChild(0).name);
        Key(KeyCode.E);
        // Quick-bar textures are those with ScreenRect.y above 500; slot 3 now shows Ladder where
        // Sand was.
        Assert.Equal(new[] { "Dirt", "Stone", "Ladder", "Wood" }, GUI.Drawn.Where(d => d.Kind == "texture" && d.ScreenRect.y > 500).Select(d => d.Text));

        // 480,555 hits the second slot, Stone; a plain block shows as a mesh on the hand itself
        // with no child.
        InputDevice.Click(480, 555);
        Engine.Frames(2);
        Assert.Equal(EnumBlocks.Stone, Builder.Instance.GetSelectedBlock().GetBlockType());
        Assert.True(hand.transform.childCount == 0 && hand.mesh.vertexCount > 0);
        Key(KeyCode.Alpha4);
        Assert.Equal(EnumBlocks.Wood, Builder.Instance.GetSelectedBlock().GetBlockType());
    });

    [Fact]
    public void TutorialStepsFromWalkToTheEndMessageAndSkipEndsIt() => GameHarness.Run(() =>
    {
        FlatWorld();
        Key(KeyCode.Escape);
        Click(Help);
        Assert.True(Shows(TutorialWalk));
        // Each step's act, then the next text once the check mark's 1.5 s are over.
        var steps = new (System.Action act, EnumWords next)[] {
            (() => Walk(15), TutorialJump),
            (() => Tap(950, 120), TutorialFly),
            (() => Walk(15), TutorialFly),
            (() => { DoubleTapJump(); Walk(15); }, TutorialPutBlock),
            (() => { WallAhead(); Tap(512, 300); }, TutorialDig),
            (() => Hold(14), TutorialQuickSlot),
            (() => Key(KeyCode.Alpha2), TutorialInventory),
            (() => Key(KeyCode.E), TutorialSelectInventoryBlock),
            (() => { Vector2 sand = GUI.Drawn.First(d => d.Text == "Sand").ScreenRect.center; InputDevice.Click(sand.x, sand.y); Engine.Frames(33); Key(KeyCode.E); }, TutorialEndMessage)
        };
        foreach (var step in steps)
        {
            step.act();
            // Step 2 walks during the fly step, so it earns no check mark and the text stays
            // TutorialFly; every other act must show the mark. Comparing delegates picks that step
            // out, since each lambda is its own delegate.
            Assert.Equal(step.act != steps[2].act, Drawn("checkMark"));
            Engine.Frames(33);
            Assert.True(Shows(step.next));
        }
        // 60 frames after the end message, SkipHelp is no longer shown.
        Engine.Frames(60);
        Assert.False(Shows(SkipHelp));

        // Help restarts the tutorial at TutorialWalk, and SkipHelp ends it at once.
        Key(KeyCode.Escape);
        Click(Help);
        Assert.True(Shows(TutorialWalk));
        Click(SkipHelp);
        Assert.False(Shows(TutorialWalk) || Shows(SkipHelp));
    });

    [Fact]
    public void FirstPlayHelpThenCameraButtonScreenshotWithShareEachBlockInputUntilClosed() => GameHarness.Run(() =>
    {
        string data = GameHarness.NewDataFolder();
        // Launches on the shared data, creates a new world and waits for the running state plus 30
        // frames. It returns whether help is up with its Close button.
        System.Func<bool> newWorldShowsHelp = () =>
        {
            GameHarness.Launch(data);
            Click(Play);
            Click(New);
            Click(Create);
            GameHarness.WaitUntil(() => CharacterInputController.state == CharacterInputController.GameState.running);
            Engine.Frames(30);
            return HelpGUI.showHelp && GameHarness.Shows("Close");
        };
        Assert.True(newWorldShowsHelp());
        // Pass 0 has help open; pass 1 has the screenshot panel left by pass 0's camera click. In
        // both, walking and Escape do nothing until Close.
        for (int blocker = 0; blocker < 2; blocker++)
        {
            float z = Player.position.z;
            Walk(10);
            Key(KeyCode.Escape);
            Assert.False(Player.position.z != z || Paused);
            if (blocker == 1)
            {
                // Share logs its call with the last screenshot path as the argument.
                Click("Share");
                Assert.True(Logged("[android] ShareScreenShotUnity(") && Logged(ScreenShotGUI.Instance.lastScreenShotPath + ")"));
            }
            Click("Close");
            Assert.False(HelpGUI.showHelp || GameHarness.Shows("Close"));
            Walk(10);
            Assert.True(Player.position.z > z + 1);
            // Camara saves a screenshot, logs its file name under [capture], and opens the panel
            // with Share.
            Click("Camara");
            Assert.True(Logged("[capture] " + Path.GetFileName(ScreenShotGUI.Instance.lastScreenShotPath)) && File.Exists(ScreenShotGUI.Instance.lastScreenShotPath) && GameHarness.Shows("Share"));
        }
        // Help comes only with the first new world of this data folder.
        Assert.False(newWorldShowsHelp());
    });

    [Fact]
    public void TotalsKeptInPlayerPrefsGoToDataBinAtTheFirstPlay() => GameHarness.Run(() =>
    {
        string data = GameHarness.NewDataFolder();
        GameHarness.Launch(data);
        // These totals sit in PlayerPrefs before the first play; at the later pause they are sent
        // as 5 and 7.
        PlayerPrefs.SetInt("totalPutBlock", 5);
        PlayerPrefs.SetInt("totalDigBlock", 7);
        Click(Play);
        Click(New);
        Click(Create);
        GameHarness.WaitForPlay();
        // Killed before any pause: the next launch has data.bin alone.
        GameHarness.NewWorld(0, data);
        Key(KeyCode.Escape);
        Assert.True(Sent("PUT_BLOCKS", 5) && Sent("REMOVED_BLOCKS", 7));
    });

    [Fact]
    public void PlayTimeAndPutDigCountsUnlockAchievementsAndTotalsAreKeptInDataBin() => GameHarness.Run(() =>
    {
        string data = GameHarness.NewDataFolder();
        FlatWorld(data);
        // One block put and one dug, so the first pause sends 1 and 1.
        WallAhead();
        Tap(512, 300);
        Hold(14);
        // 12000 frames reach the 10-minute achievement but not the 30-minute one; 24000 more,
        // 36000 in all, reach it.
        Engine.Frames(12000);
        Assert.True(Logged("DesbloquearLogroUnity(ACHIEVEMENT_ID_PLAY_10_MINUTES)"));
        Assert.False(Logged("PLAY_30_MINUTES"));
        Engine.Frames(24000);
        Assert.True(Logged("DesbloquearLogroUnity(ACHIEVEMENT_ID_PLAY_30_MINUTES)"));
        Key(KeyCode.Escape);
        Assert.True(Sent("PUT_BLOCKS", 1) && Sent("REMOVED_BLOCKS", 1));
        Assert.True(Logged("LEADERBOARD_ID_TIME_PLAYED, "));

        // The next world's own counts, one short of 1000; the totals come from data.bin.
        PlayerPrefs.SetInt("w1putBlock", 998);
        // From 998, the first tap makes 999 with no achievement and the second makes 1000; one dig
        // takes 999 to 1000.
        PlayerPrefs.SetInt("w1digBlock", 999);
        PlayerPrefs.Save();
        FlatWorld(data);
        WallAhead();
        Tap(512, 300);
        Assert.False(Logged("PUT_1000_BLOCK"));
        Tap(512, 300);
        Assert.True(Logged("DesbloquearLogroUnity(ACHIEVEMENT_ID_PUT_1000_BLOCK)"));
        Assert.False(Logged("REMOVE_1000_BLOCK"));
        Hold(14);
        Assert.True(Logged("DesbloquearLogroUnity(ACHIEVEMENT_ID_REMOVE_1000_BLOCK)"));
        Key(KeyCode.Escape);
        // Totals from data.bin plus this world: 1 + 2 put and 1 + 1 dug.
        Assert.True(Sent("PUT_BLOCKS", 3) && Sent("REMOVED_BLOCKS", 2));
    });
}
