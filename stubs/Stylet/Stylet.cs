// Stand-in for Stylet (not served by NuGet): property change notification, screens,
// the event aggregator and IoC, with only the members that the MTBA panel calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Stylet
{
    /// <summary>
    /// Holds services in a type-keyed dictionary and delivers each message by reflection on the
    /// publishing thread.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raises the event on the calling thread; Stylet's PropertyChangedBase dispatches it
            // to the UI thread by default.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Screen : PropertyChangedBase
    {
    }

    public interface IHandle<TMessageType>
    {
        void Handle(TMessageType message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);
        void Unsubscribe(object subscriber);
        void Publish(object message);
    }

    /// <summary>
    /// Delivers each published message to Handle of every subscriber that implements IHandle of its type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        /// <summary>
        /// Strong references, unlike Stylet's weak ones, so subscribers stay alive until
        /// unsubscribed.
        /// </summary>
        private readonly List<object> _subscribers = new List<object>();

        public void Subscribe(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.Add(subscriber);
            }
        }

        public void Unsubscribe(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => ReferenceEquals(s, subscriber));
            }
        }

        public void Publish(object message)
        {
            object[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }
            foreach (var subscriber in subscribers)
            {
                foreach (var handler in subscriber.GetType().GetInterfaces())
                {
                    if (handler.IsGenericType && handler.GetGenericTypeDefinition() == typeof(IHandle<>)
                        && handler.GetGenericArguments()[0].IsInstanceOfType(message))
                    {
                        handler.GetMethod("Handle").Invoke(subscriber, new[] { message });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Answers Get with the services that the host registers.
    /// </summary>
    public static class IoC
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            lock (Services)
            {
                Services[typeof(T)] = service;
            }
        }

        public static T Get<T>()
        {
            lock (Services)
            {
                object service;
                return Services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
            }
        }
    }
}
