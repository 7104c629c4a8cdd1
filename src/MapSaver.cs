using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ThreadUnity;
using UnityEngine;

/// <summary>
/// A world is the folder MainMenu.savePath. It holds position.txt, five lines:
///   x,y,z,w,x,y,z   the player's position and rotation
///   version         MapVersionTransform.VERSION
///   hour            TOD.hora
///   sizeX,sizeZ     WorldGenerator.SizeX and SizeZ
///   counter         GrowingTrees.counter
/// and one file per chunk, chunk_X_Y_Z.txt (chunk coordinates), with a line for each non-empty
/// cell: "x,y,z,type,direction[,state...]", x y z local to the chunk, type the EnumBlocks value,
/// direction the BlockDirection value. The state of a prefab follows:
///   Door*      open,clockwise (1 or 0)
///   FenceDoor  open
///   Lamp       on,hasSwitch,switchX,switchY,switchZ
///   Switch     hasLamp,lampX,lampY,lampZ
///   GrowingTree time
/// PrefabExtension cells are not written: the Door or Bed they belong to puts them back on load.
/// Floats are written with the invariant culture ('.' decimals), as ReadPosition parses them.
/// </summary>
public class MapSaver {
    const string POSITION_FILE = "position.txt";
    const string ORDEN_MUNDOS = "ordenMundos";

    /// <summary>
    /// Saves where the player stands, the hour, the size and the tree counter of the world being
    /// played.
    /// </summary>
    public IEnumerator SavePosition() {
        Transform player = CharacterInputController.charTransform;
        SavePosition(player.position, player.rotation);
        yield break;
    }

    public void SavePosition(Vector3 position, Quaternion rotation) {
        string text = FormattableString.Invariant(
            $"{position.x},{position.y},{position.z},{rotation.w},{rotation.x},{rotation.y},{rotation.z}\n{MapVersionTransform.VERSION}\n{TOD.hora}\n{WorldGenerator.SizeX},{WorldGenerator.SizeZ}\n{GrowingTrees.counter}\n");
        Directory.CreateDirectory(MainMenu.savePath);
        File.WriteAllText(MainMenu.savePath + POSITION_FILE, text);
    }

    public string GetPosition() {
        return File.ReadAllText(MainMenu.savePath + POSITION_FILE);
    }

    public void SaveChunk(Chunk chunk) {
        StringBuilder text = new StringBuilder();
        for (int z = 0; z < Chunk.SIZE; z++) {
            for (int y = 0; y < Chunk.SIZE; y++) {
                for (int x = 0; x < Chunk.SIZE; x++) {
                    BlockData data = chunk.blocks[z, y, x];
                    if (data.IsEmpty()) {
                        continue;
                    }
                    EnumBlocks type = data.block.GetBlockType();
                    if (type == EnumBlocks.PrefabExtension) {
                        continue;
                    }
                    text.Append(x).Append(',').Append(y).Append(',').Append(z).Append(',');
                    text.Append((int)type).Append(',').Append((int)data.GetDirection());
                    if (data.block is PrefabBlock) {
                        text.Append(GetPrefabState(type, data.associatedObject));
                    }
                    text.Append('\n');
                }
            }
        }
        Directory.CreateDirectory(MainMenu.savePath);
        File.WriteAllText(GetChunkFile(chunk.position), text.ToString());
    }

    /// <summary>
    /// Puts a chunk's saved cells into the map; a chunk with no file stays empty. Prefabs are made
    /// on the main thread, where their state is set back on their own components.
    /// </summary>
    public void LoadChunk(Chunk chunk) {
        string file = GetChunkFile(chunk.position);
        if (!File.Exists(file)) {
            return;
        }
        BlockSet blockSet = Map.Instance.GetBlockSet();
        foreach (string line in File.ReadAllLines(file)) {
            if (line.Length == 0) {
                continue;
            }
            string[] values = line.Split(',');
            Vector3i pos = new Vector3i(chunk.position.x * Chunk.SIZE + int.Parse(values[0]),
                chunk.position.y * Chunk.SIZE + int.Parse(values[1]),
                chunk.position.z * Chunk.SIZE + int.Parse(values[2]));
            EnumBlocks type = (EnumBlocks)int.Parse(values[3]);
            BlockDirection direction = (BlockDirection)int.Parse(values[4]);
            Block block = blockSet.GetBlock(type);
            if (block is PrefabBlock) {
                ThreadsManager.ExecInMainThread(delegate() {
                    BlockData data = new BlockData(block, pos, direction, false);
                    SetPrefabState(type, data.associatedObject, direction, pos, values);
                    Map.Instance.SetBlock(data, pos);
                });
            } else {
                Map.Instance.SetBlock(new BlockData(block, pos, direction, false), pos);
            }
        }
    }

    string GetPrefabState(EnumBlocks type, GameObject prefab) {
        if (IsDoor(type)) {
            Door door = prefab.GetComponent<Door>();
            return "," + Bit(door.open) + "," + Bit(door.IsClockwiseOpening());
        } else if (type == EnumBlocks.FenceDoor) {
            return "," + Bit(prefab.GetComponent<FenceDoor>().open);
        } else if (type == EnumBlocks.Lamp) {
            Lamp lamp = prefab.GetComponent<Lamp>();
            return "," + Bit(lamp.on) + "," + Bit(lamp.hasSwitch) + "," + Position(lamp.complementPos);
        } else if (type == EnumBlocks.Switch) {
            Switch sw = prefab.GetComponent<Switch>();
            return "," + Bit(sw.hasLamp) + "," + Position(sw.complementPos);
        } else if (type == EnumBlocks.GrowingTree) {
            return "," + prefab.GetComponent<GrowingTree>().time;
        }
        return string.Empty;
    }

    void SetPrefabState(EnumBlocks type, GameObject prefab, BlockDirection direction, Vector3i pos, string[] values) {
        if (IsDoor(type)) {
            Door door = prefab.GetComponent<Door>();
            if (values[6] == "1") {
                door.SetClockwiseOpening(direction);
            }
            if (values[5] == "1") {
                door.Open();
            }
        } else if (type == EnumBlocks.FenceDoor) {
            if (values[5] == "1") {
                prefab.GetComponent<FenceDoor>().Open();
            }
        } else if (type == EnumBlocks.Lamp) {
            Lamp lamp = prefab.GetComponent<Lamp>();
            lamp.on = values[5] == "1";
            lamp.hasSwitch = values[6] == "1";
            lamp.complementPos = ReadPosition(values, 7);
            lamp.FixLight();
        } else if (type == EnumBlocks.Switch) {
            Switch sw = prefab.GetComponent<Switch>();
            sw.hasLamp = values[5] == "1";
            sw.complementPos = ReadPosition(values, 6);
        } else if (type == EnumBlocks.GrowingTree) {
            prefab.GetComponent<GrowingTree>().setTime(int.Parse(values[5]), pos);
        }
    }

    static bool IsDoor(EnumBlocks type) {
        // Any block type whose name starts with "Door" is a door, as the map editor reads it.
        return type.ToString().StartsWith("Door");
    }

    static string Bit(bool value) {
        return value ? "1" : "0";
    }

    static string Position(Vector3i pos) {
        return pos.x + "," + pos.y + "," + pos.z;
    }

    static Vector3i ReadPosition(string[] values, int first) {
        return new Vector3i(int.Parse(values[first]), int.Parse(values[first + 1]), int.Parse(values[first + 2]));
    }

    static string GetChunkFile(Vector3i chunkPos) {
        return MainMenu.savePath + "chunk_" + chunkPos.x + "_" + chunkPos.y + "_" + chunkPos.z + ".txt";
    }

    /// <summary>
    /// Refills the list with the worlds found in the maps folder, each with the size its position
    /// file gives. Worlds missing from PlayerPrefs "ordenMundos" ("#name=index#...", written by the
    /// menu when a world is chosen) come first, the most recently saved first; then the others in
    /// their saved order.
    /// </summary>
    public IEnumerator GetWorlds(List<MainMenu.World> worlds) {
        worlds.Clear();
        Dictionary<string, int> orden = ReadOrden(PlayerPrefs.GetString(ORDEN_MUNDOS, string.Empty));
        Dictionary<string, DateTime> saved = new Dictionary<string, DateTime>();

        string mapsPath = GameSetup.SDCardPath + MainMenu.path;
        Directory.CreateDirectory(mapsPath);
        foreach (string folder in Directory.GetDirectories(mapsPath)) {
            string positionFile = Path.Combine(folder, POSITION_FILE);
            if (!File.Exists(positionFile)) {
                continue;
            }
            string[] size = File.ReadAllText(positionFile).Split('\n')[3].Split(',');
            MainMenu.World world = new MainMenu.World(Path.GetFileName(folder), int.Parse(size[0]), int.Parse(size[1]));
            int index;
            if (orden.TryGetValue(world.name, out index)) {
                world.orden = index;
            }
            saved[world.name] = File.GetLastWriteTime(positionFile);
            worlds.Add(world);
        }

        worlds.Sort(delegate(MainMenu.World a, MainMenu.World b) {
            if ((a.orden < 0) != (b.orden < 0)) {
                return a.orden < 0 ? -1 : 1;
            }
            if (a.orden < 0) {
                int bySaved = saved[b.name].CompareTo(saved[a.name]);
                return bySaved != 0 ? bySaved : string.CompareOrdinal(a.name, b.name);
            }
            return a.orden != b.orden ? a.orden.CompareTo(b.orden) : string.CompareOrdinal(a.name, b.name);
        });
        yield break;
    }

    static Dictionary<string, int> ReadOrden(string ordenMundos) {
        Dictionary<string, int> orden = new Dictionary<string, int>();
        foreach (string entry in ordenMundos.Split('#')) {
            int equals = entry.LastIndexOf('=');
            if (equals < 0) {
                continue;
            }
            orden[entry.Substring(0, equals)] = int.Parse(entry.Substring(equals + 1));
        }
        return orden;
    }

    public IEnumerator DeleteWorld(MainMenu.World world) {
        string folder = GameSetup.SDCardPath + MainMenu.path + world.name + "/";
        if (Directory.Exists(folder)) {
            Directory.Delete(folder, true);
        }
        yield break;
    }
}
