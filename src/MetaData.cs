using System;

namespace SiegeSong
{
    /// <summary>
    /// What the save list shows of a save, written to its ".sngm" file.
    /// </summary>
    [Serializable]
    public class MetaData
    {
        public string Title;
        public string PlayerFullName;
        public int PlayerLevel;
        public string PlayerActiveQuestFriendlyName;
        public string LastPlayedOn;
        public string InGameDate;
        public string FileNameSuffix;
        public int ScreenWidth;
        public int ScreenHeight;
    }
}
