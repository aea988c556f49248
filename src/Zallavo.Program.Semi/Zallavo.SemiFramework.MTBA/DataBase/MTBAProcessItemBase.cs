/*
 * Plain record of one recipe run: recipe id plus start and end times.
 */
using System;

namespace Zallavo.SemiFramework.MTBA.DataBase
{
    public class MTBAProcessItemBase
    {
        public string RecipeId = "";
        public DateTime StartTime;
        public DateTime EndTime;
    }
}
