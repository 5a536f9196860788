/*
 * Holds the names that describe one 3D line segment (its start and end names for x, y and z) and
 * turns them into a text block. The owning LineSegment3DInfoContainer is fixed at construction and
 * calls writeData(ref string) on each segment in turn, so every segment appends to one shared
 * string.
 */
using System.IO;

namespace SimileWorkbench
{
    public class LineSegment3DInfo
    {
        /// <summary>
        /// Starts as null, unlike the other names; string concatenation writes a null name as an
        /// empty value.
        /// </summary>
        string _segmentName;
        string _xStartName = "";
        string _xEndName = "";
        string _yStartName = "";
        string _yEndName = "";
        string _zStartName = "";
        string _zEndName = "";

        readonly LineSegment3DInfoContainer _parentContainer;

        public LineSegment3DInfo(LineSegment3DInfoContainer parent)
        {
            _parentContainer = parent;
        }

        public LineSegment3DInfoContainer ParentContainer
        {
            get { return _parentContainer; }
        }

        public string SegmentName
        {
            get { return _segmentName; }
            set { _segmentName = value; }
        }

        public string XStartName
        {
            get { return _xStartName; }
            set { _xStartName = value; }
        }

        public string XEndName
        {
            get { return _xEndName; }
            set { _xEndName = value; }
        }

        public string YStartName
        {
            get { return _yStartName; }
            set { _yStartName = value; }
        }

        public string YEndName
        {
            get { return _yEndName; }
            set { _yEndName = value; }
        }

        public string ZEndName
        {
            get { return _zEndName; }
            set { _zEndName = value; }
        }

        public string ZStartName
        {
            get { return _zStartName; }
            set { _zStartName = value; }
        }

        /// <summary>
        /// Builds the block into a fresh string and then writes it in one call; the writer is only
        /// written to here, never flushed or closed.
        /// </summary>
        public void writeData(ref StreamWriter writer)
        {
            string output = "";

            writeData(ref output);
            writer.Write(output);
        }

        public void writeData(ref string output)
        {
            // Only the x and y names are checked. If any of them is empty, nothing is appended,
            // while empty z names are still written out as blank values.
            if (_xStartName.Length == 0 || _xEndName.Length == 0 || _yStartName.Length == 0 || _yEndName.Length == 0)
            {
                return;
            }

            output += "LineSegment3DInfo Segment3D\n{\n";

            output += "\tSegmentName " + _segmentName + '\n';

            output += "\tx_start_name " + _xStartName + '\n';
            output += "\tx_end_name " + _xEndName + '\n';
            output += "\ty_start_name " + _yStartName + '\n';
            output += "\ty_end_name " + _yEndName + '\n';
            output += "\tz_start_name " + _zStartName + '\n';
            output += "\tz_end_name " + _zEndName + '\n';

            output += "}\n";
        }
    }
}
