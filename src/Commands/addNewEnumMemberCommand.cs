/*
 * Always-enabled command that ignores its parameter and calls addNewEnumMember, which takes the
 * member name from the view model's form and adds it to the selected enum.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
         public class AddNewEnumMemberCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddNewEnumMemberCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewEnumMember();
        }
    }
}
