using System;
using System.Windows.Input;

namespace VideoVBOXSetup.Helpers
{
    /// <summary>
    /// A command that hands Execute and CanExecute to the delegates it is made with. WPF asks
    /// CanExecute again whenever the CommandManager requeries, for example after
    /// CommandManager.InvalidateRequerySuggested.
    /// </summary>
    public class TestCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestCommand"/> class.
        /// </summary>
        /// <param name="execute">Runs the command.</param>
        /// <param name="canExecute">Tells whether the command can run.</param>
        public TestCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Occurs when the CommandManager asks commands to requery CanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Gets whether the command can run with the parameter.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return canExecute(parameter);
        }

        /// <summary>
        /// Runs the command with the parameter.
        /// </summary>
        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
