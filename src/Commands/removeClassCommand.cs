using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
        /// <summary>
        /// Removes a class. The command parameter must be the class name string; a name that
        /// matches no class removes nothing.
        /// </summary>
        public class RemoveClassCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public RemoveClassCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.removeClass((string)parameter);
        }
    }
}
