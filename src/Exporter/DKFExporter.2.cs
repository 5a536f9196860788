using System;
using System.Text;
using System.Xml;

namespace SimileWorkbench.Exporter
{
    class DKFExporter
    {
        readonly WorkbenchViewModel ViewModel = null;

        public DKFExporter( WorkbenchViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        /// <summary>
        /// Returns false, and writes nothing, unless the path ends in ".dkf.xml". Otherwise it
        /// builds the XML as a string and saves it.
        /// </summary>
        public bool export( string filePath )
        {
            if ( filePath == null || !filePath.EndsWith(".dkf.xml") )
                return false;

            StringBuilder rootNode = new StringBuilder("<DKF>\n");

            rootNode.Append("\t<NAME>" + ViewModel.ProjectName + "</NAME>\n");

            // Each rule supplies its own XML node text. Those fragments must be well formed, or
            // LoadXml throws below.
            for ( int i = 0; i < ViewModel.Rules.Count; i++)
                rootNode.Append("\t" + ViewModel.Rules[i].DKFnode.ToString() );

            for ( int i = 0; i < ViewModel.ConditionFunctions.Count; i++)
            {
                // The function name is written into both the CLASS element and the NAME element.
                // The importer reads back only NAME.
                rootNode.Append("<FUNCTION><CLASS>" + ViewModel.ConditionFunctions[i] + "</CLASS><NAME>" + ViewModel.ConditionFunctions[i] + "</NAME></FUNCTION>\n");
            }

            rootNode.Append("</DKF>");

            // Parsing the string before saving rejects malformed XML with an exception, so no
            // broken file gets written.
            var document = new XmlDocument();
            document.LoadXml(rootNode.ToString());
            document.Save(filePath);
            return true;
        }
    }
}
