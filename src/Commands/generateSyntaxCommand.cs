/*
 * Command that rebuilds the syntax text: always executable, it ignores its parameter and calls
 * generateSyntax, which regenerates SyntaxText from the current model.
 */
using System;
using System.Windows.Input;

namespace SimileWorkbench.Commands
{
    public class GenerateSyntaxCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public GenerateSyntaxCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.generateSyntax();
        }
    }
}
