/*
 * Declares an entry point in the native FXFileImporter library that takes four strings and returns
 * an int.
 */
using System.Runtime.InteropServices;

public class FXFileImporter
{
    [DllImport("FXFileImporter", CharSet = CharSet.Auto)]
    public static extern int ImportMDLFile(string licenseFilename, string programCode, string publicKey, string hmacKey);
}
