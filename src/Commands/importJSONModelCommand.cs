/*
 * Command for JSON import: always executable, it ignores its parameter and calls importJSON, which
 * opens a file dialog and may clear the current data first.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class ImportJSONModelCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public ImportJSONModelCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.importJSON();
        }
    }
}
