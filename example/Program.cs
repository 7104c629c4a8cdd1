/*
 * Drives the game from text commands. Main registers the scenes and prefabs, loads scene 0, then
 * reads standard input one line at a time and hands each line to Run. Run splits the line into
 * words and turns them into simulated keys, clicks, touches or typed text, or into engine frames.
 * Only "frames", "key" and "click" run frames themselves, so input from "hold", "release", "touch"
 * and "type" is seen on the next frame that a later command runs. Touch keeps each finger's last
 * point in a shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The device is the console: one command a line from standard input; the game's log goes to
/// standard output as it runs.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed whenever Run rejects a line; quit is listed too, although Main handles it before Run
    /// is called.
    /// </summary>
    const string Usage = "commands: frames N | key NAME | hold NAME | release NAME | click X Y | "
        + "touch ID down X Y | touch ID move X Y | touch ID up | type TEXT | screen | look | quit";

    // Last point of each finger, so "touch ID up" ends where the finger was.
    static Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();

    public static void Main()
    {
        // Registration comes first, so that index 0 passed to LoadScene resolves to the Startup
        // builder.
        Scenes.RegisterAll();
        SceneManager.LoadScene(0);

        string line;
        // ReadLine returns null at the end of input, which ends the loop the same way quit does.
        while ((line = Console.ReadLine()) != null)
        {
            // Trailing spaces stay: they may be typed text.
            line = line.TrimStart().TrimEnd('\r');
            // Blank lines are skipped without printing the usage text.
            if (line.Length == 0)
            {
                continue;
            }
            // Trailing spaces were kept above, so they are trimmed here only for this comparison.
            if (line.TrimEnd() == "quit")
            {
                break;
            }
            if (!Run(line))
            {
                Console.WriteLine(Usage);
            }
            // Flushing after every command lets a program reading the output see its results
            // before it sends the next line.
            Console.Out.Flush();
            // Checked after each command, so a quit raised inside the game during its frames also
            // ends the loop.
            if (Engine.QuitRequested)
            {
                break;
            }
        }
        Console.Out.Flush();
        // The world's loading thread may still be running; ending the process ends it, as quitting does on the phone.
        Environment.Exit(0);
    }

    static bool Run(string line)
    {
        // Main only passes lines whose first character is not a space, so w always has a first
        // word.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        KeyCode key;
        int n;
        float x, y;
        switch (w[0])
        {
            case "frames":
                // A negative count is rejected, and "frames 0" is accepted but runs no frame.
                if (w.Length != 2 || !int.TryParse(w[1], out n) || n < 0) return false;
                // A phone's frames take time, in which the world's loading thread does its part.
                for (int i = 0; i < n; i++)
                {
                    Engine.Frame();
                    System.Threading.Thread.Sleep(1);
                }
                return true;
            case "key":
                if (w.Length != 2 || !ParseKey(w[1], out key)) return false;
                // Down, frame, up, frame: the game sees the key held for one frame and released on
                // the next.
                InputDevice.KeyDown(key);
                Engine.Frame();
                InputDevice.KeyUp(key);
                Engine.Frame();
                return true;
            case "hold":
                if (w.Length != 2 || !ParseKey(w[1], out key)) return false;
                // The key stays down until a "release" command, and no frame runs here.
                InputDevice.KeyDown(key);
                return true;
            case "release":
                if (w.Length != 2 || !ParseKey(w[1], out key)) return false;
                InputDevice.KeyUp(key);
                return true;
            case "click":
                if (w.Length != 3 || !Num(w[1], out x) || !Num(w[2], out y)) return false;
                InputDevice.Click(x, y);
                Engine.Frame();
                Engine.Frame();
                return true;
            case "touch":
                return Touch(w);
            case "type":
                // Reads the raw line rather than the words, so inner and trailing spaces survive:
                // "type a  b " gives "a  b ". A bare "type" or "type " is rejected.
                if (line.Length <= 5) return false;
                InputDevice.Type(line.Substring(5));
                return true;
            case "screen":
                if (w.Length != 1) return false;
                foreach (GUI.DrawnItem item in GUI.Drawn)
                {
                    Rect r = item.ScreenRect;
                    // Example output: Button "Play" 412,300 200x50.
                    Console.WriteLine(item.Kind + " \"" + item.Text + "\" " + F(r.x) + "," + F(r.y) + " " + F(r.width) + "x" + F(r.height));
                }
                return true;
            case "look":
                if (w.Length != 1) return false;
                Look();
                return true;
        }
        return false;
    }

    static bool Touch(string[] w)
    {
        int id;
        float x, y;
        if (w.Length < 3 || !int.TryParse(w[1], out id)) return false;
        // The "up" form takes exactly three words.
        if (w[2] == "up" && w.Length == 3)
        {
            Vector2 last;
            // An unknown finger leaves last at (0,0), so its Ended touch is reported at the
            // origin.
            fingers.TryGetValue(id, out last);
            // Removing the entry lets the same id start fresh with a later "down".
            fingers.Remove(id);
            InputDevice.Touch(id, TouchPhase.Ended, last.x, last.y);
            return true;
        }
        if ((w[2] != "down" && w[2] != "move") || w.Length != 5 || !Num(w[3], out x) || !Num(w[4], out y)) return false;
        // "move" is accepted without a prior "down"; both forms record the point that a later "up"
        // uses.
        fingers[id] = new Vector2(x, y);
        InputDevice.Touch(id, w[2] == "down" ? TouchPhase.Began : TouchPhase.Moved, x, y);
        return true;
    }

    /// <summary>
    /// The stand-in for seeing the world: the camera's position and the block at the centre of
    /// the view, found as Builder.GetCursor finds the struck block.
    /// </summary>
    static void Look()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            Console.WriteLine("no camera");
            return;
        }
        Vector3 p = cam.transform.position;
        Console.WriteLine("camera " + F(p.x) + "," + F(p.y) + "," + F(p.z));
        Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
        RaycastHit hit;
        if (!Physics.Raycast(ray, out hit, 100f))
        {
            Console.WriteLine("looking at nothing");
            return;
        }
        // The hit point lies on the struck face, so it is pushed 0.01 further along the ray into
        // the block before rounding to a cell. For example, a face hit at x = 2.5 while moving
        // toward +x becomes 2.51, which rounds to cell 3.
        Vector3 hitPos = hit.point + ray.direction * 0.01f;
        Vector3i cell = new Vector3i(Mathf.RoundToInt(hitPos.x), Mathf.RoundToInt(hitPos.y), Mathf.RoundToInt(hitPos.z));
        BlockData data = Map.Instance.GetBlock(cell);
        // A cell with no block, such as Air, is reported as "empty".
        string name = data.block == null ? "empty" : data.block.GetName();
        Console.WriteLine("looking at " + name + " " + cell.x + "," + cell.y + "," + cell.z + " at distance " + F(hit.distance));
    }

    static bool ParseKey(string name, out KeyCode key)
    {
        // Case is ignored. IsDefined rejects numeric strings like "9999", which TryParse accepts
        // but which name no KeyCode.
        return Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(KeyCode), key);
    }

    static bool Num(string s, out float v)
    {
        // The invariant culture means "1.5" parses the same on any system locale, and Float allows
        // a sign, a decimal point and an exponent.
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
    }

    static string F(float v)
    {
        // At most two decimals and no trailing zeros: 3.0 prints "3" and 2.456 prints "2.46".
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
