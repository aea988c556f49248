// Stand-in for the maker's Zallavo.SemiFramework.DefaultConfig: its collection type and the row selection event.
using System.Collections.ObjectModel;

namespace Zallavo.SemiFramework.DefaultConfig.Extends
{
    public class ObservableCollectionExtension<T> : ObservableCollection<T>
    {
    }
}

namespace Zallavo.SemiFramework.DefaultConfig.Event
{
    public class MTBAProcessSelectedEvent
    {
        public MTBAProcessSelectedEvent(int selectedIndex)
        {
            SelectedIndex = selectedIndex;
        }

        public int SelectedIndex { get; }
    }
}
