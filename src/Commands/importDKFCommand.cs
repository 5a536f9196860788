/*
 * Command for DKF import: CanExecute is always true, and Execute ignores its parameter and calls
 * the parameterless importDKF, which opens a file dialog.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class ImportDKFCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public ImportDKFCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.importDKF();
        }
    }
}
