/*
 * Binds a UI action to WorkbenchViewModel.addNewObjectInstance: CanExecute always returns true,
 * and Execute casts its parameter to string, the name of the class to instantiate, so a non-string
 * parameter throws.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace SimileWorkbench.Commands
{
    public class AddObjectInstanceCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        WorkbenchViewModel ViewModel = null;

        public AddObjectInstanceCommand( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute( object parameter )
        {
            ViewModel.addNewObjectInstance((string)parameter);
        }
    }
}
