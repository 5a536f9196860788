/*
 * Always-enabled command whose Execute ignores its parameter and calls addNewRule, which adds and
 * selects a new top-level concept in the view model.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class AddNewRuleCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddNewRuleCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewRule();
        }
    }
}
