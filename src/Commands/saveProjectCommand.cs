/*
 * Command for saving: always executable, it ignores its parameter and calls saveProject, which may
 * show the new-project and save-file dialogs.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class SaveProjectCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public SaveProjectCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.saveProject();
        }
    }
}
