/*
 * Restores the character's saved state and gets it out of blocks. ReadPosition reads the text from
 * the map saver line by line and applies position, rotation, time of day, world size and tree
 * counter. Relocate lifts the character above the highest solid or fluid block in its column and
 * clears relocateAction. Update and UpdateRunning call Relocate. A helper returns the seconds
 * elapsed since a fixed local date.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public partial class CharacterInputController : MonoBehaviour
{
    public static double GetSecondsSinceAugust1st2014()
    {
        // DateTime.Now is local time, so the result moves with clock and time zone changes.
        System.DateTime date1 = new DateTime(2014, 8, 1);
        System.DateTime date2 = DateTime.Now;
        System.TimeSpan diff = date2.Subtract(date1);
        return diff.TotalSeconds;
    }

    /// <summary>
    /// Expects lines in order: position and rotation, a skipped line, time of day, world size, tree
    /// counter; a missing line stops reading the rest. Numbers are parsed with the invariant culture
    /// ('.' decimals), as MapSaver writes them.
    /// </summary>
    public void ReadPosition()
    {
        // This all-zero value is only replaced when the first line exists.
        var myRot = new Quaternion(0, 0, 0, 0);
        using (var reader = new StringReader(MapSaverFactory.GetMapSaver().GetPosition()))
        {
            string line = string.Empty;

            //x,y,z,rotacion(w,x,y,z)
            if ((line = reader.ReadLine()) != null)
            {
                // The line needs at least seven comma-separated fields, or indexing throws. The
                // rotation is stored w first, then x, y, z.
                string[] values = line.Split(',');
                charInitPos.x = float.Parse(values[0], CultureInfo.InvariantCulture);
                charInitPos.y = float.Parse(values[1], CultureInfo.InvariantCulture);
                charInitPos.z = float.Parse(values[2], CultureInfo.InvariantCulture);
                myRot.w = float.Parse(values[3], CultureInfo.InvariantCulture);
                myRot.x = float.Parse(values[4], CultureInfo.InvariantCulture);
                myRot.y = float.Parse(values[5], CultureInfo.InvariantCulture);
                myRot.z = float.Parse(values[6], CultureInfo.InvariantCulture);
                transform.position = charInitPos;
                transform.rotation = myRot;
            }

            // This line is read and discarded so that the next reads land on the time, size and
            // counter lines.
            if ((line = reader.ReadLine()) != null)
            {
            }
            //time
            if ((line = reader.ReadLine()) != null)
            {
                TOD.CambiarHorario(float.Parse(line, CultureInfo.InvariantCulture));
            }
                                
            if ((line = reader.ReadLine()) != null)
            {
                var values = line.Split(',');
                // The line holds SizeX then SizeZ, comma-separated.
                WorldGenerator.SizeX = int.Parse(values[0]);
                WorldGenerator.SizeZ = int.Parse(values[1]);
            }

            if ((line = reader.ReadLine()) != null)
            {
                GrowingTrees.counter = float.Parse(line, CultureInfo.InvariantCulture);
            }
        }
    }
    
    /// <summary>
    /// Cambio de lugar para que el personaje no quede atrapado en bloques no aire/agua
    /// </summary>
    public void Relocate()
    {
        // The scan starts at the floored foot height and goes up to Map.highestBlockY, sampling
        // the column at rounded x and z.
        int y1 = Mathf.FloorToInt(transform.position.y);
        int y = y1;
        Vector3i pos = new Vector3i();
        pos.x = Mathf.RoundToInt(transform.position.x);
        pos.z = Mathf.RoundToInt(transform.position.z);
        for (int i = y1; i <= Map.highestBlockY; i++)
        {
            pos.y = i;
            BlockData block = Map.Instance.GetBlock(pos);
            if (!block.IsEmpty())
            {
                if (block.IsSolid() || block.IsFluid())
                {
                    // Later matches overwrite earlier ones, so y ends as the highest solid or
                    // fluid block. With none found, it stays at the starting height.
                    y = i;
                }
            }
        }
        Vector3 newposition;
        newposition.x = pos.x;
        newposition.z = pos.z;
        // For example, standing at y 4.7 over a column whose top solid block is at 20 gives y 30.
        // With no blocks found, it gives 14.
        newposition.y = y + 10;
        transform.position = newposition;
        // Clearing the flag stops UpdateRunning from relocating again on the next frame.
        relocateAction = false;
    }
}
