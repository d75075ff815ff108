/*
 * A command that stands for several registered commands, such as the view models' handlers behind
 * one shared button or hot key. It can execute when it has at least one command and every one of
 * them can execute, and Execute runs them all in the order they were registered. CanExecuteChanged
 * is raised when a registered command raises its own, and by RaiseCanExecuteChanged; like
 * DelegateCommand it holds its subscribers weakly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace VirtualCamera.UICore
{
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _registeredCommands = new List<ICommand>();
        /// <summary>
        /// Kept in a field because DelegateCommand holds its CanExecuteChanged handlers only weakly.
        /// </summary>
        private readonly EventHandler _onRegisteredCommandCanExecuteChanged;
        private List<WeakReference> _canExecuteChangedHandlers;

        public CompositeCommand()
        {
            _onRegisteredCommandCanExecuteChanged = new EventHandler(OnRegisteredCommandCanExecuteChanged);
        }

        public void RegisterCommand(ICommand command)
        {
            _registeredCommands.Add(command);
            command.CanExecuteChanged += _onRegisteredCommandCanExecuteChanged;
            RaiseCanExecuteChanged();
        }

        public bool CanExecute(object parameter)
        {
            return _registeredCommands.Count > 0 && _registeredCommands.All(command => command.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            foreach (ICommand command in _registeredCommands.ToList())
            {
                command.Execute(parameter);
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                WeakEventHandlerManager.AddWeakReferenceHandler(ref _canExecuteChangedHandlers, value, 2);
            }
            remove
            {
                WeakEventHandlerManager.RemoveWeakReferenceHandler(_canExecuteChangedHandlers, value);
            }
        }

        /// <summary>
        /// Raises CanExecuteChanged, so bound controls ask CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            WeakEventHandlerManager.CallWeakReferenceHandlers(this, _canExecuteChangedHandlers);
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
        {
            RaiseCanExecuteChanged();
        }
    }
}
