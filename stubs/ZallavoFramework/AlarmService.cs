// Stand-in for the maker's alarm service: the alarm event and the host's alarm manager.
using System.Collections.Generic;

namespace ZallavoFramework.AlarmService
{
    public class AlarmEvent
    {
        public bool IsSolved { get; set; }
        public int AlarmID { get; set; }
    }

    public class AlarmTableItem
    {
        public string AlarmMessage { get; set; }
    }

    public interface IAlarmManager
    {
        AlarmTableItem ToAlarmTableItem(int alarmId);
    }

    /// <summary>
    /// The host's alarm manager: answers from the alarm table that the host fills.
    /// </summary>
    public class AlarmManager : IAlarmManager
    {
        public Dictionary<int, string> AlarmTable { get; } = new Dictionary<int, string>();

        public AlarmTableItem ToAlarmTableItem(int alarmId)
        {
            return new AlarmTableItem { AlarmMessage = AlarmTable[alarmId] };
        }
    }
}
