/*
 * Always-enabled command whose Execute ignores its parameter and calls closeApplication, which
 * closes the main window given to the view model at construction.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace SimileWorkbench.Commands
{
    public class ExitApplicationCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public ExitApplicationCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.closeApplication();
        }
    }
}
