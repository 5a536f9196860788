/*
 * Command that opens the settings window: CanExecute always returns true, and Execute ignores its
 * parameter and calls openConfigWindow on the stored view model.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class OpenConfigWindowCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public OpenConfigWindowCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.openConfigWindow();
        }
    }
}
