/*
 * Always-enabled command whose Execute ignores its parameter and calls saveSyntax, which parses
 * the edited syntax text back into the view model's data.
 */
using System;
using System.Windows.Input;
using System.Windows;


namespace SimileWorkbench.Commands
{
    public class SaveSyntaxCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public SaveSyntaxCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.saveSyntax();
        }
    }
}
