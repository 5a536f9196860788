using SimileWorkbench;

namespace SimileWorkbench.Commands
{
    public class AddNewSegmentCommand : WorkbenchCommand
    {

        public AddNewSegmentCommand(WorkbenchViewModel vm)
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
            // The parameter is ignored; each call adds one new line segment.
            _viewModel.addNewLineSegmentObject();
        }
    }
}
