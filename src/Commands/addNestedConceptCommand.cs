/*
 * Lets the UI add a nested concept: CanExecute is always true, and Execute casts the parameter to
 * a string naming the super concept and passes it to addNestedConcept.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class AddNestedConceptCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddNestedConceptCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNestedConcept((string)parameter);
        }
    }
}
