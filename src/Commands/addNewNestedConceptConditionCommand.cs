/*
 * Command for the nested-concept condition form: always executable, it ignores the parameter and
 * calls addNestedConceptCondition, which reads all of its values from the view model.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class AddNewNestedConceptConditionCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddNewNestedConceptConditionCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNestedConceptCondition();
        }
    }
}
