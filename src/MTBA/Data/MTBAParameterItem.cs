/*
 * Bindable row holding one recipe's MTBA result for a queried range: grid number, recipe name, run
 * time text, alarm count and MTBA value. It also keeps the run intervals behind the result and the
 * per-alarm breakdown built from them. Scalar setters notify only on a real change, while the two
 * list setters always notify.
 */
using System.Collections.Generic;
using Zallavo.SemiFramework.MTBA.DataBase;
using Stylet;
using Zallavo.SemiFramework.DefaultConfig.Extends;

namespace Zallavo.SemiFramework.MTBA.Data
{
    public class MTBAParameterItem : PropertyChangedBase
    {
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


        private string _recipeName = "";
        public string RecipeName
        {
            get { return _recipeName; }
            set
            {
                if (_recipeName != value)
                {
                    _recipeName = value;
                    OnPropertyChanged("RecipeName");
                }
            }
        }

       
        private string _runTime = "";
        public string RunTime
        {
            get { return _runTime; }
            set
            {
                if (_runTime != value)
                {
                    _runTime = value;
                    OnPropertyChanged("RunTime");
                }
            }
        }

        private int _alarmCount = 0;
        public int AlarmCount
        {
            get { return _alarmCount; }
            set
            {
                if (_alarmCount != value)
                {
                    _alarmCount = value;
                    OnPropertyChanged("AlarmCount");
                }
            }
        }

        private double _mtbaValue = 0;
        public double MTBAValue
        {
            get { return _mtbaValue; }
            set
            {
                if (_mtbaValue != value)
                {
                    _mtbaValue = value;
                    OnPropertyChanged("MTBAValue");
                }
            }
        }

        /// <summary>
        /// Stays null until the row is first selected. The view model treats null as meaning the
        /// breakdown is not built yet, and once any list is assigned it never rebuilds it.
        /// </summary>
        private ObservableCollectionExtension<AlarmParameterItem> _alarmParameterItemList = null;
        public ObservableCollectionExtension<AlarmParameterItem> AlarmParameterItemList
        {
            get { return _alarmParameterItemList; }
            set
            {
                _alarmParameterItemList = value;
                OnPropertyChanged("AlarmParameterItemList");
            }
        }

        private List<MTBAProcessItemBase> _processItemList = null;

        /// <summary>
        /// Run intervals whose start and end times the view model passes to one database alarm
        /// query per interval when building the breakdown. If this is null at that point, the
        /// resulting exception is caught and shown there.
        /// </summary>
        public List<MTBAProcessItemBase> ProcessItemList
        {
            get { return _processItemList; }
            set { _processItemList = value; OnPropertyChanged("ProcessItemList"); }
        }

        public MTBAParameterItem()
        {

        }

        /// <summary>
        /// Leaves Num at 1 and ProcessItemList at null, and raises no notifications.
        /// </summary>
        public MTBAParameterItem(string recipeName, string runTime, int alarmCount, double mtbaValue,
            ObservableCollectionExtension<AlarmParameterItem> alarmParameterItemList)
        {
            this._recipeName = recipeName;
            this._runTime = runTime;
            this._alarmCount = alarmCount;
            this._mtbaValue = mtbaValue;
            this._alarmParameterItemList = alarmParameterItemList;
        }



    }
}
