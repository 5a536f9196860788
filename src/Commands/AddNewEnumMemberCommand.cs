namespace SimileWorkbench.Commands
{
    /// <summary>
    /// Always enabled; saving is done by the view model.
    /// </summary>
    public class SaveSyntaxCommand : WorkbenchCommand
    {
        public SaveSyntaxCommand(WorkbenchViewModel vm) : base(vm)
        {

        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            _viewModel.saveSyntax();
        }
    }

    /// <summary>
    /// Always enabled; adding the member is done by the view model.
    /// </summary>
    public class AddNewEnumMemberCommand : WorkbenchCommand
    {
        public AddNewEnumMemberCommand(WorkbenchViewModel vm) : base(vm)
        {
            
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            _viewModel.addNewEnumMember();
        }
    }


}
