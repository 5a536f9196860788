/*
 * Always-enabled command that ignores its parameter and calls importGift, which checks the
 * configured import path before running the import script.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class ImportGiftModelCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public ImportGiftModelCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.importGift();
        }
    }
}
