/*
 * Ordered list of floating-point points built on CollectionBase, with constructors for empty,
 * zero-filled, copied and XML-read lines. Points are stored boxed in the inner list, so Contains,
 * IndexOf and Remove compare X and Y exactly. XMLSerialize writes each point as its own child
 * element and reads every child back in document order. ReadLine parses the same "Point" markup as
 * the XML constructor, but into an integer clsPointLine.
 */
using System.Collections;
using System.Drawing;
using System.Xml;

namespace SegPlan.Data
{
    public class clsPointFLine : CollectionBase, ISerializable
    {
        private const int _serializeVers = 0;

        public clsPointFLine()
        {
        }

        /// <summary>
        /// Pre-fills numEl points at the origin; zero or a negative count gives an empty line.
        /// </summary>
        public clsPointFLine(int numEl)
        {
            for (var i = 0; i < numEl; i++)
            {
                Add(new PointF(0f, 0f));
            }
        }

        public clsPointFLine(clsPointFLine Obj)
        {
            foreach (PointF point in Obj)
            {
                Add(point);
            }
        }

        /// <summary>
        /// Each "Point" child must carry both "x" and "y" attributes. The values are parsed as
        /// double and narrowed to float.
        /// </summary>
        public clsPointFLine(XmlNode lineNode)
        {
            var pointNodes = lineNode.SelectNodes("Point");
            if (pointNodes != null)
            {
                foreach (XmlNode node in pointNodes)
                {
                    var x = (float)XmlConvert.ToDouble(node.Attributes.GetNamedItem("x").Value);
                    var y = (float)XmlConvert.ToDouble(node.Attributes.GetNamedItem("y").Value);
                    Add(new PointF(x, y));
                }
            }
        }

        public PointF this[int index] {
            get => (PointF)List[index];
            set => List[index] = value;
        }

        /// <summary>
        /// Returns the added point rather than an index.
        /// </summary>
        public PointF Add(PointF value)
        {
            List.Add(value);
            return value;
        }

        public void AddRange(PointF[] values)
        {
            foreach (var value in values)
            {
                Add(value);
            }
        }

        public bool Contains(PointF value)
        {
            return List.Contains(value);
        }

        public int IndexOf(PointF value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, PointF value)
        {
            List.Insert(index, value);
        }

        public void Remove(PointF value)
        {
            List.Remove(value);
        }

        public bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            var version = _serializeVers;
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref version);
            if (bWrite)
            {
                // Element names carry the index, e.g. the third point becomes "PointF2" with x and
                // y attributes in XML number format.
                for (var i = 0; i < Count; i++)
                {
                    var point = this[i];
                    var element = xDoc.CreateElement("PointF" + i);
                    var xmlAttribute = xDoc.CreateAttribute("x");
                    xmlAttribute.Value = XmlConvert.ToString(point.X);
                    element.Attributes.Append(xmlAttribute);
                    xmlAttribute = xDoc.CreateAttribute("y");
                    xmlAttribute.Value = XmlConvert.ToString(point.Y);
                    element.Attributes.Append(xmlAttribute);
                    XElement.AppendChild(element);
                }
            }
            else
            {
                // Existing points are dropped first, so reading replaces the line rather than
                // appending to it. Child names are not checked, so the order of the child elements
                // alone sets the order of the points.
                Clear();
                foreach (XmlNode childNode in XElement.ChildNodes)
                {
                    var xmlAttribute = childNode.Attributes["x"];
                    var x = XmlConvert.ToSingle(xmlAttribute.Value);
                    xmlAttribute = childNode.Attributes["y"];
                    var y = XmlConvert.ToSingle(xmlAttribute.Value);
                    Add(new PointF(x, y));
                }
            }
            return true;
        }

        /// <summary>
        /// Parses with XmlConvert.ToInt32, so a fractional coordinate such as "1.5" throws
        /// FormatException instead of being rounded.
        /// </summary>
        public static clsPointLine ReadLine(XmlNode lineNode)
        {
            var pointLine = new clsPointLine();
            var pointNodes = lineNode.SelectNodes("Point");
            if (pointNodes != null)
            {
                foreach (XmlNode node in pointNodes)
                {
                    var x = XmlConvert.ToInt32(node.Attributes.GetNamedItem("x").Value);
                    var y = XmlConvert.ToInt32(node.Attributes.GetNamedItem("y").Value);
                    pointLine.Add(new Point(x, y));
                }
            }
            return pointLine;
        }
    }
}
