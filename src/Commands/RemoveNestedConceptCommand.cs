/*
 * Removes the nested concept named by the string parameter from the rule given at construction,
 * then has the view model raise a change for NestedConceptConditionEditingVisible so bound views
 * re-read it.
 */
namespace SimileWorkbench.Commands
{
    public class RemoveNestedConceptCommand : WorkbenchCommand
    {
        private readonly Rule _ownerRule;
        public RemoveNestedConceptCommand(WorkbenchViewModel vm, Rule parent) : base(vm)
        {
            _ownerRule = parent;
        }

        public override bool CanExecute(object parameter)
        {
            return _ownerRule != null;
        }

        public override void Execute(object parameter)
        {
            _ownerRule.removeNestedConcept((string)parameter);
            _viewModel.OnPropertyChanged("NestedConceptConditionEditingVisible");
        }
    }
}
