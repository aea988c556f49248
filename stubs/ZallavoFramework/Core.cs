// Stand-in for the maker's Zallavo framework core: IoC, commands, the host's events and interfaces.
using System;
using System.Windows.Input;

namespace ZallavoFramework.Core
{
    /// <summary>
    /// Answers from the same registrations as Stylet's IoC.
    /// </summary>
    public static class IoC
    {
        public static T Get<T>()
        {
            return Stylet.IoC.Get<T>();
        }
    }
}

namespace ZallavoFramework.Core.Common.Command
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

namespace ZallavoFramework.Core.Events
{
    public class RecipeChanged
    {
        public string RecipeName { get; set; }
    }

    public class ProcessStatusEvent
    {
        public bool IsStart { get; set; }
    }
}

namespace ZallavoFramework.Core.Interfaces
{
    public interface IParameterManager
    {
    }
}
