/*
 * Command that creates a line segment: always executable, its Execute ignores the parameter and
 * calls addNewLineSegmentObject on the stored view model.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class AddNewSegmentCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddNewSegmentCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewLineSegmentObject();
        }
    }
}
