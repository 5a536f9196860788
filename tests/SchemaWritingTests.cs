/*
 * Checks the text blocks that Point3DInfo and LineSegment3DInfo append to a string passed by
 * reference. A freshly built instance adds nothing. One with every name set adds a braced block
 * with one tab-indented line per name.
 */
using SimileWorkbench;
using Xunit;

namespace SimileWorkbench.Tests
{
    public class PointAndSegmentTests
    {
        [Fact]
        public void NewPointAndSegmentWriteNothing()
        {
            string output = "";
            new Point3DInfo(null).writeData(ref output);
            new LineSegment3DInfo(null).writeData(ref output);
            // Both writers appended to the same string and neither added anything, not even a
            // header or braces.
            Assert.Equal("", output);
        }

        [Fact]
        public void PointWithNamesWritesItsBlock()
        {
            Point3DInfo point = new Point3DInfo(null);
            point.PointName = "gate";
            point.XLocationName = "gx";
            point.YLocationName = "gy";
            point.ZLocationName = "gz";
            string output = "";
            point.writeData(ref output);
            // The header pairs the type name with Point3D, and the lines follow in the order point
            // name, then the x, y and z location names.
            Assert.Equal("Point3DInfo Point3D\n{\n\tPointName gate\n\tx_location_name gx\n\ty_location_name gy\n\tz_location_name gz\n}\n", output);
        }

        [Fact]
        public void SegmentWithNamesWritesItsBlock()
        {
            LineSegment3DInfo segment = new LineSegment3DInfo(null);
            segment.SegmentName = "road";
            segment.XStartName = "x0";
            segment.XEndName = "x1";
            segment.YStartName = "y0";
            segment.YEndName = "y1";
            segment.ZStartName = "z0";
            segment.ZEndName = "z1";
            string output = "";
            segment.writeData(ref output);
            // Within each axis the start name comes before the end name, and the axes run x, y, z.
            Assert.Equal("LineSegment3DInfo Segment3D\n{\n\tSegmentName road\n\tx_start_name x0\n\tx_end_name x1\n\ty_start_name y0\n\ty_end_name y1\n\tz_start_name z0\n\tz_end_name z1\n}\n", output);
        }
    }
}
