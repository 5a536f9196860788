/*
 * Base for commands that act on one shared WorkbenchViewModel; each subclass supplies its own
 * CanExecute and Execute.
 */
using System;

namespace SimileWorkbench.Commands
{
    public abstract class WorkbenchCommand : System.Windows.Input.ICommand
    {
        protected readonly WorkbenchViewModel _viewModel;

        /// <summary>
        /// Handlers are passed to CommandManager.RequerySuggested, so WPF asks CanExecute again
        /// after input or focus changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        public WorkbenchCommand(WorkbenchViewModel vm)
        {
            _viewModel = vm;
        }
    }
}
