/*
 * Serializable save data for the special event's prints: Data holds one SpecialEventPrintData per
 * event, each with story-read, reward-taken and reprint-date state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.SpecialEvent
{
    using static Common.ExternalData;

    [Serializable()]
    public class Data : ParamBase
    {
        /// <summary>
        /// Starts empty rather than null, so a new Data can be added to at once.
        /// </summary>
        public List<SpecialEventPrintData> eventData = new List<SpecialEventPrintData>();
        public Data() {}
    }

    [Serializable()]
    public class SpecialEventPrintData {
        public int eventNumber;
        public bool readEventStory;
        public bool gotTodayEventReward;
        public string againSpecialPrintDate = "2016-02-15";
    }
}
