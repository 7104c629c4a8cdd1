using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static UnityEngine.KeyCode;

public class MapEditorTests
{
    static readonly KeyCode[] Size3x2x2 = { X, O, O, Z, O, Y, O };

    static MapEditor Editor() { return Object.FindObjectOfType(typeof(MapEditor)) as MapEditor; }
    static bool Shows(string text) { return GameHarness.Shows(text); }
    static EnumBlocks InHand() { return Builder.Instance.GetSelectedBlock().GetBlockType(); }
    static BlockData At(int x, int y, int z) { return Map.Instance.GetBlock(x, y, z); }
    static EnumBlocks? TypeAt(int x, int y, int z) { BlockData d = At(x, y, z); return d.IsEmpty() ? (EnumBlocks?)null : d.block.GetBlockType(); }
    static T Part<T>(int x, int y, int z) where T : Component { return At(x, y, z).associatedObject.GetComponent<T>(); }
    static int Errors() { lock (Debug.LogMessages) return Debug.LogMessages.Count(m => m.StartsWith("[error]")); }
    static void Keys(params KeyCode[] keys) { foreach (KeyCode key in keys) GameHarness.Key(key); }
    static void Finger(TouchPhase phase, float x, float y) { InputDevice.Touch(7, phase, x, y); Engine.Frames(2); }

    static void Tap() { Finger(TouchPhase.Began, 512, 300); Finger(TouchPhase.Ended, 512, 300); }

    /// <summary>On the rotate pad: 0.4 degree a point across, 0.55 a point up.</summary>
    static void Drag(float dx, float dy)
    {
        Finger(TouchPhase.Began, 500, 400);
        Finger(TouchPhase.Moved, 500 + dx, 400 + dy);
        Finger(TouchPhase.Ended, 500 + dx, 400 + dy);
    }

    /// <summary>Add, paste, replace air: a long press on the rotate pad.</summary>
    static void RightAction()
    {
        Finger(TouchPhase.Began, 512, 300);
        Engine.Frames(12);
        Finger(TouchPhase.Ended, 512, 300);
        Engine.Frames(2);
    }

    static GameObject Put(EnumBlocks type, int x, int y, int z, BlockDirection direction = BlockDirection.Z_PLUS)
    {
        BlockData data = new BlockData(Map.Instance.GetBlockSet().GetBlock(type), new Vector3i(x, y, z), direction);
        Map.Instance.SetBlockAndRecompute(data, new Vector3i(x, y, z));
        return data.associatedObject;
    }

    /// <summary>
    /// A new world made flat and saved, the player at 16,11.5,16 looking +z at 16,10,18; the house (Dirt, open door,
    /// lamp, switch, sapling, a light on the floor) at x 15..17 y 10..11 z 18..19; the editor, aimed by its first tap (copy).
    /// </summary>
    static SelectionRendering Flat(string data = null, bool house = false)
    {
        GameHarness.NewWorld(0, data);
        Block stone = Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Stone);
        for (int i = 0; i < 32 * 32 * 32; i++)
            Map.Instance.SetBlock(new BlockData(i % 32 > 10 ? null : stone), new Vector3i(i / 1024, i % 32, i / 32 % 32));
        Map.Instance.RecomputeArea(Vector3i.zero, new Vector3i(31, 31, 31));
        foreach (Chunk chunk in Map.Instance.GetChunks()) chunk.Save();
        CharacterInputController.charTransform.position = new Vector3(16, 11.5f, 16);
        Drag(0, -70);
        if (house)
        {
            Put(EnumBlocks.Dirt, 15, 10, 18);
            Door door = Put(EnumBlocks.Door, 15, 11, 18, BlockDirection.Z_MINUS).GetComponent<Door>();
            door.SetClockwiseOpening(BlockDirection.Z_MINUS);
            door.Open();
            Put(EnumBlocks.Lamp, 16, 11, 19, BlockDirection.X_PLUS);
            Put(EnumBlocks.Switch, 17, 11, 18);
            Put(EnumBlocks.GrowingTree, 17, 11, 19);
            Put(EnumBlocks.Light, 16, 11, 18, BlockDirection.Y_MINUS);
        }
        Keys(Plus);
        Tap();
        return Editor().GetComponent<SelectionRendering>();
    }

    /// <summary>The house rebuilt facing +x at x 18..19, z 15..17: turned a quarter right.</summary>
    static void AssertTurnedHouse(int saplingTime)
    {
        Assert.Equal(EnumBlocks.Dirt, TypeAt(18, 10, 17));
        Assert.Equal(BlockDirection.X_MINUS, At(18, 11, 17).GetDirection());
        Assert.True(Part<Door>(18, 11, 17).open && Part<Door>(18, 11, 17).IsClockwiseOpening());
        Assert.Equal(EnumBlocks.PrefabExtension, TypeAt(18, 12, 17));
        Assert.True(Part<Lamp>(19, 11, 16).on && Part<Switch>(18, 11, 15).hasLamp);
        Assert.Equal(saplingTime, Part<GrowingTree>(19, 11, 15).time);
        Assert.Equal(BlockDirection.Y_MINUS, At(18, 11, 16).GetDirection());
    }

    static Vector3 Square(int n, int corner) { return Editor().transform.Find("Selection/Square" + n).GetComponent<LineRenderer>().GetPosition(corner); }

    [Fact]
    public void PlusOpensMinusClosesTabQAndRMoveTheFocusAndDigitsPickAToolASlotOrAShape()
    {
        GameHarness.Run(() =>
        {
            GameHarness.NewWorld();
            Keys(Plus, Plus);
            Assert.Single(Object.FindObjectsOfType(typeof(MapEditor)));
            Assert.Same(Editor(), MapEditor.Instance);
            InputReading input = Editor().GetComponent<InputReading>();
            Assert.True(MapEditor.lockDigAndPut);
            // Digits pick a tool (import, with nothing exported yet, reads no file and throws nothing); after Tab, a
            // quick-bar slot; after Tab, a shape.
            int errors = Errors();
            Keys(Alpha4);
            Assert.Equal(errors, Errors());
            Keys(Alpha3, Tab, Alpha2, Tab, Alpha3);
            Assert.Equal((int)MapEditor.ToolBarLeftTools.export, input.toolBarLeftFocus);
            Assert.Equal(EnumBlocks.Stone, InHand());
            Assert.Equal(new Vector3i(16, 1, 1), Editor().GetComponent<SelectionRendering>().selectionSize);

            // Q hides the left bar (the focus leaves it); R the right one (Tab skips it).
            Keys(Tab, Q);
            Assert.False(Shows("toolBarLeftBG"));
            Assert.Equal(1, input.focus);
            Keys(Q, R, Tab, Tab);
            Assert.False(Shows("toolBarRightBG"));
            Assert.Equal(0, input.focus);
            Keys(R);
            Assert.Equal(2, input.focus);

            Keys(Minus, Alpha3);
            Assert.Null(Editor());
            Assert.False(MapEditor.lockDigAndPut || MapEditor.unableBlocksBar || Shows("toolBarLeftBG"));
            Assert.Equal(EnumBlocks.Sand, InHand());
        });
    }

    [Fact]
    public void ModeKeysChangeTheSelectionAndItsSquaresFollowTheView()
    {
        GameHarness.Run(() =>
        {
            SelectionRendering selection = Flat();
            // T: the cell before the face looked at. M X O: moved. M, an axis, O or I: resized.
            Keys(T);
            Assert.True(Shows("Modo de seleccion: Externa"));
            Assert.Equal(new Vector3(16, 11, 18), selection.selectedBlockPos);
            Keys(T, M, X, O);
            Assert.True(Shows("Position: X:1 Y:0 Z:0"));
            Keys(I, M);
            Keys(Size3x2x2);
            Assert.True(Shows("Size: X:3 Y:2 Z:2"));
            // A quarter turn right: ahead on +x, 2 along x, 3 along z.
            Drag(225, 0);
            Assert.Equal(new Vector3(17.5f, 9.5f, 14.5f), Square(2, 0));
            Assert.Equal(new Vector3(19.5f, 11.5f, 17.5f), Square(1, 2));
            // C: snapped to the chunk.
            Keys(Tab, Tab, Alpha8, C, H);
            Assert.True(Shows("Modo chunk"));
            Assert.Equal(new Vector3(15.5f, -0.5f, 15.5f), Square(2, 0));
            Assert.Equal(new Vector3(31.5f, 15.5f, 31.5f), Square(1, 2));
            Assert.True(Shows("Tab: Cambiar el foco entre las barras de herramientas"));
        });
    }

    [Fact]
    public void ReplaceRemoveAndAddChangeTheSelectionAndTheChunksComeBackAfterARestart()
    {
        GameHarness.Run(() =>
        {
            string data = GameHarness.NewDataFolder();
            Flat(data);
            Put(EnumBlocks.Dirt, 15, 10, 18);
            Put(EnumBlocks.Dirt, 14, 10, 18);
            GameObject door = Put(EnumBlocks.Door, 16, 11, 19, BlockDirection.Z_MINUS);
            Keys(X, O, O, Z, O);

            // Replace: slot 0's Dirt becomes slot 1's Stone; right: air does.
            Keys(Alpha5);
            Tap();
            Assert.Equal(EnumBlocks.Stone, TypeAt(15, 10, 18));
            Assert.Equal(EnumBlocks.Dirt, TypeAt(14, 10, 18));
            Keys(T);
            RightAction();
            Assert.Equal(EnumBlocks.Stone, TypeAt(17, 11, 19));
            Assert.Equal(EnumBlocks.Door, TypeAt(16, 11, 19));

            // After a lamp, the hand holds its switch, a prefab: not put.
            Put(EnumBlocks.Lamp, 20, 11, 20);
            Keys(T, Alpha2);
            Assert.Equal(EnumBlocks.Switch, InHand());
            RightAction();
            Assert.True(Shows("No se pueden colocar prefabs desde el Map Editor"));
            Assert.Equal(EnumBlocks.Stone, TypeAt(15, 11, 18));

            // Remove empties the selection, the door with its upper half.
            Tap();
            Assert.All(new[] { TypeAt(15, 11, 18), TypeAt(17, 11, 19), TypeAt(16, 11, 19), TypeAt(16, 12, 19) }, Assert.Null);
            Assert.True(door == null);

            // Add fills it with slot 0's block, facing the player.
            Keys(Tab, Alpha1, Tab, Tab, T);
            RightAction();
            Assert.Equal(EnumBlocks.Dirt, TypeAt(15, 11, 18));
            Assert.Equal(EnumBlocks.Dirt, TypeAt(17, 11, 19));

            // The changed chunks (x 15 and 16 are in two) are saved through the queue.
            GameHarness.Launch(data);
            GameHarness.ClickButton(LanguageSet.GetText(EnumWords.Play));
            GameHarness.ClickButton(LanguageSet.GetText(EnumWords.World) + " 1");
            GameHarness.WaitForPlay();
            Assert.Equal(new EnumBlocks?[] { EnumBlocks.Dirt, EnumBlocks.Dirt, null }, new[] { TypeAt(15, 11, 18), TypeAt(17, 11, 19), TypeAt(16, 12, 19) });
            Assert.Equal(BlockDirection.Z_MINUS, At(16, 11, 19).GetDirection());
        });
    }

    [Fact]
    public void CopyThenPasteRebuildsTheRegionTurnedToTheFacingWithItsPrefabsState()
    {
        GameHarness.Run(() =>
        {
            Flat(null, true);
            Keys(Size3x2x2);
            Tap();

            // Facing +x, an export there leaves the copy as it was; a selection that is not the copy's size takes nothing.
            Drag(225, 0);
            Keys(Alpha3);
            Tap();
            GameHarness.ClickButton("Exportar");
            Keys(Alpha1, X, O);
            RightAction();
            Assert.True(Shows("El tamaño de las selecciones no coincide"));
            Assert.Null(TypeAt(18, 11, 17));

            Keys(I);
            RightAction();
            AssertTurnedHouse(Part<GrowingTree>(17, 11, 19).time);
        });
    }

    [Fact]
    public void ExportWritesTheSelectionToADatFileAndImportRebuildsTheChosenFile()
    {
        GameHarness.Run(() =>
        {
            Flat(null, true);
            string folder = GameSetup.SDCardPath + "/MineBuild/exported/";
            Keys(Size3x2x2);

            // A tap opens the name window.
            Keys(Alpha3);
            Tap();
            InputDevice.Type("house");
            GameHarness.ClickButton("Exportar");
            string[] lines = File.ReadAllLines(folder + "house.dat");
            string Cell(EnumBlocks type, BlockDirection direction) { return (int)type + "," + (int)(byte)direction; }
            Assert.Equal("3,2,2", lines[0]);
            Assert.Equal(Cell(EnumBlocks.Door, BlockDirection.Z_MINUS) + ",1,1", lines[3]);
            Assert.Equal(Cell(EnumBlocks.Lamp, BlockDirection.X_PLUS) + ",1,2,1,0", lines[8]);

            // With the name cleared: noname.dat.
            Tap();
            Rect field = GUI.Drawn.First(d => d.Kind == "textfield").ScreenRect;
            InputDevice.Click(field.center.x, field.center.y);
            InputDevice.Type(new string('\b', 5));
            Engine.Frames(2);
            GameHarness.ClickButton("Exportar");
            Assert.Equal(lines, File.ReadAllLines(folder + "noname.dat"));

            // A link out of the selection is left off the line: the lamp without its switch, then the switch without its lamp.
            Keys(X, I);
            Tap();
            GameHarness.ClickButton("Exportar");
            Assert.Equal(Cell(EnumBlocks.Lamp, BlockDirection.X_PLUS) + ",1", File.ReadAllLines(folder + "noname.dat")[8]);
            Keys(O, Z, I);
            Tap();
            GameHarness.ClickButton("Exportar");
            Assert.Equal(Cell(EnumBlocks.Switch, BlockDirection.Z_PLUS), File.ReadAllLines(folder + "noname.dat")[6]);

            // V lists the folder; a click reads a file; a tap rebuilds it, turned.
            Keys(Alpha4, V);
            Assert.True(Shows("noname.dat"));
            GameHarness.ClickButton("house.dat");
            Drag(225, 0);
            Tap();
            GrowingTree sapling = Part<GrowingTree>(17, 11, 19);
            AssertTurnedHouse(sapling.time + sapling.posInArray);
            Assert.Equal(new Vector3i(19, 11, 16), Part<Switch>(18, 11, 15).complementPos);
            Assert.Equal(new Vector3i(18, 11, 15), Part<Lamp>(19, 11, 16).complementPos);
        });
    }
}
