/*
 * Command for the state-transition form: CanExecute always returns true, and Execute ignores its
 * parameter and calls addNewStateTransition, which validates the view model's transition fields.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace SimileWorkbench.Commands
{
    public class AddNewTransitionCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel;

        public AddNewTransitionCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewStateTransition();
        }
    }
}
