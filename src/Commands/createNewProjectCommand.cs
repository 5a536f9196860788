/*
 * Command for starting a project: always executable, it ignores its parameter and calls
 * createNewProject, which prompts to save the current one first.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class CreateNewProjectCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel;

        public CreateNewProjectCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.createNewProject();
        }
    }
}
