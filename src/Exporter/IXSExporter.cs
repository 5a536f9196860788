using System;
using System.IO;
using System.Windows;

namespace SimileWorkbench.Exporter
{
    /// <summary>
    /// Writes the whole project in script form. The order of sections (header, points, segments,
    /// instances, enums, classes, rules) is the order the file is written in.
    /// </summary>
    class IXSExporter
    {
        public void export(string filename, WorkbenchViewModel viewModel)
        {
            StreamWriter writer = null;
            try
            {
                // If the file cannot be opened, a message box is shown and nothing is written.
                writer = new StreamWriter(filename);
            }
            catch (Exception)
            {
                MessageBox.Show("problem export from file: " + filename);
                return;
            }

            // WriteLine adds a line break after the explicit "\n", so each header line is followed
            // by one blank line.
            writer.WriteLine(ModelFileStringConsts.ProjectStart + viewModel.ProjectName + "\n");
            writer.WriteLine(ModelFileStringConsts.OutputFilePath + viewModel.OutputFilePath + "\n");

            // Points and segments are written before instances, enums, classes and rules. Keep
            // this order if the importer needs referenced items declared first.
            viewModel.PointInfoContainer.writeData(writer);
            viewModel.SegmentInfoContainer.writeData(writer);

            viewModel.ObjectInstancesContainer.writeData(writer);

            for (int i = 0; i < viewModel.SimileEnums.Enums.Count; i++)
            {
                viewModel.SimileEnums.Enums[i].writeData(writer);
                writer.WriteLine("");
            }

            for (int i = 0; i < viewModel.SimileClasses.ClassObjects.Count; i++)
            {
                viewModel.SimileClasses.ClassObjects[i].writeData(writer);
                writer.WriteLine("");
            }

            writer.WriteLine("");

            for (int i = 0; i < viewModel.Rules.Count; i++)
            {
                viewModel.Rules[i].writeData(writer);
                writer.WriteLine("");
            }

            // Close flushes the file. It is not in a finally block, so if any writeData throws,
            // the file stays open and may be cut short.
            writer.Close();
        }
    }
}
