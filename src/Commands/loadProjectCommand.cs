/*
 * Always-enabled command whose Execute ignores its parameter and calls loadProject, which offers
 * to save first and then asks for a project file.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class LoadProjectCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public LoadProjectCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.loadProject();
        }
    }
}
