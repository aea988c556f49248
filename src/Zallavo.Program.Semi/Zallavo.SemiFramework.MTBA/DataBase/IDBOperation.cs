/*
 * Storage contract for MTBA alarm and process records. Initial must run before any insert or
 * query. Queries return object, so callers cast to the list or count type that the implementation
 * actually produces.
 */
using System;

namespace Zallavo.SemiFramework.MTBA.DataBase
{
    public interface IDBOperation
    {
        void Initial();
        void InsertMTBAAlarmItem(MTBAAlarmItemBase item);
        void InsertMTBAProcessItem(MTBAProcessItemBase item);
        object GetMTBAAlarmItems(DateTime startTime, DateTime endTime);
        object GetMTBAAlarmItems(string recipeId, DateTime startTime, DateTime endTime);
        object GetMTBAAlarmItemCount(string recipeId, DateTime startTime, DateTime endTime);
        object GetAllRecipeMTBAProcessItems(DateTime startTime, DateTime endTime);
        object GetCurrentRecipeMTBAProcessItems(string currentRecipeId, DateTime startTime, DateTime endTime);
    }
}
