namespace SimileWorkbench.Commands
{
    /// <summary>
    /// Always enabled; adding a point object needs no precondition here.
    /// </summary>
    public class AddNewPointCommand : WorkbenchCommand
    {
        public AddNewPointCommand(WorkbenchViewModel vm)
            : base(vm) 
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            _viewModel.addNewPointObject();
        }
    }
}
