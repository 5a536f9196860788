/*
 * Shows a window bound to the workbench view model and closes it when Return is pressed, but only
 * once the view model's ProjectName holds at least one character.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;

namespace SimileWorkbench
{
    /// <summary>
    /// Interaction logic for NewProjectWindow.xaml
    /// </summary>
    public partial class NewProjectWindow : Window
    {
        public NewProjectWindow(WorkbenchViewModel vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }

        private void ProjectName_KeyUp( object sender, System.Windows.Input.KeyEventArgs e )
        {
            if ( e.Key == Key.Return )
            {
                string txt = ( this.DataContext as WorkbenchViewModel ).ProjectName;
                // A null or empty ProjectName leaves the window open, so Return does nothing until
                // a name is entered.
                if ( txt != null && txt.Count() > 0 )
                {
                    this.Close();
                }
            }
        }
    }



}
