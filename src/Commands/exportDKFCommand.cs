/*
 * Command for DKF export: CanExecute always returns true, and Execute ignores its parameter and
 * calls exportDKF, which asks for a file through a save dialog.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class ExportDKFCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public ExportDKFCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.exportDKF();
        }
    }
}
