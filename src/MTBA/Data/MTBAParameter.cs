/*
 * Holds the state of the MTBA result grid: the result rows, the row for the current recipe, and
 * the selected row with its index. Setting SelectedMTBAParameterItem publishes
 * MTBAProcessSelectedEvent, which the view model handles by building that row's alarm breakdown.
 */
using Zallavo.SemiFramework.DefaultConfig.Event;
using Zallavo.SemiFramework.DefaultConfig.Extends;
using Stylet;

namespace Zallavo.SemiFramework.MTBA.Data
{
    public class MTBAParameter : PropertyChangedBase
    {
        private ObservableCollectionExtension<MTBAParameterItem> _mtbaParameterItemList = new ObservableCollectionExtension<MTBAParameterItem>();
        /// <summary>
        /// The setter replaces the collection and notifies every time, even when the same instance
        /// is assigned. The view model clears and refills the existing instance instead of
        /// assigning a new one.
        /// </summary>
        public ObservableCollectionExtension<MTBAParameterItem> MTBAParameterItemList
        {
            get { return _mtbaParameterItemList; }
            set
            {
                _mtbaParameterItemList = value;
                OnPropertyChanged(nameof(MTBAParameterItemList));
            }
        }

        private MTBAParameterItem _currentMTBAParameterItem;
        /// <summary>
        /// Set by the view model's queries to the row whose recipe matches the current recipe id.
        /// </summary>
        public MTBAParameterItem CurrentMTBAParameterItem
        {
            get
            {
                return _currentMTBAParameterItem;
            }
            set
            {
                if (_currentMTBAParameterItem != value)
                {
                    _currentMTBAParameterItem = value;
                    OnPropertyChanged(nameof(CurrentMTBAParameterItem));
                }
            }
        }

        private MTBAParameterItem _selectedMTBAParameterItem;
        public MTBAParameterItem SelectedMTBAParameterItem
        {
            get
            {
                return _selectedMTBAParameterItem;
            }
            set
            {
                if (_selectedMTBAParameterItem != value)
                {
                    // Stored before publishing, so a handler that reads SelectedMTBAParameterItem
                    // already sees the new row.
                    _selectedMTBAParameterItem = value;
                    var eventAggregator = IoC.Get<IEventAggregator>();
                    // The event carries whatever _selectedIndex holds at this moment, because the
                    // SelectedIndex setter publishes nothing. The null-conditional skips
                    // publishing when no aggregator is resolved.
                    eventAggregator?.Publish(new MTBAProcessSelectedEvent(_selectedIndex));
                    OnPropertyChanged(nameof(SelectedMTBAParameterItem));
                }
            }
        }

        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    OnPropertyChanged(nameof(SelectedIndex));
                }
            }
        }
    }
}
