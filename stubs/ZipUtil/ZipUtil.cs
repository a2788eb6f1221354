// Stand-in for the ZipUtil native plug-in: Unzip extracts a zip file into a folder, handing on to
// System.IO.Compression.
using System.IO;
using System.IO.Compression;

public class ZipUtil
{
    public static void Unzip(string zipFilePath, string location)
    {
        Directory.CreateDirectory(location);
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
    }
}
