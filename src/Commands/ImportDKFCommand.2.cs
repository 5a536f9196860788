namespace SimileWorkbench.Commands {
	class ImportDKFCommand : WorkbenchCommand {
		public ImportDKFCommand (WorkbenchViewModel vm): base (vm) {}

		/// <summary>
		/// Always enabled; no view-model state is checked.
		/// </summary>
		public override bool CanExecute (object parameter) {
			return true;
		}

		public override void Execute (object parameter) {
			_viewModel.importDKF ();
		}
	}
}
