namespace VFD_Setup.Properties
{
    /// <summary>
    /// User settings of the program, kept by the framework's settings store.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono's store writes a user setting that was not assigned in this run as empty, so each
        /// one is assigned its own value before the save.
        /// </summary>
        public override void Save()
        {
            foreach (System.Configuration.SettingsProperty p in Properties)
                if (p.Attributes[typeof(System.Configuration.UserScopedSettingAttribute)] != null)
                    this[p.Name] = this[p.Name];
            base.Save();
        }

        /// <summary>
        /// The 16 custom colours of the colour dialogs, as comma-separated integers.
        /// </summary>
        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215,16777215")]
        public string ColorSet
        {
            get { return (string)this["ColorSet"]; }
            set { this["ColorSet"] = value; }
        }

        /// <summary>
        /// The media list of the TD graphic tab (one entry per line, fields "->-").
        /// </summary>
        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("")]
        public string playList
        {
            get { return (string)this["playList"]; }
            set { this["playList"] = value; }
        }

        /// <summary>
        /// Title line of the playlist file on the display: its column names, split by the
        /// language table's row 19.
        /// </summary>
        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("Index,FileName,Duration,Volume,Size")]
        public string playListTitle
        {
            get { return (string)this["playListTitle"]; }
        }
    }
}
