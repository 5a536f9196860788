/*
 * Holds the x, y and z location names of one named 3D point and formats them as a text block. Its
 * Point3DInfoContainer, fixed at construction, drives the writing by calling writeData(ref string)
 * on each point, so all points append to one string.
 */
using System.IO;

namespace SimileWorkbench
{
    public class Point3DInfo
    {
        /// <summary>
        /// Has no initial value, so PointName stays null until set and is written as an empty
        /// value.
        /// </summary>
        string pointName;
        string xLocationName = "";
        string yLocationName = "";
        string zLocationName = "";

        readonly Point3DInfoContainer _parentContainer;

        public Point3DInfo(Point3DInfoContainer parent)
        {
            _parentContainer = parent;
        }

        public Point3DInfoContainer ParentContainer
        {
            get { return _parentContainer; }
        }

        public string PointName
        {
            get { return pointName; }
            set { pointName = value; }
        }

        public string XLocationName
        {
            get { return xLocationName; }
            set { xLocationName = value; }
        }

        public string YLocationName
        {
            get { return yLocationName; }
            set { yLocationName = value; }
        }

        public string ZLocationName
        {
            get { return zLocationName; }
            set { zLocationName = value; }
        }

        public void writeData(ref StreamWriter writer)
        {
            string output = "";

            writeData(ref output);
            writer.Write(output);
        }

        public void writeData(ref string output)
        {
            // All three location names are required; if any is empty the point adds nothing,
            // though the point name itself may be empty or null.
            if (xLocationName.Length == 0 || yLocationName.Length == 0 || zLocationName.Length == 0)
            {
                return;
            }

            output += "Point3DInfo Point3D\n{\n";

            output += "\tPointName " + pointName + '\n';
            output += "\tx_location_name " + xLocationName + '\n';
            output += "\ty_location_name " + yLocationName + '\n';
            output += "\tz_location_name " + zLocationName + '\n';

            output += "}\n";
        }
    }
}
