using System;
using UnityEngine;

/// <summary>
/// The prefabs the code loads by name (Resources.Load through PrefabList.Load): the sound player,
/// the explosion, the map editor, each prefab block's object and its model in the hand. Models
/// are small cubes, so Prefab.OnBuild has vertices to tint.
/// </summary>
public static class Prefabs
{
    public static void RegisterAll()
    {
        Engine.RegisterPrefab("AudioPlayer", () => {
            GameObject go = new GameObject("AudioPlayer");
            go.AddComponent<AudioSource>();
            go.AddComponent<SfxPlayer>();
            return go;
        });
        Engine.RegisterPrefab("Explosion", () => Model("Explosion"));
        Engine.RegisterPrefab("MapEditor", MapEditorPrefab);

        Block("Ladder", go => go.AddComponent<Ladder>());
        // The wall light has no behaviour of its own: it hangs on the face it was put on, as a ladder.
        Block("Light", go => go.AddComponent<Ladder>());
        Block("Lamp", LampParts);
        Block("LampCeiling", LampParts);
        Block("Switch", go => go.AddComponent<Switch>());
        Block("Door", go => {
            Door door = go.AddComponent<Door>();
            door.doorOpen = new AudioClip("doorOpen");
            door.doorClose = new AudioClip("doorClose");
            Part(go, "Leaf");
        });
        Block("FenceDoor", go => {
            FenceDoor door = go.AddComponent<FenceDoor>();
            door.doorOpen = new AudioClip("doorOpen");
            door.doorClose = new AudioClip("doorClose");
            Part(go, "LeafLeft");
            Part(go, "LeafRight");
        });
        Block("Fence", go => {
            Fence fence = go.AddComponent<Fence>();
            fence.front = Part(go, "front");
            fence.back = Part(go, "back");
            fence.left = Part(go, "left");
            fence.right = Part(go, "right");
        });
        Block("Bed", go => go.AddComponent<Bed>());
        Block("GrowingTree", go => go.AddComponent<GrowingTree>());
        Block("PrefabExtension", go => go.AddComponent<PrefabExtension>());

        // The model held in the hand for each prefab block of the inventory.
        foreach (Block block in new BlockSet().GetBlocks())
        {
            PrefabBlock prefab = block as PrefabBlock;
            if (prefab != null)
            {
                string name = "Mano" + prefab.GetPrefabName();
                Engine.RegisterPrefab("ObjetosMano/" + name, () => Model(name));
            }
        }
    }

    // What stands in its cell is struck by the camera's rays (a tap opens a door, a held finger digs it);
    // what hangs on a face is reached through the face it hangs on.
    static readonly string[] Struck = { "Door", "FenceDoor", "Fence", "Bed", "GrowingTree", "PrefabExtension" };

    static void Block(string name, Action<GameObject> parts)
    {
        Engine.RegisterPrefab(name, () => {
            GameObject go = Model(name);
            if (Array.IndexOf(Struck, name) >= 0)
            {
                go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh;
            }
            parts(go);
            return go;
        });
    }

    // Child 0 the lamp's body (its shader shows on or off), child 1 its light.
    static void LampParts(GameObject go)
    {
        go.AddComponent<Lamp>();
        Part(go, "Body");
        Scenes.Child(go, "Light").AddComponent<Light>();
    }

    static GameObject MapEditorPrefab()
    {
        GameObject go = new GameObject("MapEditor");
        MapEditor editor = go.AddComponent<MapEditor>();
        go.AddComponent<InputReading>();
        go.AddComponent<SelectionRendering>();
        editor.toolBarLeftBG = Scenes.Tex("toolBarLeftBG", 77, 600);
        editor.toolBarRightBG = Scenes.Tex("toolBarRightBG", 154, 450);
        editor.arrow = Scenes.Tex("arrow", 12, 12);
        editor.exportWindowBG = Scenes.Tex("exportWindowBG", 793, 300);
        editor.importWindowBG = Scenes.Tex("importWindowBG", 500, 600);
        // One icon a left tool: copy/paste, add/remove, export, import, replace.
        editor.toolBarLeftIcons = new Texture[] {
            Scenes.Tex("toolBarLeftIcons0"), Scenes.Tex("toolBarLeftIcons1"), Scenes.Tex("toolBarLeftIcons2"),
            Scenes.Tex("toolBarLeftIcons3"), Scenes.Tex("toolBarLeftIcons4")
        };
        GameObject selection = Scenes.Child(go, "Selection");
        for (int i = 1; i <= 4; i++)
        {
            Scenes.Child(selection, "Square" + i).AddComponent<LineRenderer>().positionCount = 5;
        }
        return go;
    }

    static GameObject Model(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<MeshFilter>().sharedMesh = Cube();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static GameObject Part(GameObject parent, string name)
    {
        GameObject part = Scenes.Child(parent, name);
        part.AddComponent<MeshFilter>().sharedMesh = Cube();
        part.AddComponent<MeshRenderer>();
        return part;
    }

    /// <summary>
    /// A cube 0.5 on a side about the origin.
    /// </summary>
    public static Mesh Cube()
    {
        Mesh mesh = new Mesh();
        Vector3[] v = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            v[i] = new Vector3((i & 1) == 0 ? -0.25f : 0.25f, (i & 2) == 0 ? -0.25f : 0.25f, (i & 4) == 0 ? -0.25f : 0.25f);
        }
        mesh.vertices = v;
        mesh.triangles = new int[] {
            0, 2, 3, 0, 3, 1,   4, 5, 7, 4, 7, 6,   0, 4, 6, 0, 6, 2,
            1, 3, 7, 1, 7, 5,   0, 1, 5, 0, 5, 4,   2, 6, 7, 2, 7, 3
        };
        mesh.RecalculateNormals();
        return mesh;
    }
}
