using SimileWorkbench;

namespace SimileWorkbench.Commands
{
    public class RemovePointCommand : WorkbenchCommand
    {

        public RemovePointCommand(WorkbenchViewModel vm)
            : base(vm)
        {

        }

        /// <summary>
        /// Always enabled; the command never disables its bound control.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // A non-string parameter arrives as null, because the cast uses "as".
            _viewModel.removePointObject(parameter as string);
        }
    }
}
