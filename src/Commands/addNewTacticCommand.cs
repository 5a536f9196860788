/*
 * Always-enabled command for the tactic form; Execute ignores its parameter and calls
 * addNewTactic, which reads the tactic fields from the view model and adds the tactic to the
 * selected rule.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace SimileWorkbench.Commands
{
    public class AddNewTacticCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel;

        public AddNewTacticCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewTactic();
        }
    }
}
