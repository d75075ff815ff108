/*
 * Generic ICommand that passes Execute and CanExecute to delegates given at construction, casting
 * the untyped parameter to T. CanExecuteChanged subscribers are held as weak references through
 * WeakEventHandlerManager, so the command does not keep bound controls alive, and
 * RaiseCanExecuteChanged notifies them. It also carries an IActiveAware IsActive flag that raises
 * IsActiveChanged only when the flag changes.
 */
namespace VirtualCamera.UICore
{
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

/// <summary>
/// An <see cref="ICommand"/> whose delegates can be attached for <see cref="Execute"/> and <see cref="CanExecute"/>.
/// </summary>
/// <typeparam name="T">Parameter type.</typeparam>
public class DelegateCommand<T> : ICommand, IActiveAware
{
    /// <summary>
    /// Either delegate may be null, but not both.
    /// </summary>
    private readonly Action<T> _executeMethod = null;
    private readonly Func<T, bool> _canExecuteMethod = null;
    /// <summary>
    /// Taken from the running Application, and null when no Application exists.
    /// </summary>
    private readonly Dispatcher _dispatcher;

    private bool _isActive;

    /// <summary>
    /// Raised when the command is determined should no longer execute.
    /// </summary>
    private List<WeakReference> _canExecuteChangedHandlers;

    /// <summary>
    /// Initializes a new instance of <see cref="DelegateCommand{T}"/>.
    /// </summary>
    /// <param name="executeMethod"><see cref="Action"/> of <typeparamref name="T"/> to execute.</param>
    public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of <see cref="DelegateCommand{T}"/>.
    /// </summary>
    /// <param name="executeMethod"><see cref="Action"/> of <typeparamref name="T"/> to execute.</param>
    /// <param name="canExecuteMethod"><see cref="Func{T,Boolean}"/> that determines the command can execute with the given parameter.</param>
    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
    {
        // Fails only when both are null. A command with only a can-execute check is allowed, and
        // its Execute does nothing.
        if (executeMethod == null && canExecuteMethod == null)
        {
            throw new ArgumentNullException("executeMethod", "Both the executeMethod and the canExecuteMethod delegates cannot be null.");
        }

        this._executeMethod = executeMethod;
        this._canExecuteMethod = canExecuteMethod;

        if (Application.Current != null)
        {
            this._dispatcher = Application.Current.Dispatcher;
        }
    }

    /// <summary>
    /// Bool value determining whether the command can execute with the given parameter or not.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns></returns>
    public bool CanExecute(T parameter)
    {
        if (_canExecuteMethod == null)
        {
            // With no predicate the command is always enabled.
            return true;
        }

        return _canExecuteMethod(parameter);
    }

    /// <summary>
    /// Execute delegate with the parameter.
    /// </summary>
    /// <param name="parameter"></param>
    public void Execute(T parameter)
    {
        if (_executeMethod == null)
        {
            return;
        }

        _executeMethod(parameter);
    }

    /// <summary>
    /// Handles the <see cref="ICommand.Execute"/> method by invoking the execute delegate.
    /// </summary>
    /// <param name="parameter">Command Parameter</param>
    void ICommand.Execute(object parameter)
    {
        // Unboxing null to a value type T throws NullReferenceException, and a parameter of the
        // wrong type throws InvalidCastException. With T as object any parameter passes.
        Execute((T) parameter);
    }

    /// <summary>
    /// Handles the <see cref="ICommand.CanExecute"/> method by invoking the can-execute delegate.
    /// </summary>
    /// <param name="parameter">Command Parameter</param>
    /// <returns>true if able to execute, else false.</returns>
    bool ICommand.CanExecute(object parameter)
    {
        return CanExecute((T) parameter);
    }

    /// <summary>
    /// Calls the handlers registered for <see cref="CanExecuteChanged"/>.
    /// </summary>
    protected virtual void OnCanExecuteChanged()
    {
        // Only subscribers whose weak references are still alive are called.
        WeakEventHandlerManager.CallWeakReferenceHandlers(this, _canExecuteChangedHandlers);
    }

    /// <summary>
    /// Raises the <see cref="CanExecuteChanged"/> event.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        this.OnCanExecuteChanged();
    }

    /// <summary>
    /// Raised when IsActive changed.
    /// </summary>
    public event EventHandler IsActiveChanged;

    /// <summary>
    /// Gets or sets a value indicating whether the object is active.
    /// </summary>
    /// <value></value>
    /// <returns>true if the object is active; otherwise false.</returns>
    public bool IsActive
    {
        get { return _isActive; }
        set
        {
            // Setting the same value again raises no event.
            if (_isActive != value)
            {
                _isActive = value;
                OnIsActiveChanged();
            }
        }
    }

    protected virtual void OnIsActiveChanged()
    {
        // Copied to a local first, so a handler removed after the null check cannot make the call
        // fail.
        var handler = IsActiveChanged;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Occurs when changes occur that affect whether the command should execute.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add
        {
            // Passed by ref so that the helper can assign the list.
            WeakEventHandlerManager.AddWeakReferenceHandler(ref _canExecuteChangedHandlers, value, 2);
        }
        remove
        {
            WeakEventHandlerManager.RemoveWeakReferenceHandler(_canExecuteChangedHandlers, value);
        }
    }
}
}
