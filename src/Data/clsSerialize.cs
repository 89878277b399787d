using System.Xml;

namespace SegPlan.Data {
	/// <summary>
	/// Helper functions to read and write XML elements and attributes.
	/// </summary>
	public static class clsSerialize {
		/// <summary>
		/// Creates a new child element in a XML node, if it doesn't exist yet, and
		/// returns the (new) child node.
		/// </summary>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The parent node to extend.</param>
		/// <param name="ElementName">Name of the child node.</param>
		/// <returns>Child node (new or existing).</returns>
		public static XmlElement GetElement(XmlDocument xDoc, XmlElement XElement, string ElementName) {
			// ElementName is evaluated as XPath and the first match is returned. The cast throws
			// if that match is not an element.
			XmlElement	node = (XmlElement) XElement.SelectSingleNode(ElementName);

			if(node == null) {
				node = xDoc.CreateElement(ElementName);
				XElement.AppendChild(node);
			}
	
			return node;
		}

		/// <summary>
		/// Reads or writes a child node to or from an ISerializable interface through
		/// its [XMLSerialize] method.
		/// </summary>
		/// <param name="bWrite">Specifies if the children shall be written or read.</param>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The parent node to read or write the child from/to.</param>
		/// <param name="ElementName">Name of the element to read or write.</param>
		/// <param name="SerObject">The interface that shall do the real work.</param>
		public static void SerializeElement(bool bWrite, XmlDocument xDoc, XmlElement XElement, string ElementName, ISerializable SerObject) {
			// An empty name falls back to the runtime type name of SerObject. A null name throws.
			if (ElementName.Length==0) ElementName = SerObject.GetType().Name;

			XmlElement node;

			if(bWrite) {
				// Writing always appends a new element, unlike GetElement, so writing twice leaves
				// duplicates. Reading takes the first.
				node = xDoc.CreateElement(ElementName);
				XElement.AppendChild(node);
				SerObject.XMLSerialize(true, xDoc,node);
			} else {
				node = (XmlElement) XElement.SelectSingleNode(ElementName);
				// A missing element leaves SerObject untouched.
				if(node != null) SerObject.XMLSerialize(false, xDoc,node);
			}
		}

		/// <summary>
		/// Reads or writes a boolean value to or from an attribute of a XML element.
		/// </summary>
		/// <param name="bWrite">Specifies if the value shall be written or read.</param>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The element to read or write the attribute from/to.</param>
		/// <param name="AttributeName">Name of the attribute.</param>
		/// <param name="SerObject">The value to read/write from/to.</param>
		public static void SerializeAttribute(bool bWrite,XmlDocument xDoc, XmlElement XElement, string AttributeName, ref bool SerObject) {
			// Value types give names like "Boolean" or "Double", so an empty name with a bool
			// writes the attribute "Boolean".
			if(AttributeName.Length==0) AttributeName=SerObject.GetType().Name;
			XmlAttribute attr;

			if(bWrite) {
				// EncodeName escapes characters not valid in XML names, for example a space
				// becomes "_x0020_". Reading uses the same encoding, so names round-trip.
				attr=xDoc.CreateAttribute(XmlConvert.EncodeName(AttributeName));
				// Appending an attribute whose name already exists replaces the old one.
				XElement.Attributes.Append(attr);
				attr.Value = XmlConvert.ToString(SerObject);
			} else {
				attr=XElement.Attributes[XmlConvert.EncodeName(AttributeName)];
				// A missing attribute leaves the ref value as it was, so callers preset defaults.
				// Values other than true, false, 1 and 0 throw FormatException.
				if(attr!=null) SerObject = XmlConvert.ToBoolean(attr.Value);
			}
		}

		/// <summary>
		/// Reads or writes a double value to or from an attribute of a XML element.
		/// </summary>
		/// <param name="bWrite">Specifies if the value shall be written or read.</param>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The element to read or write the attribute from/to.</param>
		/// <param name="AttributeName">Name of the attribute.</param>
		/// <param name="SerObject">The value to read/write from/to.</param>
		public static void SerializeAttribute(bool bWrite,XmlDocument xDoc, XmlElement XElement, string AttributeName, ref double SerObject) {
			if(AttributeName.Length==0) AttributeName=SerObject.GetType().Name;
			XmlAttribute attr;

			if(bWrite) {
				attr=xDoc.CreateAttribute(XmlConvert.EncodeName(AttributeName));
				XElement.Attributes.Append(attr);
				// XmlConvert writes culture-independent text, with INF, -INF and NaN for the
				// special values.
				attr.Value = XmlConvert.ToString(SerObject);
			} else {
				attr=XElement.Attributes[XmlConvert.EncodeName(AttributeName)];
				if(attr!=null) SerObject = XmlConvert.ToDouble(attr.Value);
			}
		}

		/// <summary>
		/// Reads or writes a integer value to or from an attribute of a XML element.
		/// </summary>
		/// <param name="bWrite">Specifies if the value shall be written or read.</param>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The element to read or write the attribute from/to.</param>
		/// <param name="AttributeName">Name of the attribute.</param>
		/// <param name="SerObject">The value to read/write from/to.</param>
		public static void SerializeAttribute(bool bWrite,XmlDocument xDoc, XmlElement XElement, string AttributeName, ref int SerObject) {
			if(AttributeName.Length==0) AttributeName=SerObject.GetType().Name;
			XmlAttribute attr;

			if(bWrite) {
				attr=xDoc.CreateAttribute(XmlConvert.EncodeName(AttributeName));
				XElement.Attributes.Append(attr);
				attr.Value = XmlConvert.ToString(SerObject);
			} else {
				attr=XElement.Attributes[XmlConvert.EncodeName(AttributeName)];
				// Non-numeric text throws FormatException, and a number outside the Int32 range
				// throws OverflowException.
				if(attr!=null) SerObject = XmlConvert.ToInt32(attr.Value);
			}
		}

		/// <summary>
		/// Reads or writes a integer value to or from an attribute of a XML element.
		/// </summary>
		/// <param name="bWrite">Specifies if the value shall be written or read.</param>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The element to read or write the attribute from/to.</param>
		/// <param name="AttributeName">Name of the attribute.</param>
		/// <param name="SerObject">The value to read/write from/to.</param>
		/// <remarks>This is the 64 bit version.</remarks>
		public static void SerializeAttribute(bool bWrite,XmlDocument xDoc, XmlElement XElement, string AttributeName, ref long SerObject) {
			if(AttributeName.Length==0) AttributeName=SerObject.GetType().Name;
			XmlAttribute attr;

			if(bWrite) {
				attr=xDoc.CreateAttribute(XmlConvert.EncodeName(AttributeName));
				XElement.Attributes.Append(attr);
				attr.Value = XmlConvert.ToString(SerObject);
			} else {
				attr=XElement.Attributes[XmlConvert.EncodeName(AttributeName)];
				if(attr!=null) SerObject = XmlConvert.ToInt64(attr.Value);
			}
		}

		/// <summary>
		/// Reads or writes a float value to or from an attribute of a XML element.
		/// </summary>
		/// <param name="bWrite">Specifies if the value shall be written or read.</param>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The element to read or write the attribute from/to.</param>
		/// <param name="AttributeName">Name of the attribute.</param>
		/// <param name="SerObject">The value to read/write from/to.</param>
		public static void SerializeAttribute(bool bWrite,XmlDocument xDoc, XmlElement XElement, string AttributeName, ref float SerObject) {
			if(AttributeName.Length==0) AttributeName=SerObject.GetType().Name;
			XmlAttribute attr;

			if(bWrite) {
				attr=xDoc.CreateAttribute(XmlConvert.EncodeName(AttributeName));
				XElement.Attributes.Append(attr);
				attr.Value = XmlConvert.ToString(SerObject);
			} else {
				attr=XElement.Attributes[XmlConvert.EncodeName(AttributeName)];
				if(attr!=null) SerObject = XmlConvert.ToSingle(attr.Value);
			}
		}

		/// <summary>
		/// Reads or writes a string value to or from an attribute of a XML element.
		/// </summary>
		/// <param name="bWrite">Specifies if the value shall be written or read.</param>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The element to read or write the attribute from/to.</param>
		/// <param name="AttributeName">Name of the attribute.</param>
		/// <param name="SerObject">The value to read/write from/to.</param>
		public static void SerializeAttribute(bool bWrite,XmlDocument xDoc, XmlElement XElement, string AttributeName, ref string SerObject) {
			// An empty name gives "String", and with a null value it throws before anything is
			// written.
			if(AttributeName.Length==0) AttributeName=SerObject.GetType().Name;
			XmlAttribute attr;

			if(bWrite) {
				attr=xDoc.CreateAttribute(XmlConvert.EncodeName(AttributeName));
				XElement.Attributes.Append(attr);
				attr.Value = SerObject;
			} else {
				attr=XElement.Attributes[XmlConvert.EncodeName(AttributeName)];
				if(attr!=null) SerObject = attr.Value;
			}
		}

		/// <summary>
		/// Writes a string value to an attribute of a XML element.
		/// </summary>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The element to write the attribute to.</param>
		/// <param name="AttributeName">Name of the attribute.</param>
		/// <param name="SerObject">The value to write.</param>
		/// <remarks>This version does not allow any read operations.</remarks>
		public static void SerializeAttribute(XmlDocument xDoc, XmlElement XElement, string AttributeName, string SerObject) {
			// Write-only overload: there is no bWrite flag and no ref value.
			if(AttributeName.Length==0) AttributeName=SerObject.GetType().Name;

			XmlAttribute attr=xDoc.CreateAttribute(XmlConvert.EncodeName(AttributeName));
			XElement.Attributes.Append(attr);
			attr.Value = SerObject;
		}

		/// <summary>
		/// Reads or writes a unsigned long value to or from an attribute of a XML element.
		/// </summary>
		/// <param name="bWrite">Specifies if the value shall be written or read.</param>
		/// <param name="xDoc">The XML document the [XElement] node belongs to.</param>
		/// <param name="XElement">The element to read or write the attribute from/to.</param>
		/// <param name="AttributeName">Name of the attribute.</param>
		/// <param name="SerObject">The value to read/write from/to.</param>
		public static void SerializeAttribute(bool bWrite,XmlDocument xDoc, XmlElement XElement, string AttributeName, ref ulong SerObject) {
			if(AttributeName.Length==0) AttributeName=SerObject.GetType().Name;
			XmlAttribute attr;

			if(bWrite) {
				attr=xDoc.CreateAttribute(XmlConvert.EncodeName(AttributeName));
				XElement.Attributes.Append(attr);
				attr.Value = XmlConvert.ToString(SerObject);
			} else {
				attr=XElement.Attributes[XmlConvert.EncodeName(AttributeName)];
				if(attr!=null) SerObject = XmlConvert.ToUInt64(attr.Value);
			}
		}
	}
}
