// Stand-in for the ZipUtil plug-in: unzips with System.IO.Compression.
using System.IO.Compression;

public class ZipUtil
{
    /// <summary>Extracts every entry of the zip into the folder, overwriting files already there.</summary>
    public static void Unzip(string zipFilePath, string location)
    {
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
    }
}
