/*
 * Command that creates a point: CanExecute always returns true, and Execute ignores its parameter
 * and calls addNewPointObject on the view model passed at construction.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class AddNewPointCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddNewPointCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewPointObject();
        }
    }
}
