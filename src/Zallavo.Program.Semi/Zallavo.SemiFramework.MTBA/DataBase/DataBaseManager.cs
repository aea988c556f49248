using System;
using System.Collections.Generic;
using ZallavoFramework.Core;

namespace Zallavo.SemiFramework.MTBA.DataBase
{
    public class DataBaseManager
    {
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
        public DataBaseManager()
        {
            _dbOperation = new MongoDB.MongoDBOperation();
            _dbOperation.Initial();
        }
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
            Data.MTBAParameterItem tbaParameterItem = new Data.MTBAParameterItem();

            var processItemList = _dbOperation.GetCurrentRecipeMTBAProcessItems(recipeId, startTime, endTime) as List<MTBAProcessItemBase>;
            int almcount = 0;
            TimeSpan timespan = new TimeSpan();
            for (int i = 0; i < processItemList.Count; i++)
            {
                timespan += processItemList[i].EndTime - processItemList[i].StartTime;
                almcount += (int)_dbOperation.GetMTBAAlarmItemCount(recipeId, processItemList[i].StartTime, processItemList[i].EndTime);
            }

            double mtba = Math.Round((timespan.TotalMinutes / almcount), 4);

            tbaParameterItem.Num = num;
            tbaParameterItem.RecipeName = recipeId;
            tbaParameterItem.RunTime = string.Format(@"{0:00}:{1:mm\:ss}", (int)timespan.TotalHours, timespan);
            tbaParameterItem.AlarmCount = almcount;
            tbaParameterItem.MTBAValue = mtba;
            tbaParameterItem.AlarmParameterItemList = null;
            tbaParameterItem.ProcessItemList = processItemList;

            return tbaParameterItem;
        }
        public Zallavo.SemiFramework.DefaultConfig.Extends.ObservableCollectionExtension<Data.AlarmParameterItem> CountRecipeAlarmData(string recipeId, DateTime startTime, DateTime endTime)
        {
            var AlarmService = IoC.Get<ZallavoFramework.AlarmService.IAlarmManager>();
            DefaultConfig.Extends.ObservableCollectionExtension<Data.AlarmParameterItem> parameterItemList = new DefaultConfig.Extends.ObservableCollectionExtension<Data.AlarmParameterItem>();
            var getAlarmItemList = _dbOperation.GetMTBAAlarmItems(recipeId, startTime, endTime) as List<MTBAAlarmItemBase>;
            for (int i = 0; i < getAlarmItemList.Count; i++)
            {
                Data.AlarmParameterItem alarmItem = new Data.AlarmParameterItem();
                alarmItem.Num = i + 1;
                alarmItem.AlarmId = getAlarmItemList[i].AlarmId;
                alarmItem.AlarmMessage = AlarmService.ToAlarmTableItem(getAlarmItemList[i].AlarmId).AlarmMessage;
                parameterItemList.Add(alarmItem);
            }
            return parameterItemList;
        }
    }
}
