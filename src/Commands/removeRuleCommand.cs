/*
 * Command for removing a concept: CanExecute is always true, and Execute casts the parameter to
 * the rule name string and passes it to removeRule.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
        public class RemoveRuleCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public RemoveRuleCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
             ViewModel.removeRule((string)parameter);
        }
    }
}
