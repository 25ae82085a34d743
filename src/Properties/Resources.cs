/*
 * Exposes binary resources embedded in the assembly as byte arrays. Each property passes its own
 * name to Get, which opens the manifest resource stream and copies it into a new array on every
 * read, so callers never share one buffer.
 */
namespace VFD_Setup.Properties
{
    /// <summary>
    /// Binary resources of the program (fonts, code pages, firmware images), embedded from
    /// Resources\*.bin.
    /// </summary>
    internal static class Resources
    {
        static byte[] Get(string name)
        {
            // The resource name is the namespace and folder, then the name, then .bin; for
            // example, CP932 looks up VFD_Setup.Resources.CP932.bin. A name that is not embedded
            // gives a null stream, so s.Length throws.
            using (System.IO.Stream s = typeof(Resources).Assembly.GetManifestResourceStream("VFD_Setup.Resources." + name + ".bin"))
            {
                byte[] data = new byte[s.Length];
                s.Read(data, 0, data.Length);
                return data;
            }
        }

        internal static byte[] BIDI { get { return Get("BIDI"); } }
        internal static byte[] CP932 { get { return Get("CP932"); } }
        internal static byte[] CP936 { get { return Get("CP936"); } }
        internal static byte[] CP949 { get { return Get("CP949"); } }
        internal static byte[] CP950 { get { return Get("CP950"); } }
        internal static byte[] Codepage_107 { get { return Get("Codepage_107"); } }
        internal static byte[] HP_v288 { get { return Get("HP_v288"); } }
        internal static byte[] LCM_Unicode_16x16_110 { get { return Get("LCM_Unicode_16x16_110"); } }
        internal static byte[] LD960_BootLoader_103 { get { return Get("LD960_BootLoader_103"); } }
        internal static byte[] LM730_LM930_Ver20503 { get { return Get("LM730_LM930_Ver20503"); } }
    }
}
