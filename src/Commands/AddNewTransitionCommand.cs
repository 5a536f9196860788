namespace SimileWorkbench.Commands
{
    /// <summary>
    /// Command parameter is the rule name. A non-string parameter passes null.
    /// </summary>
    public class RemoveRuleCommand : WorkbenchCommand
    {
        
        public RemoveRuleCommand(WorkbenchViewModel vm) : base(vm)
        {
            
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            _viewModel.removeRule(parameter as string);
        }
    }

    /// <summary>
    /// Parameter is the enum name. A non-string parameter passes null.
    /// </summary>
    public class RemoveEnumCommand : WorkbenchCommand
    {

        public RemoveEnumCommand(WorkbenchViewModel vm) : base(vm)
        {

        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            _viewModel.removeEnum(parameter as string);
        }
    }
    

    /// <summary>
    /// Always enabled; the new transition is created by the view model.
    /// </summary>
    public class AddNewTransitionCommand : WorkbenchCommand
    {
        public AddNewTransitionCommand(WorkbenchViewModel vm) : base(vm)
        {
            
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            _viewModel.addNewStateTransition();
        }
    }


}
