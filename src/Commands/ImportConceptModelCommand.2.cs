namespace SimileWorkbench.Commands
{
    /// <summary>
    /// Always enabled; the parameter is ignored and the work is done by the view model's import.
    /// </summary>
    public class ImportConceptModelCommand : WorkbenchCommand
    {
        public ImportConceptModelCommand(WorkbenchViewModel vm)
            : base(vm)
        {

        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            _viewModel.import();
        }
    }
}
