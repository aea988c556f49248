/*
 * Bindable row for the per-alarm breakdown of one MTBA result. Each setter raises a change
 * notification only when the value really changes. The four-argument constructor writes the fields
 * directly and raises none.
 */
using Stylet;



namespace Zallavo.SemiFramework.MTBA.Data
{
    /// <summary>
    /// 类 ： 将每个异常的次数分开显示
    /// </summary>
    public class AlarmParameterItem : PropertyChangedBase
    {
        /// <summary>
        /// Rank shown in the grid. The view model rewrites it as 1, 2, 3… after sorting by Count,
        /// so the default of 1 remains only on rows that were never ranked.
        /// </summary>
        private int _num = 1;
        public int Num
        {
            get { return _num; }
            set
            {
                if (_num != value)
                {
                    _num = value;
                    OnPropertyChanged("Num");
                }
            }
        }
        
        private int _alarmId = 0;

        public int AlarmId
        {
            get { return _alarmId; }
            set
            {
                if (_alarmId != value)
                {
                    _alarmId = value;
                    OnPropertyChanged("AlarmId");
                }
            }
        }

        private string _alarmMessage = "";
        public string AlarmMessage
        {
            get { return _alarmMessage; }
            set {
                if (_alarmMessage != value)
                {
                    _alarmMessage = value;
                    OnPropertyChanged("AlarmMessage");
                }
            }
        }

        /// <summary>
        /// Number of collected alarm records with this AlarmId in the selected row's run intervals.
        /// The view model gets it by counting those records, not by summing their own Count.
        /// </summary>
        private int _count = 0;
        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                if (value != _count)
                {
                    _count = value;
                    OnPropertyChanged(nameof(Count));
                }
            }
        }

        public AlarmParameterItem()
        {

        }

        /// <summary>
        /// Assigns the backing fields without going through the setters, so no change notifications
        /// are raised for these initial values.
        /// </summary>
        public AlarmParameterItem(int num,int alarmId,string alarmMessage,int count)
        {
            this._num = num;
            this._alarmId = alarmId;
            this._alarmMessage = alarmMessage;
            this._count = count;
        }

    }
}
