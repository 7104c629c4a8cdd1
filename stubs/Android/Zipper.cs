// Stand-in for the native zipper "com.solravik.zipper": really unzips and zips, with System.IO.Compression.
using System.IO;
using System.IO.Compression;

public class Zipper
{
    /// <summary>
    /// Extracts every entry under location, overwriting files that are there.
    /// </summary>
    public void unzip(string zipFile, string location)
    {
        ZipFile.ExtractToDirectory(zipFile, location, true);
    }

    /// <summary>
    /// Writes a new zipFile holding each file by its own name.
    /// </summary>
    public void zip(string zipFile, string[] files)
    {
        using (ZipArchive archive = new ZipArchive(File.Create(zipFile), ZipArchiveMode.Create))
        {
            foreach (string file in files)
            {
                archive.CreateEntryFromFile(file, Path.GetFileName(file));
            }
        }
    }
}
