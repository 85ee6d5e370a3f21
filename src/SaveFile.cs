using System;
using System.Collections.Generic;

namespace SiegeSong
{
    /// <summary>
    /// The world state written to a ".ssng" file: every actor's statistics, the world objects and
    /// the in-game date.
    /// </summary>
    [Serializable]
    public class SaveFile
    {
        public List<Statistics> Actors = new List<Statistics>();
        public List<WorldObject> WorldObjects = new List<WorldObject>();
        public int Year;
        public int Day;
        public int Hour;
        public int Minute;
    }
}
