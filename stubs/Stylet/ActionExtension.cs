// Stand-in for Stylet's s:Action markup extension: an event handler that calls
// the named method of the element's DataContext with the event's sender and arguments.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/canton7/Stylet", "Stylet.Xaml")]

namespace Stylet.Xaml
{
    public class ActionExtension : MarkupExtension
    {
        public ActionExtension(string method)
        {
            Method = method;
        }

        public string Method { get; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new RoutedEventHandler((sender, e) =>
            {
                var target = ((FrameworkElement)sender).DataContext;
                target.GetType().GetMethod(Method).Invoke(target, new[] { sender, e });
            });
        }
    }
}
