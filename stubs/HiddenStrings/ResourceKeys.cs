// Stand-in for the program's hidden string table, which is not part of this project.
// The code reaches that one table under four spellings (ResourceKeys.GetString, OSC.Decode,
// StringTable.Get, TextTable.GetString); every spelling answers the placeholder "#" + n and
// nothing else. It holds no strings and decodes nothing.
namespace Resources2
{
    public static class ResourceKeys
    {
        public static string GetString(int n) { return "#" + n; }
    }
}

namespace VFD_Setup
{
    internal static class OSC { public static string Decode(int n) { return Resources2.ResourceKeys.GetString(n); } }
    internal static class StringTable { public static string Get(int n) { return Resources2.ResourceKeys.GetString(n); } }
    internal static class TextTable { public static string GetString(int n) { return Resources2.ResourceKeys.GetString(n); } }
}
