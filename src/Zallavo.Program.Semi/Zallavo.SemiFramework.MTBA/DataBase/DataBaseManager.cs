/*
 * A lazily created singleton that owns one MongoDB-backed IDBOperation, initialised in its
 * constructor, and turns that store's raw query results into MTBA figures for a recipe.
 * CountRecipeMTBAData adds up the run time of a recipe's process records in a window and counts
 * the alarms inside each record's own span. It then divides minutes by alarms.
 * CountRecipeAlarmData lists a recipe's alarms, taking each message from the alarm service
 * resolved through IoC. The factory methods hand out Mongo subclasses, because the Mongo insert
 * methods accept nothing else.
 */
using System;
using System.Collections.Generic;
using ZallavoFramework.Core;

namespace Zallavo.SemiFramework.MTBA.DataBase
{
    public class DataBaseManager
    {
        /// <summary>
        /// volatile keeps other threads from seeing a reference to a half-built instance during the
        /// double-checked lock below.
        /// </summary>
        private static volatile DataBaseManager instance;
        private static readonly object obj = new object();
        private IDBOperation _dbOperation;

        public static DataBaseManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (obj)
                    {
                        if (instance == null)
                        {
                            instance = new DataBaseManager();
                        }
                    }
                }
                return instance;
            }
        }
        public IDBOperation DBOperation
        {
            get { return _dbOperation; }
        }
        /// <summary>
        /// Public, so callers can bypass Instance. Each new manager calls Initial again, which
        /// replaces the static client and database that all MongoDBOperation objects share.
        /// </summary>
        public DataBaseManager()
        {
            _dbOperation = new MongoDB.MongoDBOperation();
            _dbOperation.Initial();
        }
        /// <summary>
        /// Returns the Mongo subclass because MongoDBOperation's insert methods silently drop items
        /// of any other type.
        /// </summary>
        public MTBAProcessItemBase GetMTBAProcessItemInstance()
        {
            return new MongoDB.MongoMTBAProcessItem();
        }
        public MTBAAlarmItemBase GetMTBAAlarmItemInstance()
        {
            return new MongoDB.MongoMTBAAlarmItem();
        }
        public List<MongoDB.MongoMTBAProcessItem> GetMTBAProcessItemListInstance()
        {
            return new List<MongoDB.MongoMTBAProcessItem>();
        }
        public List<MTBAAlarmItemBase> GetMTBAAlarmItemListInstance()
        {
            return new List<MTBAAlarmItemBase>();
        }
        public Data.MTBAParameterItem CountRecipeMTBAData(int num, string recipeId, DateTime startTime, DateTime endTime)
        {
            Data.MTBAParameterItem mtbaParameterItem = new Data.MTBAParameterItem();

            // The as-cast works only because the Mongo query copies its results into a
            // List<MTBAProcessItemBase>; any other return type yields null here.
            var processItemList = _dbOperation.GetCurrentRecipeMTBAProcessItems(recipeId, startTime, endTime) as List<MTBAProcessItemBase>;
            int almcount = 0;
            TimeSpan timespan = new TimeSpan();
            for (int i = 0; i < processItemList.Count; i++)
            {
                timespan += processItemList[i].EndTime - processItemList[i].StartTime;
                // Alarms are counted per process span, so only alarms that start and end inside
                // one run's StartTime..EndTime are included.
                almcount += (int)_dbOperation.GetMTBAAlarmItemCount(recipeId, processItemList[i].StartTime, processItemList[i].EndTime);
            }

            // Example: runs totalling 90 minutes with 4 alarms give 22.5. With no alarms, the
            // double division gives Infinity, or NaN when there is also no run time.
            double mtba = Math.Round((timespan.TotalMinutes / almcount), 4);

            mtbaParameterItem.Num = num;
            mtbaParameterItem.RecipeName = recipeId;
            // Hours come from TotalHours, so they can exceed 24; 1 day 2 h 5 min 7 s prints as
            // "26:05:07".
            mtbaParameterItem.RunTime = string.Format(@"{0:00}:{1:mm\:ss}", (int)timespan.TotalHours, timespan);
            mtbaParameterItem.AlarmCount = almcount;
            mtbaParameterItem.MTBAValue = mtba;
            // Left null here; CountRecipeAlarmData builds the per-alarm list separately.
            mtbaParameterItem.AlarmParameterItemList = null;
            mtbaParameterItem.ProcessItemList = processItemList;

            return mtbaParameterItem;
        }
        public Zallavo.SemiFramework.DefaultConfig.Extends.ObservableCollectionExtension<Data.AlarmParameterItem> CountRecipeAlarmData(string recipeId, DateTime startTime, DateTime endTime)
        {
            var alarmService = IoC.Get<ZallavoFramework.AlarmService.IAlarmManager>();
            DefaultConfig.Extends.ObservableCollectionExtension<Data.AlarmParameterItem> parameterItemList = new DefaultConfig.Extends.ObservableCollectionExtension<Data.AlarmParameterItem>();
            var alarmItemList = _dbOperation.GetMTBAAlarmItems(recipeId, startTime, endTime) as List<MTBAAlarmItemBase>;
            for (int i = 0; i < alarmItemList.Count; i++)
            {
                Data.AlarmParameterItem alarmItem = new Data.AlarmParameterItem();
                // Numbering is 1-based, in the order the store returned the alarms.
                alarmItem.Num = i + 1;
                alarmItem.AlarmId = alarmItemList[i].AlarmId;
                // The message is taken from the alarm service's table for the id, not from the
                // stored AlarmMessage field.
                alarmItem.AlarmMessage = alarmService.ToAlarmTableItem(alarmItemList[i].AlarmId).AlarmMessage;
                parameterItemList.Add(alarmItem);
            }
            return parameterItemList;
        }
    }
}
