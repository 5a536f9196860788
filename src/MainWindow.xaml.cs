/*
 * Builds the view model, makes it the binding context, loads or requests configuration, then
 * passes command-line arguments to it; tree selections and window closing are forwarded to the
 * view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SimileWorkbench {
	/// <summary>
	/// Interaktionslogik für MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window {
		private WorkbenchViewModel _viewModel;

		public MainWindow() {
			InitializeComponent();

			_viewModel = new WorkbenchViewModel(this);

			this.DataContext = _viewModel;

			// The config window opens only when loading fails, before command-line processing
			// runs.
			if (!_viewModel.loadConfigFile ()) {
				_viewModel.openConfigWindow ();
			}

			// The array's first element is the executable path, followed by any user arguments.
			var argv = System.Environment.GetCommandLineArgs ();
			_viewModel.processCommandLine (argv);
		}

		private void ConceptView_SelectedItemChanged (object sender, RoutedPropertyChangedEventArgs<object> e) {
			_viewModel.conceptTreeviewItemSelected (e.NewValue);
		}

		private void SchemaView_SelectedItemChanged (object sender, RoutedPropertyChangedEventArgs<object> e) {
			_viewModel.schemaTreeviewItemSelected (e.NewValue);
		}

		private void Window_Closing (object sender, System.ComponentModel.CancelEventArgs e) {
			MessageBoxResult result = _viewModel.promptToSaveCurrentProject ();
			// Cancel keeps the window open; Yes saves the project first; any other answer closes
			// without saving it.
			if (result == MessageBoxResult.Cancel) {
				e.Cancel = true;
			} else if (result == MessageBoxResult.Yes) {
				_viewModel.saveProject ();
			}
			// Settings are saved only when the close goes ahead.
			if (!e.Cancel) {
				Properties.Settings.Default.Save ();
			}
		}
	}
}
