namespace VFD_Setup
{
    /// <summary>
    /// Status texts that some displays mix into their list replies after a copy-mode change.
    /// </summary>
    internal static class serCM
    {
        internal static class Itm
        {
            internal static class UP712
            {
                public const string CopyModeOK = "UP712 COPY MODE OK";
                public const string CopyModeFAIL = "UP712 COPY MODE FAIL";
            }

            internal static class U721
            {
                public const string CopyModeOK = "U721 COPY MODE OK";
            }
        }
    }
}
