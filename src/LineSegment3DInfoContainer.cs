/*
 * Owns the ordered list of line segments for one WorkbenchViewModel and writes them out in list
 * order; the ObservableCollection lets bound views follow additions and removals.
 */
using System.IO;
using System.Collections.ObjectModel;

namespace SimileWorkbench
{
    public class LineSegment3DInfoContainer
    {
        readonly WorkbenchViewModel _parentViewModel;
        ObservableCollection<LineSegment3DInfo> _lineSegments;

        public LineSegment3DInfoContainer(WorkbenchViewModel vm)
        {
            _parentViewModel = vm;

            _lineSegments = new ObservableCollection<LineSegment3DInfo>();
        }

        public ObservableCollection<LineSegment3DInfo> Segments
        {
            get { return _lineSegments; }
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
            for (int i = 0; i < _lineSegments.Count; i++)
            {
                _lineSegments[i].writeData(ref output);
                // A newline follows every entry, even one whose writeData appended nothing, so
                // skipped segments leave blank lines.
                output += '\n';
            }
        }
    }
}
