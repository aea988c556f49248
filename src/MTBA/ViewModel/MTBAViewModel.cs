/*
 * Drives the MTBA panel: it records run and alarm intervals into the database as events arrive,
 * and on request fills the grid with per-recipe MTBA rows from DataBaseManager for a chosen time
 * range. Every event handler runs its body on the dispatcher captured in the constructor.
 * ProcessStatusEvent opens and closes run intervals, and AlarmEvent is recorded only while a run
 * is open; both are tagged with CurrentRecipeId, which RecipeChanged keeps current. The two query
 * commands resolve the range first, through a quick-query preset and then CheckDateTime, before
 * filling MTBAParameter.MTBAParameterItemList. Selecting a grid row publishes
 * MTBAProcessSelectedEvent from MTBAParameter, which comes back here and builds that row's
 * per-alarm breakdown once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ZallavoFramework.AlarmService;
using ZallavoFramework.Core.Common.Command;
using ZallavoFramework.Core.Events;
using ZallavoFramework.Core.Interfaces;
using MongoDB.Bson.IO;
using MwFramework.ManagerService;
using Stylet;
using Zallavo.SemiFramework.MTBA.Data;
using Zallavo.SemiFramework.MTBA.DataBase;
using Zallavo.SemiFramework.DefaultConfig.Extends;
using Zallavo.SemiFramework.DefaultConfig.Event;
using MwFramework.Controls.UIControl.ViewModel;

namespace Zallavo.SemiFramework.MTBA.ViewModel
{
    /// <summary>
    /// The constructor's subscription routes each published message of the four handled types to
    /// the matching Handle method below.
    /// </summary>
    public class MTBAViewModel : Screen,IHandle<RecipeChanged>,IHandle<ProcessStatusEvent>, IHandle<AlarmEvent>,IHandle<MTBAProcessSelectedEvent>
    {
        #region Property

        public string Name { get; set; } = "MTBAPanel";
        /// <summary>
        /// Floor for query ranges. As EndDateTime's initial value it is also the marker that
        /// CheckDateTime replaces with the current time.
        /// </summary>
        private DateTime MinDateTime = new DateTime(1970, 1, 1, 0, 0, 0);

        private MTBAParameter _mtbaParameter = new MTBAParameter();
        public MTBAParameter MTBAParameter
        {
            get { return _mtbaParameter; }
            set
            {
                if (_mtbaParameter != value)
                {
                    _mtbaParameter = value;
                    OnPropertyChanged(nameof(MTBAParameter));
                }
            }
        }

        /// <summary>
        /// Recipe tag written onto every recorded run and alarm interval, and used by the
        /// current-recipe query. While it is empty, QueryCurrentClick shows a message instead of
        /// querying.
        /// </summary>
        private string _currentRecipeId = "";

        public string CurrentRecipeId
        {
            get { return _currentRecipeId; }
            set { _currentRecipeId = value; }
        }

        /// <summary>
        /// Together with _startRunDateTime this describes the one open run interval; AlarmEvent
        /// messages are dropped while it is false.
        /// </summary>
        private bool _isRunning = false;
        public bool IsRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; }
        }

        private DateTime _startRunDateTime;
        public DateTime StartRunDateTime
        {
            get { return _startRunDateTime; }
            set { _startRunDateTime = value; }
        }

        /// <summary>
        /// Together with _startAlarmDateTime this describes a single open alarm interval, so a
        /// second opening message overwrites the start time.
        /// </summary>
        private bool _isAlarm = false;
        public bool IsAlarm
        {
            get { return _isAlarm; }
            set { _isAlarm = value; }
        }

        private DateTime _startAlarmDateTime;
        public DateTime StartAlarmDateTime
        {
            get { return _startAlarmDateTime; }
            set { _startAlarmDateTime = value; }
        }

        /// <summary>
        /// Set to true by any assignment through StartDateTime or EndDateTime, including those made
        /// by the quick-query and range-check code, and never reset in this class.
        /// </summary>
        private bool SelectStartDate = false;
        private bool SelectEndDate = false;

        /// <summary>
        /// Starts at DateTime's default value, which is below MinDateTime, so CheckDateTime lifts
        /// it to MinDateTime if no start is chosen.
        /// </summary>
        private DateTime startDateTime;
        public DateTime StartDateTime
        {
            get { return startDateTime; }
            set
            {
                SelectStartDate = true;
                startDateTime = value;
                OnPropertyChanged("StartDateTime");
            }
        }

        private DateTime endDateTime = new DateTime(1970, 1, 1, 0, 0, 0);
        public DateTime EndDateTime
        {
            get { return endDateTime; }
            set
            {
                SelectEndDate = true;
                endDateTime = value;
                OnPropertyChanged("EndDateTime");
            }
        }

        private DateTime _nowCountStartTime;
        private DateTime _nowCountEndTime;

        /// <summary>
        /// With 置空 the queries use the picked dates as they are. Any other value replaces them with
        /// a preset range before each query.
        /// </summary>
        private QuickQuery currentQuickQuery = QuickQuery.置空;
        public QuickQuery CurrentQuickQuery
        {
            get { return currentQuickQuery; }
            set
            {
                currentQuickQuery = value;
                OnPropertyChanged(nameof(CurrentQuickQuery));
            }
        }

        private bool queryButtonIsEnabled = true;

        /// <summary>
        /// Cleared at the start of each query; the query methods decide when it is set again.
        /// </summary>
        public bool QueryButtonIsEnabled
        {
            get { return queryButtonIsEnabled; }
            set { queryButtonIsEnabled = value; OnPropertyChanged("QueryButtonIsEnabled"); }
        }

        public ICommand QueryCurrentClickCommand { get; set; }
        public ICommand QueryAllClickCommand { get; set; }

        private Dispatcher _currentDispatcher;

        #endregion

        #region Contructor

        public MTBAViewModel()
        {
            // Captured on the constructing thread. Every Handle method runs its body on this
            // dispatcher through Invoke, which blocks the publishing thread until the body
            // finishes.
            this._currentDispatcher = Dispatcher.CurrentDispatcher;

            var eventAggregator = IoC.Get<IEventAggregator>();
            // Removing any existing registration of this instance before subscribing leaves it
            // registered once.
            eventAggregator.Unsubscribe(this);
            eventAggregator.Subscribe(this);

            QueryCurrentClickCommand = new DelegateCommand(QueryCurrentClick);
            QueryAllClickCommand = new DelegateCommand(QueryAllClick);

            var iParamList = IoC.Get<IParameterManager>() as IParamList;
            var recipeService = iParamList.IMessage as RecipeService;
            if (recipeService.CurRecipePath != null && recipeService.CurRecipePath != "")
            {
                // Uses the text after the last backslash of the current recipe path as the recipe
                // id, e.g. Recipes\R01 gives R01. A path with no backslash is used whole.
                int length = recipeService.CurRecipePath.Split(new char[] { '\\' }).Length;
                if (length != 0)
                {
                    CurrentRecipeId = recipeService.CurRecipePath.Split(new char[] { '\\' })[length - 1];
                }
            }
        }

        #endregion

        #region Command

        public void LoadedCommand(object sender, RoutedEventArgs e)
        {
            try
            {
                var temp = MTBAParameter;
            }
            catch (Exception)
            {
            }

        }

        public void QueryCurrentClick(object obj)
        {
            // The grid is emptied before the range is resolved, so it stays empty if the query
            // fails.
            QueryButtonIsEnabled = false;
            this.MTBAParameter.MTBAParameterItemList.Clear();               //清空

            // A preset overwrites StartDateTime and EndDateTime before CheckDateTime normalizes
            // them, so it takes precedence over any picked dates.
            if (CurrentQuickQuery != QuickQuery.置空)
            {
                //处理快捷查询的情况
                HandelQuickQuery();
            }

            CheckDateTime();                        //检查输入日期是否正确
            _nowCountStartTime = StartDateTime;
            _nowCountEndTime = EndDateTime;

            try
            {
                // With no recipe id the method only shows a message, and the button is still
                // re-enabled after the if/else.
                if (_currentRecipeId == "")
                {
                    ZallavoControl.Controls.MessageBox.Show("当前无应用程式", null, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                }
                else
                {
                    // Row number 1, because this query produces a single row.
                    MTBAParameterItem mtbaParameterItem = DataBaseManager.Instance.CountRecipeMTBAData(1, _currentRecipeId, StartDateTime, EndDateTime);

                    MTBAParameter.CurrentMTBAParameterItem = mtbaParameterItem;

                    this.MTBAParameter.MTBAParameterItemList.Add(mtbaParameterItem);
                }
                QueryButtonIsEnabled = true;
            }
            catch (Exception e)
            {
                ZallavoControl.Controls.MessageBox.Show(e.ToString(), null, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                // On failure the button stays disabled until the system prompt returns OK, and is
                // then re-enabled.
                QueryButtonIsEnabled = false;
                if (System.Windows.MessageBox.Show("数据库连接异常？", "系统提示", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK,
                        MessageBoxOptions.ServiceNotification) == MessageBoxResult.OK)
                {
                    QueryButtonIsEnabled = true;
                }
                return;
            }
        }


        public void QueryAllClick(object obj)
        {
            QueryButtonIsEnabled = false;
            this.MTBAParameter.MTBAParameterItemList.Clear();               //清空

            if (CurrentQuickQuery != QuickQuery.置空)
            {
                //处理快捷查询的情况
                HandelQuickQuery();
            }


            CheckDateTime();                        //检查输入日期是否正确
            _nowCountStartTime = StartDateTime;
            _nowCountEndTime = EndDateTime;

            try
            {
                var iParamList = IoC.Get<IParameterManager>() as IParamList;
                var recipeService = iParamList.IMessage as RecipeService;  //RecipeList
                // Adds one row per RecipeList entry, numbered from 1 in list order and queried by
                // PPID over the same range.
                for (int i = 0; i < recipeService.RecipeList.Count; i++)
                {
                    string recipeId = recipeService.RecipeList[i].PPID;
                    MTBAParameterItem mtbaParameterItem = DataBaseManager.Instance.CountRecipeMTBAData(i + 1, recipeId, StartDateTime, EndDateTime);

                    // If no entry matches _currentRecipeId, CurrentMTBAParameterItem keeps the
                    // value from an earlier query.
                    if (recipeId == _currentRecipeId)
                    {
                        MTBAParameter.CurrentMTBAParameterItem = mtbaParameterItem;
                    }

                    this.MTBAParameter.MTBAParameterItemList.Add(mtbaParameterItem);
                }

                QueryButtonIsEnabled = true;
            }
            catch (Exception e)
            {
                ZallavoControl.Controls.MessageBox.Show(e.ToString(), null, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                QueryButtonIsEnabled = false;
                if (System.Windows.MessageBox.Show("数据库连接异常？", "系统提示", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK,
                   MessageBoxOptions.ServiceNotification) == MessageBoxResult.OK)
                {
                    QueryButtonIsEnabled = true;
                }
                return;
            }
            
        }

        public void dgvMTBASelectionChanged()
        {
            ObservableCollectionExtension<AlarmParameterItem> alarmParameterItemList = null;
            try
            {
                if (MTBAParameter.SelectedMTBAParameterItem == null)
                    return;

                // The breakdown is built at most once per row object.
                if (MTBAParameter.SelectedMTBAParameterItem.AlarmParameterItemList != null)
                {
                    return;
                }

                //按每个alarmId分类计数显示
                MTBAParameter.SelectedMTBAParameterItem.AlarmParameterItemList = new ObservableCollectionExtension<AlarmParameterItem>();
                // The empty list assigned just above marks the row as loaded before any query
                // runs. If a later step throws, that empty list stays, and the guard above skips
                // this row on later selections.
                string recipeId = MTBAParameter.SelectedMTBAParameterItem.RecipeName;

                ObservableCollectionExtension<AlarmParameterItem> tempAlarmParameterItemList = new ObservableCollectionExtension<AlarmParameterItem>();
                
                List<AlarmParameterItem> tempAlarmItemList = new List<AlarmParameterItem>();
                List<AlarmParameterItem> allAlarmItemList = new List<AlarmParameterItem>();


                // Gathers the alarm rows of every run interval into one list, with one database
                // query per interval using that interval's start and end.
                for (int j = 0; j < MTBAParameter.SelectedMTBAParameterItem.ProcessItemList.Count; j++)
                {
                    DateTime startTime = MTBAParameter.SelectedMTBAParameterItem.ProcessItemList[j].StartTime;
                    DateTime endTime = MTBAParameter.SelectedMTBAParameterItem.ProcessItemList[j].EndTime;

                    alarmParameterItemList = DataBaseManager.Instance.CountRecipeAlarmData(recipeId, startTime, endTime);

                    for (int k = 0; k < alarmParameterItemList.Count; k++)
                    {
                        tempAlarmItemList.Add(alarmParameterItemList[k]);
                    }
                }

                var tempAlarmIdList = new List<int>();
                for (int x = 0; x < tempAlarmItemList.Count; x++)
                {
                    tempAlarmIdList.Add(tempAlarmItemList[x].AlarmId);
                }

                // Distinct keeps the order of first occurrence, and each id's Count is the number
                // of collected rows carrying it. E.g. ids 5, 3, 5, 7, 5 give 5 with count 3, then
                // 3 and 7 with count 1.
                List<int> alarmIdWithoutRepeat = tempAlarmIdList.Distinct().ToList();
                var alarmService = IoC.Get<IAlarmManager>();
                for (int j = 0; j < alarmIdWithoutRepeat.Count; j++)
                {
                    AlarmParameterItem alarmCountItem = new AlarmParameterItem();
                    alarmCountItem.Num = j + 1;
                    alarmCountItem.AlarmId = alarmIdWithoutRepeat[j];
                    // The message text comes from the alarm manager's table entry for the id.
                    alarmCountItem.AlarmMessage = alarmService.ToAlarmTableItem(alarmIdWithoutRepeat[j]).AlarmMessage; 
                    alarmCountItem.Count = tempAlarmIdList.FindAll(x => x.Equals(alarmIdWithoutRepeat[j])).Count;

                    allAlarmItemList.Add(alarmCountItem);
                }

                // An ascending sort followed by Reverse gives descending Count. List.Sort is not
                // stable, so the order among equal counts is not fixed.
                allAlarmItemList.Sort((x, y) => x.Count.CompareTo(y.Count));
                allAlarmItemList.Reverse();

                // The Num set in the earlier loop is overwritten here with the rank after sorting,
                // starting at 1.
                for (int x = 0; x < allAlarmItemList.Count; x++)
                {
                    AlarmParameterItem item = allAlarmItemList[x];
                    item.Num = x + 1;
                    tempAlarmParameterItemList.Add(item);
                }

                // Assigning through the setter raises AlarmParameterItemList's change notification
                // for the bound detail view.
                MTBAParameter.SelectedMTBAParameterItem.AlarmParameterItemList = tempAlarmParameterItemList;
            }
            catch (Exception e)
            {
                ZallavoControl.Controls.MessageBox.Show(e.ToString(), null, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                return;
            }
            
        }


        #endregion

        #region Method
        /// <summary>
        /// 处理快捷查询
        /// </summary>
        private void HandelQuickQuery()
        {
            // Splits the current time into the _year…_second fields. Each preset subtracts from
            // them, borrowing from the next larger unit through the helpers. While isChange stays
            // true, the start is rebuilt from the fields and the end is set to now.
            bool isChange = true;
            DateTime dateTime = DateTime.Now;
            _year = dateTime.Year;
            _month = dateTime.Month;
            _day = dateTime.Day;
            _hour = dateTime.Hour;
            _minute = dateTime.Minute;
            _second = dateTime.Second;
            switch (currentQuickQuery)
            {
                case QuickQuery.置空:
                    {
                        isChange = HandelQuickQueryNullAndAll(isChange);
                        break;
                    }
                // Presets subtract 10 or 30 minutes, 1, 3 or 12 hours, 1, 3 or 10 days, or one
                // month. 前二十四小时 is handled as one day.
                case QuickQuery.前十分钟:
                    {
                        HandelReduceMin(ref _minute, 10);
                        break;
                    }
                case QuickQuery.前三十分钟:
                    {
                        HandelReduceMin(ref _minute, 30);
                        break;
                    }
                case QuickQuery.前一小时:
                    {
                        HandelReduceHour(ref _hour, 1);
                        break;
                    }

                case QuickQuery.前三小时:
                    {
                        HandelReduceHour(ref _hour, 3);
                        break;
                    }

                case QuickQuery.前十二小时:
                    {
                        HandelReduceHour(ref _hour, 12);
                        break;
                    }

                case QuickQuery.前二十四小时:
                    {
                        HandelReduceDay(ref _day, 1);
                        break;
                    }

                case QuickQuery.前三天:
                    {
                        HandelReduceDay(ref _day, 3);
                        break;
                    }

                case QuickQuery.前十天:
                    {
                        HandelReduceDay(ref _day, 10);
                        break;
                    }
                case QuickQuery.前一个月:
                    {

                        HandelReduceMonth(ref _month, 1);
                        break;
                    }
                // 全部 sets the whole range directly and skips the rebuild below.
                case QuickQuery.全部:
                    {
                        HandelSelectAllLog();
                        isChange = false;
                        break;
                    }
            }
            if (isChange)
            {
                // Clamps the day for a shorter target month, e.g. March 31 minus one month gives
                // February 31, which becomes 28 or 29 according to DaysInMonth.
                _day = Math.Min(_day, DateTime.DaysInMonth(_year, _month));
                StartDateTime = new DateTime(_year, _month, _day, _hour, _minute, _second);
                EndDateTime = DateTime.Now;
            }


        }

        private void HandelSelectAllLog()
        {
            StartDateTime = MinDateTime;
            EndDateTime = DateTime.Now;
        }

        /// <summary>
        /// 处理快捷查询的情况
        /// </summary>
        /// <param name="isChange"></param>
        /// <returns></returns>
        private bool HandelQuickQueryNullAndAll(bool isChange)
        {
            //处理快捷查询的情况
            if (SelectStartDate && SelectEndDate)
                isChange = false;
            if (!SelectStartDate)
            {
                isChange = false;
                StartDateTime = MinDateTime;
            }
            if (!SelectEndDate)
            {
                isChange = false;
                EndDateTime = DateTime.Now;
            }

            return isChange;
        }

        /// <summary>
        /// Moves back num months, borrowing a year when needed, e.g. month 1 minus 1 gives 12 of
        /// the previous year.
        /// </summary>
        private void HandelReduceMonth(ref int month, int num)
        {
            if (month <= num)
            {
                month = month + (12 - num);
                _year--;
            }
            else
            {
                month = month - num;
            }
        }

        private void HandelReduceDay(ref int day, int num)
        {
            // When day <= num, borrows from the previous month by adding that month's length minus
            // num. _month is still the current month here, so each branch picks the length of the
            // month before it. E.g. March 2 minus 3 days in a non-leap year gives 2 + 28 − 3 = 27,
            // and the month then drops to February.
            if (day <= num)
            {
                if (_month == 1 || _month == 11 || _month == 9 || _month == 8 || _month == 6 || _month == 4 || _month == 2)
                {
                    day = day + (31 - num);
                }
                else if (_month == 5 || _month == 7 || _month == 10 || _month == 12)
                {
                    day = day + (30 - num);
                }
                else if (_month == 3)
                {
                    // Counts the year as leap when it is divisible by 4 and not by 100.
                    if (_year % 4 == 0 && _year % 100 != 0)
                    {
                        day = day + (29 - num);
                    }
                    else
                    {
                        day = day + (28 - num);
                    }
                }
                // Runs after the length is chosen, because that choice depends on the month before
                // it changes.
                HandelReduceMonth(ref _month, 1);
            }
            else
            {
                day = day - num;
            }
        }

        private void HandelReduceHour(ref int hour, int num)
        {
            // E.g. hour 2 minus 3 gives 2 + 24 − 3 = 23 and borrows one day.
            if (hour < num)
            {
                hour = hour + (24 - num);
                HandelReduceDay(ref _day, 1);
            }
            else
            {
                hour = hour - num;
            }
        }

        private void HandelReduceMin(ref int min, int num)
        {

            // E.g. minute 5 minus 10 gives 5 + 60 − 10 = 55 and borrows one hour, which can carry
            // on into the day and the month.
            if (min < num)
            {
                min = min + (60 - num);
                HandelReduceHour(ref _hour, 1);
            }
            else
            {
                min = min - num;
            }
        }

        /// <summary>
        /// 检查时间
        /// </summary>
        private void CheckDateTime()
        {
            // Clamps the start into MinDateTime..now and the end to at most now. It then replaces
            // the MinDateTime end marker with now. All assignments go through the setters, so both
            // Select flags end up true.
            StartDateTime = StartDateTime < MinDateTime ? MinDateTime : StartDateTime;
            StartDateTime= StartDateTime >DateTime.Now ? DateTime.Now : StartDateTime ;
            EndDateTime = EndDateTime > DateTime.Now ? DateTime.Now : EndDateTime;
            if (EndDateTime == MinDateTime)
            {
                EndDateTime = DateTime.Now;
            }
            // Swaps when the end is not after the start, e.g. start 10:00 and end 09:00 become
            // start 09:00 and end 10:00. Equal times stay equal.
            if (EndDateTime <= StartDateTime)
            {
                DateTime TempTime = EndDateTime;
                EndDateTime = startDateTime;
                StartDateTime = TempTime;
            }
        }

        /// <summary>
        /// Scratch fields for one quick-query calculation. HandelQuickQuery fills them, and the
        /// helpers change them both through ref parameters and directly.
        /// </summary>
        private int _year;
        private int _month;
        private int _day;
        private int _hour;
        private int _minute;
        private int _second;
        #endregion

        #region IEventAggregator

        public void Handle(RecipeChanged message)
        {
            this._currentDispatcher.Invoke(() =>
            {
                // The setter raises no notification. The new id applies to intervals closed and
                // queries run after this point.
                CurrentRecipeId = message.RecipeName;
            });

        }

        public void Handle(ProcessStatusEvent message)
        {
            this._currentDispatcher.Invoke(() =>
            {
                try
                {
                    if (message.IsStart)
                    {
                        // A second start message while a run is open restarts the interval from
                        // now.
                        _isRunning = true;
                        _startRunDateTime = DateTime.Now;
                    }
                    else
                    {
                        // A stop with no open run is ignored.
                        if (_isRunning == false)
                        {
                            return;
                        }
                        else
                        {
                            // The run is marked closed before the insert, so if the insert throws,
                            // the error is shown and that interval is not recorded.
                            _isRunning = false;
                            MTBAProcessItemBase mtbaProcessItemBase = DataBaseManager.Instance.GetMTBAProcessItemInstance();
                            mtbaProcessItemBase.RecipeId = CurrentRecipeId;
                            mtbaProcessItemBase.StartTime = _startRunDateTime;
                            mtbaProcessItemBase.EndTime = DateTime.Now;
                            DataBaseManager.Instance.DBOperation.InsertMTBAProcessItem(mtbaProcessItemBase);
                        }
                        

                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                    return;
                }
            });
        }

        public void Handle(AlarmEvent message)
        {
            this._currentDispatcher.Invoke(() =>
            {
                try
                {
                    // Alarm messages that arrive outside an open run are dropped.
                    if (_isRunning == false)
                    {
                        return;
                    }

                    // IsSolved true opens an alarm interval; false closes the open one and inserts
                    // it.
                    if (message.IsSolved == true)
                    {
                        _isAlarm = true;
                        _startAlarmDateTime = DateTime.Now;
                    }
                    else
                    {
                        if (_isAlarm)
                        {
                            _isAlarm = false;
                            MTBAAlarmItemBase mtbaAlarmItemBase = DataBaseManager.Instance.GetMTBAAlarmItemInstance();
                            mtbaAlarmItemBase.RecipeId = CurrentRecipeId;
                            // If AlarmID cannot be converted to an int, the exception is caught
                            // below and shown. The interval is lost because _isAlarm is already
                            // false.
                            mtbaAlarmItemBase.AlarmId = Convert.ToInt32(message.AlarmID);
                            mtbaAlarmItemBase.StartTime = _startAlarmDateTime;
                            mtbaAlarmItemBase.EndTime = DateTime.Now;
                            DataBaseManager.Instance.DBOperation.InsertMTBAAlarmItem(mtbaAlarmItemBase);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            });
        }

        public void Handle(MTBAProcessSelectedEvent message)
        {
            this._currentDispatcher.Invoke(() =>
            {
                try
                {
                    // The message's index is not used; the breakdown is built from
                    // MTBAParameter.SelectedMTBAParameterItem.
                    dgvMTBASelectionChanged();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                    return;
                }
            });
        }

        #endregion
    }
}
