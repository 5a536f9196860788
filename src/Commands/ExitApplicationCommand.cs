using SimileWorkbench;

namespace SimileWorkbench.Commands
{
    public class ExitApplicationCommand : WorkbenchCommand
    {

        public ExitApplicationCommand(WorkbenchViewModel vm)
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
            // The parameter is ignored; closing is left to the view model.
            _viewModel.closeApplication();
        }
    }
}
