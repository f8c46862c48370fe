/*
 * Serializable holder for world-clock fields such as date-time, UTC offset and file time, with no
 * behaviour.
 */
using System;

namespace LanleRex{
    [Serializable]
    public class WorldClock{
        public string currentDateTime;
        public string utcOffset;
        public string dayOfTheWeek;
        public string timeZoneName;
        public long currentFileTime;
        public string ordinalDate;
        public string serviceResponse;
    }
}
