/*
 * Always-enabled command that ignores its parameter and calls closeProject, which may prompt to
 * save before clearing the view model's data.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class CloseProjectCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public CloseProjectCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.closeProject();
        }
    }
}
