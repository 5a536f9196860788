/*
 * Keeps the points of one WorkbenchViewModel in an observable list, writes them in list order into
 * a single string and sends that string to a writer in one call.
 */
using System.IO;
using System.Collections.ObjectModel;

namespace SimileWorkbench
{
    public class Point3DInfoContainer
    {
        readonly WorkbenchViewModel _parentViewModel;
        ObservableCollection<Point3DInfo> _pointInfo;

        public Point3DInfoContainer(WorkbenchViewModel vm)
        {
            _parentViewModel = vm;
            _pointInfo = new ObservableCollection<Point3DInfo>();
        }

        public ObservableCollection<Point3DInfo> PointData
        {
            get { return _pointInfo; }
        }

        public WorkbenchViewModel ParentViewModel
        {
            get { return _parentViewModel; }
        }

        public void writeData(ref StreamWriter writer)
        {
            string output = "";

            writeData(ref output);
            writer.Write(output);
        }

        public void writeData(ref string output)
        {
            for (int i = 0; i < _pointInfo.Count; i++)
            {
                _pointInfo[i].writeData(ref output);
                // Appended after every point, including points that wrote nothing, so those show
                // up as empty lines.
                output += '\n';
            }
        }
    }
}
