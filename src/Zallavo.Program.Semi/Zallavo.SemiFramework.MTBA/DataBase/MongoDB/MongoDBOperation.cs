/*
 * A MongoDB implementation of IDBOperation that stores MTBA alarm and process records in two
 * collections. Initial must run first: it creates the client and database, which live in static
 * fields, so every instance uses whichever connection was initialised last. The queries match only
 * records lying wholly inside the window (StartTime >= start and EndTime <= end), optionally
 * narrowed by recipe. They block the caller until the driver returns and copy the results into
 * base-type lists so callers' casts succeed. CountAsync gives a document count capped at a limit.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zallavo.SemiFramework.MTBA.DataBase.MongoDB
{
    public class MongoDBOperation : IDBOperation

    {
        /// <summary>
        /// The collection handle is fetched from _database on every access; before Initial,
        /// _database is null and access throws.
        /// </summary>
        public IMongoCollection<MongoMTBAAlarmItem> MTBAAlarmCollection
        {
            get { return _database.GetCollection<MongoMTBAAlarmItem>(_mtbaAlarmCollectionName); }
        }
        public IMongoCollection<MongoMTBAProcessItem> MTBAProcessCollection
        {
            get { return _database.GetCollection<MongoMTBAProcessItem>(_mtbaProcessCollectionName); }
        }
        /// <summary>
        /// Both filter fields are reassigned by every query and hold only the last filter built.
        /// </summary>
        private FilterDefinition<MongoMTBAAlarmItem> _filterAlarm;
        private FilterDefinition<MongoMTBAProcessItem> _filterProcess;
        private string _databaseName = "Zallavo";
        /// <summary>
        /// Defaults used by the parameterless constructor, which DataBaseManager uses.
        /// </summary>
        private string _connectionString = "mongodb://localhost:27017/";

        private string _mtbaAlarmCollectionName = "MTBAAlarmLogs";
        private string _mtbaProcessCollectionName = "MTBAProcessLogs";

        protected static IMongoDatabase _database;
        protected static IMongoClient _client;
        private int _maxcount = 75000;

        /// <summary>
        /// Only stores settings; no connection is made until Initial.
        /// </summary>
        public MongoDBOperation(string databaseName, string connectionString)
        {
            _databaseName = databaseName;
            _connectionString = connectionString;
        }
        public MongoDBOperation()
        {
        }

        public void Initial()
        {
            _client = new MongoClient(_connectionString);
            _database = _client.GetDatabase(_databaseName);
        }
        public void InsertMTBAAlarmItem(MTBAAlarmItemBase item)
        {
            // Items that are not MongoMTBAAlarmItem are ignored without error.
            MongoMTBAAlarmItem mongoItem = item as MongoMTBAAlarmItem;
            if (mongoItem != null)
                MTBAAlarmCollection.InsertOne(mongoItem);
        }
        public void InsertMTBAProcessItem(MTBAProcessItemBase item)
        {
            MongoMTBAProcessItem mongoItem = item as MongoMTBAProcessItem;
            if (mongoItem != null)
                MTBAProcessCollection.InsertOne(mongoItem);
        }
        public object GetMTBAAlarmItems(DateTime startTime, DateTime endTime)
        {
            FilterDefinitionBuilder<MongoMTBAAlarmItem> builder = Builders<MongoMTBAAlarmItem>.Filter;
            // Both bounds must hold, so an alarm that begins before startTime or ends after
            // endTime is excluded.
            _filterAlarm = builder.Gte("StartTime", startTime) & builder.Lte("EndTime", endTime);

            // Task.Run moves the await onto the thread pool and .Result blocks until it finishes;
            // driver errors surface wrapped in an AggregateException.
            var alarmitemlist = Task.Run(async () => await MTBAAlarmCollection.Find(_filterAlarm).ToListAsync()).Result;
            var items = new List<MTBAAlarmItemBase>();
            // The copy is needed because List<MongoMTBAAlarmItem> cannot be cast to
            // List<MTBAAlarmItemBase>; List<T> is invariant.
            foreach (var item in alarmitemlist)
            {
                items.Add(item);
            }
            return items;
        }
        public object GetMTBAAlarmItems(string recipeId, DateTime startTime, DateTime endTime)
        {
            FilterDefinitionBuilder<MongoMTBAAlarmItem> builder = Builders<MongoMTBAAlarmItem>.Filter;
            _filterAlarm = builder.Gte("StartTime", startTime) & builder.Lte("EndTime", endTime);
            // &= combines with logical AND, so the recipe must match as well as the window.
            _filterAlarm &= builder.Eq("RecipeId", recipeId);

            var alarmitemlist = Task.Run(async () => await MTBAAlarmCollection.Find(_filterAlarm).ToListAsync()).Result;
            var items = new List<MTBAAlarmItemBase>();
            foreach (var item in alarmitemlist)
            {
                items.Add(item);
            }
            return items;
        }
        public object GetMTBAAlarmItemCount(string recipeId, DateTime startTime, DateTime endTime)
        {
            FilterDefinitionBuilder<MongoMTBAAlarmItem> builder = Builders<MongoMTBAAlarmItem>.Filter;
            _filterAlarm = builder.Gte("StartTime", startTime) & builder.Lte("EndTime", endTime);
            _filterAlarm &= builder.Eq("RecipeId", recipeId);

            // Counts by loading every matching document and returns a boxed int, which
            // DataBaseManager unboxes with an (int) cast.
            var alarmitemlist = Task.Run(async () => await MTBAAlarmCollection.Find(_filterAlarm).ToListAsync()).Result;

            return alarmitemlist.Count;
        }
        public object GetAllRecipeMTBAProcessItems(DateTime startTime, DateTime endTime)
        {
            FilterDefinitionBuilder<MongoMTBAProcessItem> builder = Builders<MongoMTBAProcessItem>.Filter;
            _filterProcess = builder.Gte("StartTime", startTime) & builder.Lte("EndTime", endTime);

            var processitemlist = Task.Run(async () => await MTBAProcessCollection.Find(_filterProcess).ToListAsync()).Result;
            var items = new List<MTBAProcessItemBase>();
            foreach (var item in processitemlist)
            {
                items.Add(item);
            }
            return items;
        }
        public object GetCurrentRecipeMTBAProcessItems(string currentRecipeId, DateTime startTime, DateTime endTime)
        {
            FilterDefinitionBuilder<MongoMTBAProcessItem> builder = Builders<MongoMTBAProcessItem>.Filter;
            _filterProcess = builder.Gte("StartTime", startTime) & builder.Lte("EndTime", endTime);
            _filterProcess &= builder.Eq("RecipeId", currentRecipeId);

            var processitemlist = Task.Run(async () => await MTBAProcessCollection.Find(_filterProcess).ToListAsync()).Result;
            // Base-type list so that DataBaseManager's as-cast to List<MTBAProcessItemBase> does
            // not yield null.
            var items = new List<MTBAProcessItemBase>();
            foreach (var item in processitemlist)
            {
                items.Add(item);
            }
            return items;
        }
        /// <summary>
        /// Avoids a full count on large results. Skipping maxcount documents and reading one shows
        /// whether more than maxcount match. With maxcount 75000, 80000 matches return 75000, while
        /// 500 matches fall through to an exact count of 500.
        /// </summary>
        public async Task<long> CountAsync<T>(string collName, FilterDefinition<T> filter, int maxcount) where T : class, new()
        {
            var coll = _database.GetCollection<T>(collName);
            var cursor = await coll.Find(filter).Skip(maxcount).Limit(1).ToCursorAsync();
            // Any() on the cursor runs synchronously and reads at most the one document requested
            // by Limit(1).
            bool any = cursor.Any();
            if (any){
                return maxcount;
            }
            else { 
                return await coll.Find(filter).CountDocumentsAsync();
            }
        }
    }

    /// <summary>
    /// _id maps to the document's primary key; the driver fills an empty ObjectId on insert.
    /// </summary>
    public class MongoMTBAAlarmItem : MTBAAlarmItemBase
    {
        public ObjectId _id;
    }
    public class MongoMTBAProcessItem : MTBAProcessItemBase
    {
        public ObjectId _id;
    }
}
