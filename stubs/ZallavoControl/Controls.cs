// Stand-in for the maker's ZallavoControl: a message box over WPF's, and a date picker with a SelectedDateTime.
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZallavoControl.Controls
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, Window owner,
            MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return owner == null
                ? System.Windows.MessageBox.Show(messageBoxText, caption ?? "", button, icon, defaultResult)
                : System.Windows.MessageBox.Show(owner, messageBoxText, caption ?? "", button, icon, defaultResult);
        }
    }

    /// <summary>
    /// A date picker whose SelectedDateTime follows the picked date, and the other way round.
    /// </summary>
    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(
            nameof(SelectedDateTime), typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(default(DateTime), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateTimePicker)d).SelectedDate = (DateTime)e.NewValue));

        public DateTimePicker()
        {
            SelectedDateChanged += (sender, e) =>
            {
                if (SelectedDate.HasValue && SelectedDate.Value.Date != SelectedDateTime.Date)
                {
                    SelectedDateTime = SelectedDate.Value;
                }
            };
        }

        public DateTime SelectedDateTime
        {
            get { return (DateTime)GetValue(SelectedDateTimeProperty); }
            set { SetValue(SelectedDateTimeProperty, value); }
        }
    }
}
