/*
 * Supplies compile-time string constants for the code-page selection lists: one font family, one
 * control-name prefix and forty captions that differ only in their trailing number, from 0 to 39.
 */
namespace VFD_Setup
{
    /// <summary>
    /// Font, name prefix and items of the five LM730 code-page lists (create_LM730CP_CB).
    /// </summary>
    internal static class UiText
    {
        /// <summary>
        /// A const field's value is copied at compile time into every place that reads it, so these
        /// strings can also serve as switch labels or attribute arguments, and an edit reaches
        /// their users only when that code is rebuilt.
        /// </summary>
        public const string FontName = "Arial";
        public const string ComboBoxNamePrefix = "CP";
        /// <summary>
        /// Each OptionN is "Code page " followed by N, so the number in the caption always equals
        /// the number in the field's name; for example, Option12 is "Code page 12".
        /// </summary>
        public const string Option0 = "Code page 0";
        public const string Option1 = "Code page 1";
        public const string Option2 = "Code page 2";
        public const string Option3 = "Code page 3";
        public const string Option4 = "Code page 4";
        public const string Option5 = "Code page 5";
        public const string Option6 = "Code page 6";
        public const string Option7 = "Code page 7";
        public const string Option8 = "Code page 8";
        public const string Option9 = "Code page 9";
        public const string Option10 = "Code page 10";
        public const string Option11 = "Code page 11";
        public const string Option12 = "Code page 12";
        public const string Option13 = "Code page 13";
        public const string Option14 = "Code page 14";
        public const string Option15 = "Code page 15";
        public const string Option16 = "Code page 16";
        public const string Option17 = "Code page 17";
        public const string Option18 = "Code page 18";
        public const string Option19 = "Code page 19";
        public const string Option20 = "Code page 20";
        public const string Option21 = "Code page 21";
        public const string Option22 = "Code page 22";
        public const string Option23 = "Code page 23";
        public const string Option24 = "Code page 24";
        public const string Option25 = "Code page 25";
        public const string Option26 = "Code page 26";
        public const string Option27 = "Code page 27";
        public const string Option28 = "Code page 28";
        public const string Option29 = "Code page 29";
        public const string Option30 = "Code page 30";
        public const string Option31 = "Code page 31";
        public const string Option32 = "Code page 32";
        public const string Option33 = "Code page 33";
        public const string Option34 = "Code page 34";
        public const string Option35 = "Code page 35";
        public const string Option36 = "Code page 36";
        public const string Option37 = "Code page 37";
        public const string Option38 = "Code page 38";
        /// <summary>
        /// Option39 is the last; no constant exists for a page number above 39.
        /// </summary>
        public const string Option39 = "Code page 39";
    }
}
