/*
 * Plain alarm record; the MongoDB queries filter on these exact field names.
 */
using System;

namespace Zallavo.SemiFramework.MTBA.DataBase
{
    public class MTBAAlarmItemBase
    {
        public string RecipeId = "";
        public int AlarmId = 0;
        public string  AlarmMessage = "";
        public DateTime StartTime;
        public DateTime EndTime;

    }
}
