using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MongoDB.Driver;
using Xunit;
using Zallavo.SemiFramework.MTBA.DataBase;
using Zallavo.SemiFramework.MTBA.DataBase.MongoDB;
using ZallavoFramework.AlarmService;

namespace MTBA.Tests
{
    /// <summary>
    /// The store, through DataBaseManager.Instance and its DBOperation, against the MongoDB stand-in
    /// on localhost:27017. The store and IoC are static, so each test has its own recipe ids and times.
    /// </summary>
    public class StoreTests
    {
        private static readonly DateTime T = new DateTime(2026, 3, 2, 8, 0, 0);

        /// <summary>
        /// Runs once, before the first test touches the class, so the server and alarm table exist
        /// before any insert or message lookup.
        /// </summary>
        static StoreTests()
        {
            new MongoServer.MongoServer(27017).Start();
            var alarmManager = new AlarmManager();
            alarmManager.AlarmTable[1] = "门未关";
            alarmManager.AlarmTable[2] = "真空异常";
            Stylet.IoC.Register<IAlarmManager>(alarmManager);
        }

        private static IDBOperation DB
        {
            get { return DataBaseManager.Instance.DBOperation; }
        }

        /// <summary>
        /// Items come from the manager's factory, not from a bare MTBAProcessItemBase; the last
        /// test shows that a base-class item is not read back.
        /// </summary>
        private static void RecordRun(string recipeId, DateTime start, DateTime end)
        {
            var item = DataBaseManager.Instance.GetMTBAProcessItemInstance();
            item.RecipeId = recipeId;
            item.StartTime = start;
            item.EndTime = end;
            DB.InsertMTBAProcessItem(item);
        }

        private static void RecordAlarm(string recipeId, int alarmId, DateTime start, DateTime end)
        {
            var item = DataBaseManager.Instance.GetMTBAAlarmItemInstance();
            item.RecipeId = recipeId;
            item.AlarmId = alarmId;
            item.StartTime = start;
            item.EndTime = end;
            DB.InsertMTBAAlarmItem(item);
        }

        [Fact]
        public void CountRecipeMTBADataCountsTheRecipesRunsInTheRangeAndTheirAlarms()
        {
            RecordRun("mtba", T, T.AddMinutes(30));
            RecordAlarm("mtba", 1, T.AddMinutes(5), T.AddMinutes(6));
            RecordAlarm("mtba", 2, T.AddMinutes(10), T.AddMinutes(11));
            RecordAlarm("mtba-other", 1, T.AddMinutes(12), T.AddMinutes(13));
            RecordAlarm("mtba", 1, T.AddMinutes(40), T.AddMinutes(41));
            RecordRun("mtba", T.AddHours(1), T.AddHours(1).AddMinutes(30));
            RecordAlarm("mtba", 1, T.AddHours(1).AddMinutes(5), T.AddHours(1).AddMinutes(6));
            RecordRun("mtba-other", T, T.AddHours(1));
            RecordRun("mtba", T.AddHours(3), T.AddHours(4));

            // Range T to T+2h: the "mtba" runs at T and T+1h count and the one at T+3h does not,
            // giving 30+30 = 60 minutes, "01:00:00". Of the in-range "mtba" alarms at +5, +10, +40
            // and +65 minutes, only three are expected: the one at +40, between runs, is not
            // counted. MTBAValue is 60 / 3 = 20. "mtba-other" records are left out by recipe.
            var row = DataBaseManager.Instance.CountRecipeMTBAData(1, "mtba", T, T.AddHours(2));

            Assert.Equal("mtba", row.RecipeName);
            Assert.Equal("01:00:00", row.RunTime);
            Assert.Equal(3, row.AlarmCount);
            Assert.Equal(20, row.MTBAValue);
            Assert.Equal(2, row.ProcessItemList.Count);

            RecordRun("mtba-long", T, T.AddHours(25).AddMinutes(30));
            // A 25.5-hour run prints as "25:30:00", so hours go past 24 instead of rolling into
            // days.
            Assert.Equal("25:30:00", DataBaseManager.Instance.CountRecipeMTBAData(1, "mtba-long", T, T.AddDays(2)).RunTime);
        }

        [Fact]
        public void CountRecipeAlarmDataListsTheAlarmsWithTheirMessages()
        {
            var t = T.AddDays(1);
            RecordAlarm("alarmdata", 2, t.AddMinutes(1), t.AddMinutes(2));
            RecordAlarm("alarmdata", 1, t.AddMinutes(3), t.AddMinutes(4));
            RecordAlarm("alarmdata", 1, t.AddMinutes(50), t.AddMinutes(51));

            // The alarms at +1 (id 2) and +3 (id 1) lie in the 30-minute range and the one at +50
            // does not. Num counts from 1, and the message comes from the registered alarm table.
            var alarms = DataBaseManager.Instance.CountRecipeAlarmData("alarmdata", t, t.AddMinutes(30));

            Assert.Equal(new[] { "1 2 真空异常", "2 1 门未关" }, alarms.Select(a => a.Num + " " + a.AlarmId + " " + a.AlarmMessage));
        }

        [Fact]
        public void AllRecipeReadsKeepWhatLiesInsideTheRange()
        {
            var t = T.AddDays(2);
            RecordRun("all-a", t, t.AddMinutes(10));
            RecordRun("all-b", t.AddMinutes(20), t.AddMinutes(30));
            RecordRun("all-before", t.AddMinutes(-10), t.AddMinutes(5));
            RecordRun("all-after", t.AddMinutes(50), t.AddMinutes(70));
            RecordAlarm("all-a", 1, t.AddMinutes(1), t.AddMinutes(2));
            RecordAlarm("all-b", 2, t.AddMinutes(21), t.AddMinutes(22));
            RecordAlarm("all-after", 1, t.AddMinutes(59), t.AddMinutes(61));

            // Only items whose start and end both lie in t to t+1h are kept: "all-before" starts
            // 10 minutes early, and "all-after" and its alarm end past the hour.
            var runs = (List<MTBAProcessItemBase>)DB.GetAllRecipeMTBAProcessItems(t, t.AddHours(1));
            var alarms = (List<MTBAAlarmItemBase>)DB.GetMTBAAlarmItems(t, t.AddHours(1));

            Assert.Equal(new[] { "all-a", "all-b" }, runs.Select(r => r.RecipeId));
            Assert.Equal(new[] { "all-a", "all-b" }, alarms.Select(a => a.RecipeId));
        }

        [Fact]
        public async Task CountAsyncStopsCountingAtMaxcount()
        {
            var t = T.AddDays(3);
            for (int i = 0; i < 3; i++)
            {
                RecordRun("count", t.AddMinutes(i), t.AddMinutes(i + 1));
            }
            // CountAsync is not on IDBOperation, hence the cast to the MongoDB class.
            var operation = (MongoDBOperation)DB;
            var filter = Builders<MongoMTBAProcessItem>.Filter.Eq("RecipeId", "count");

            // Three runs match; a maxcount of 2 caps the answer at 2, while 5 returns the true 3.
            Assert.Equal(2, await operation.CountAsync("MTBAProcessLogs", filter, 2));
            Assert.Equal(3, await operation.CountAsync("MTBAProcessLogs", filter, 5));
        }

        [Fact]
        public void AnItemOfTheBaseClassIsNotStored()
        {
            var t = T.AddDays(4);
            DB.InsertMTBAProcessItem(new MTBAProcessItemBase { RecipeId = "base", StartTime = t, EndTime = t.AddMinutes(1) });
            DB.InsertMTBAAlarmItem(new MTBAAlarmItemBase { RecipeId = "base", AlarmId = 1, StartTime = t, EndTime = t.AddMinutes(1) });

            Assert.Empty((List<MTBAProcessItemBase>)DB.GetCurrentRecipeMTBAProcessItems("base", t, t.AddHours(1)));
            Assert.Empty((List<MTBAAlarmItemBase>)DB.GetMTBAAlarmItems("base", t, t.AddHours(1)));
        }
    }
}
