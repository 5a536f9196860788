/*
 * Always-enabled command whose Execute ignores its parameter and calls addNewClassMember, which
 * reads the member name and type from the view model's form fields.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class AddNewClassMemberCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddNewClassMemberCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewClassMember();
        }

    }
}
