/*
 * Enum of preset query spans, from an empty choice through ten minutes back to all records.
 */
namespace Zallavo.SemiFramework.MTBA.Data
{
    public enum QuickQuery
    {
        置空,
        前十分钟,
        前三十分钟,
        前一小时,
        前三小时,
        前十二小时,
        前二十四小时,
        前三天,
        前十天,
        前一个月,
        全部,
    }
}
