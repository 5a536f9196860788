/*
 * Always-enabled command whose Execute ignores its parameter and calls import, the view model's
 * IXS import, which may offer to clear the current data first.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class ImportConceptModelCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public ImportConceptModelCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.import();
        }
    }
}
