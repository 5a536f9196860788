/*
 * Always-enabled command that ignores its parameter and calls exportJSON, which asks for a target
 * file and writes the class data as JSON.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class ExportJSONCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public ExportJSONCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.exportJSON();
        }
    }
}
