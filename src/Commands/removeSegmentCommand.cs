/*
 * Always-enabled command that casts its parameter to the segment name string and calls
 * removeSegmentObject; a non-string parameter throws InvalidCastException.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class RemoveSegmentCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public RemoveSegmentCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.removeSegmentObject((string)parameter);
        }
    }
}
