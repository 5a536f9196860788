namespace SimileWorkbench.Commands
{
    /// <summary>
    /// Always enabled; the parameter is ignored and the work is done by the view model's exportDKF.
    /// </summary>
    class ExportDKFCommand : WorkbenchCommand
    {
        public ExportDKFCommand(WorkbenchViewModel vm)
            : base(vm)
        {

        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            _viewModel.exportDKF();
        }
    }
}
