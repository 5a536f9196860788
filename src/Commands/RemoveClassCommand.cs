/*
 * Before the class named by the command parameter is removed, a Yes/No message box asks the user
 * to confirm, and only then is that name handed to the view model's removeClass.
 */
namespace SimileWorkbench.Commands
{
    using System.Windows.Forms;

    public class RemoveClassCommand : WorkbenchCommand
    {
        public RemoveClassCommand(WorkbenchViewModel vm) : base(vm)
        {}

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            string warningMessage = string.Format("Removing class {0} will remove all object instances referencing this type.  Would you like to proceed?", parameter as string);
            DialogResult choice = System.Windows.Forms.MessageBox.Show(warningMessage, "Warning", MessageBoxButtons.YesNo);

            // Only a Yes answer removes anything; No leaves the classes and instances as they
            // were.
            if (choice == DialogResult.Yes)
            {
                _viewModel.removeClass(parameter as string);
            }
        }
    }
}
