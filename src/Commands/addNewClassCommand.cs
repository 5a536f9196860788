/*
 * Command for the new-class action; it is always executable, ignores its parameter and calls
 * addNewClass on the view model it was constructed with.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace SimileWorkbench.Commands
{
    public class AddNewClassCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddNewClassCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewClass();
        }
    }
}
