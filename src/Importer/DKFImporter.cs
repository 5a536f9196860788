using System.Windows;
using System.Xml;

namespace SimileWorkbench.Importer
{
    /// <summary>
    /// Reads concepts and condition functions from a DKF XML file and adds them to the view model
    /// without clearing existing data.
    /// </summary>
    class DKFImporter
    {
        WorkbenchViewModel ViewModel = null;
        XmlDocument document = null;

        public DKFImporter( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
            document = new XmlDocument();
            // With no resolver, external entities and DTDs are not fetched while the file loads.
            document.XmlResolver = null;
        }

        public bool importDKF( string filepath )
        {
            try
            {
                // Only XmlException is caught. A missing file or a file that cannot be read throws
                // to the caller.
                document.Load(filepath);
            }
            catch ( XmlException )
            {
                MessageBox.Show("Could not import from file: " + filepath + ".\nReason: XML file is not valid.");
                return false;
            }

            XmlNodeList rules = document.GetElementsByTagName("RULE");

            for( int i = 0; i < rules.Count; i++)
            {
                // GetElementsByTagName searches the whole tree, so only RULE elements that are
                // direct children of the root are taken. Nested RULE elements are left for the
                // Rule constructor.
                if ( rules[i].ParentNode == document.DocumentElement )
                {
                    ViewModel.Rules.Add( new Rule(ViewModel, rules[i]) );
                }
            }

            XmlNodeList functions = document.GetElementsByTagName("FUNCTION");

            for( int i = 0; i < functions.Count; i++)
            {
                if ( functions[i].ParentNode == document.DocumentElement )
                {
                    // Imported functions are all marked as returning an object, which makes
                    // addNewCondition require a return member for them. A FUNCTION element with no
                    // NAME child throws a NullReferenceException here.
                    ViewModel.ConditionFunctions.Add(functions[i]["NAME"].InnerText);
                    ViewModel.ConditionFunctionReturnsObject.Add(true);
                }
            }

            return true;
        }
    }
}
