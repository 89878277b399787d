using System;
using System.Collections;
using System.Drawing;
using System.Xml;

namespace SegPlan.Data
{
	/// <summary>
	/// Wichtig   !!! wichtig
	/// Standardisierung aller Serialize-Routinen erforderlich !!
	/// an erste Stelle der Attribute Version, sonst Chaos beim einlesen
	/// </summary>

	public class clsPointLine : CollectionBase , ISerializable
	{

		// Attention : major changes in XML-Data format , parameter-data-format or DataClasses 
		// must lead to a increment of the Points-List version.
		// The "XMLSerialize" function has to be able to read also older versions.
		// This should assure a downward compatibility.
		// Set consts
		private const int _serializeVers = 0;

		/// <summary>
		/// Point is a struct, so every list entry is an independent copy.
		/// </summary>
		public clsPointLine()
		{
			// empty
		}

		// *********************
		// Constructors
		// *********************
		public clsPointLine(int numEl)
		{
			// Create a number of empty Points
			for (int i = 0; i < numEl; i++)
			{
				// A numEl of 0 or less gives an empty list.
				Add(new Point(0, 0));
			}
		}

		public clsPointLine(clsPointLine Obj)
		{
            foreach (Point pt in Obj)
                Add(pt);
		}

		public clsPointLine(XmlNode lineNode)
		{
            // Only children named exactly "Point" are read. XMLSerialize writes "Point0",
            // "Point1", …, which this constructor does not match. Missing x or y throws
            // NullReferenceException.
            XmlNodeList PointNodes = lineNode.SelectNodes("Point");
            foreach (XmlNode PointNode in PointNodes)
            {
                XmlNode x = PointNode.Attributes.GetNamedItem("x");
                int xe = XmlConvert.ToInt32(x.Value);
                x = PointNode.Attributes.GetNamedItem("y");
                int ye = XmlConvert.ToInt32(x.Value);
                Add(new Point(xe, ye));
            }
		}

        #region ISerializable Members

        // *********************
        // Methods
        // *********************

        public Point Add(Point value)
        {
            List.Add(value);
            return value;
        }

        // add multiple Points to list
        public void Add(clsPointLine values)
        {
            foreach (Point pt in values)
                this.Add(pt);
        }

        // add multiple Points to list
        public void AddRange(Point[] values)
        {
            foreach (Point pt in values)
                this.Add(pt);
        }

        public void Remove(Point value)
        {
            // Removes the first equal point only. Throws ArgumentException if no point is equal.
            List.Remove(value);
        }

        public void Insert(int index, Point value)
        {
            List.Insert(index, value);
        }

        public bool Contains(Point value)
        {
            return (List.Contains(value));
        }

        public Point this[int index]
        {
            get
            {
                return (Point)(List[index]);
            }
            set
            {
                List[index] = value;
            }
        }

        public Point Last
        {
            get
            {
                // Throws ArgumentOutOfRangeException on an empty list, because the index becomes
                // -1.
                return (Point)(List[List.Count - 1]);
            }
        }

        public int IndexOf(Point value)
        {
            return (List.IndexOf(value));
        }

        public Point[] CreateArray()
        {
            Point[] tetragon = new Point[List.Count];
            for (int i = 0; i < List.Count; i++)
                tetragon[i] = (Point)(List[i]);
            return tetragon;
        }

        public Point[] CreateArray(Point Offset)
        {
            int x = Offset.X;
            int y = Offset.Y;
            Point[] tetragon = new Point[List.Count];
            for (int i = 0; i < List.Count; i++)
            {
                tetragon[i] = (Point)(List[i]);
                // This offsets only the array copy, never the stored point. For example, (5,7)
                // with offset (10,0) becomes (15,7).
                tetragon[i].Offset(x, y);
            }
            return tetragon;
        }

        public bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            // Check version first
            // Attention : major changes in XML-Data format , parameter-data-format or DataClasses 
            // must lead to a increment of the Points-List version.
            // The "XMLSerialize" function has to be able to read also older versions.
            // This should assure a downward compatibility.
            int curSerVers = _serializeVers;
            // The version attribute goes first so a reader can decide how to read the rest.
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref curSerVers);
            if (bWrite)
            {
                for (int i = 0; i < Count; i++)
                {
                    Point pt = (Point)this[i];
                    // The index is part of the name only. The reader ignores names and rebuilds
                    // the list in document order.
                    XmlElement ptElem = xDoc.CreateElement("Point" + i.ToString());
                    XmlAttribute ptxAt = xDoc.CreateAttribute("x");
                    ptxAt.Value = XmlConvert.ToString(pt.X);
                    ptElem.Attributes.Append(ptxAt);
                    ptxAt = xDoc.CreateAttribute("y");
                    ptxAt.Value = XmlConvert.ToString(pt.Y);
                    ptElem.Attributes.Append(ptxAt);
                    XElement.AppendChild(ptElem);
                }
            }
            else
            {
                // Clear first so that reading replaces the points instead of appending to them.
                this.Clear();
                foreach (XmlNode node in XElement.ChildNodes)
                {
                    // Every child node must be an element with x and y. A comment or text node has
                    // no attributes and would throw.
                    XmlNode x = node.Attributes["x"];
                    int xe = XmlConvert.ToInt32(x.Value);
                    x = node.Attributes["y"];
                    int ye = XmlConvert.ToInt32(x.Value);
                    Point pt = new Point(xe, ye);
                    Add(pt);
                }
            }
            return true;
        }

        #endregion
    }
}
