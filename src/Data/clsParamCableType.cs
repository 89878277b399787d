/*
 * Holds a cable choice as a parameter by keeping a reference to the chosen DeviceID node in an XML
 * configuration tree. The cable list is the "Cable" device group of the ProtectionGroupTree above
 * that node. The string value is the cable's description text. Setting a text searches that group
 * for a DeviceID with the same description and reads it in. Reading a node fires the change events
 * only when its deviceIDRef differs from the current one. The property editor lists the group's
 * cables and, when TypeAOnly is set, shows only Type A cables.
 */
namespace SegPlan.Data
{
	using System;
	using System.Xml;
	using System.Windows.Forms;
	using System.ComponentModel;	
	using SegPlan.Controls;

	public sealed class clsParamCableType : clsStdParameter
	{
		public const string c_strCableType = "_cableType";
		private const int _serializeVers = 0;

		private string _nameCableType = null;
		private clsXmlDescription _descCableType = null;
		private XmlNode _cableDevNode = null;

		private bool _typeAOnly = false;


		/// <summary>
		/// Copies share the source's description object and XML node. _typeAOnly is not copied and
		/// starts false.
		/// </summary>
		private clsParamCableType(clsParamCableType srcObj):
			base(srcObj)
		{
			_name = c_strCableType;
			_nameCableType = srcObj._nameCableType;
			_descCableType = srcObj._descCableType;
			_cableDevNode = srcObj._cableDevNode;
		}

		/// <summary>
		/// Constructs an instance of this class. Try to catch the exception!!!
		/// </summary>
		/// <param name="node">The actual XmlNode whose value must be used.</param>
		public clsParamCableType(XmlNode node)
		{
			_name = c_strCableType;
			if (!readCableData(node))
				throw new Exception("Error in Configuration Data!");
		}

		/// <summary>
		/// Accepts a DeviceID, a DeviceGroupTree or a ProtectionGroupTree node and climbs at most
		/// two levels. It returns null unless it ends on a ProtectionGroupTree. Example: a DeviceID
		/// inside a sensor group climbs to the protection group and then returns its first
		/// descendant Cable group.
		/// </summary>
		private static XmlNode getCableTreeNode(XmlNode searchNode)
		{
			XmlNode tempNode = searchNode;
			if (tempNode == null)
				return null;
			if (tempNode.Name == "DeviceID")
				tempNode = tempNode.ParentNode;
			if (tempNode.Name == "DeviceGroupTree")
				tempNode = tempNode.ParentNode;
			if (tempNode.Name != "ProtectionGroupTree")
				return null;
			tempNode = tempNode.SelectSingleNode(
				String.Format(".//DeviceGroupTree[@deviceGroupType = \"{0}\"]",
				"Cable"));
			return tempNode;
		}

		/// <summary>
		/// Only direct DeviceID children of the cable group are compared, and the first match by
		/// description text wins.
		/// </summary>
		private XmlNode searchUserTextNode(string txtValue)
		{
			XmlNode tempNode = getCableTreeNode(_cableDevNode);
			if (tempNode == null)
				return null;
			foreach (XmlNode elem in tempNode.ChildNodes)
			{
				if (elem.Name == "DeviceID")
				{
					clsXmlDescription tempDescr = new clsXmlDescription(elem);
					if (tempDescr.Text == txtValue)
						return elem;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns false before changing any state when the node has no deviceIDRef or the project
		/// data set lacks its cable-selection description. That description is loaded only once, on
		/// the first read.
		/// </summary>
		private bool readCableData(XmlNode node)
		{
			clsXmlDescription curDescr = new clsXmlDescription(node);
			XmlNode tempNode;
			tempNode = node.Attributes.GetNamedItem("deviceIDRef");
			if (tempNode == null) return false;
			string curName = tempNode.Value;
			if (_description == null)
			{
				XmlNode setNode = node.SelectSingleNode("//ProjectData/ProjectDataSet");
				if (setNode == null) return false;
				tempNode = setNode.Attributes.GetNamedItem("descCableSelection");
				if (tempNode == null) return false;
				// The path is resolved from the document node, so it looks under Descriptions
				// directly below the root element.
				string strTempXP = String.Format("*/Descriptions/Description[@descIDKey = \"{0}\"]",
					tempNode.Value);
				tempNode = setNode.OwnerDocument.SelectSingleNode(strTempXP);
				_description = new clsXmlDescription(tempNode);
			}
			_descCableType = curDescr;
			_nameCableType = curName;
			string valueChangedTo = string.Empty;
			if (null != _cableDevNode)
			{
				tempNode = _cableDevNode.Attributes.GetNamedItem("deviceIDRef");
				if (tempNode != null)
					valueChangedTo = tempNode.Value;
			}
			// The node is always taken, so the same cable read under another segment root points
			// into that tree. The change event fires only when the referenced device ID differs
			// from the current one. Re-reading the same cable stays silent.
			_cableDevNode = node;
			if (valueChangedTo != curName)
			{
				fireChangedEvents();
			}
			return true;
		}

		public bool TypeAOnly
		{
			get
			{
				return _typeAOnly;
			}
			set
			{
				_typeAOnly = value;
			}
		}

		protected override enumParameterType Type
		{
			get
			{
				return enumParameterType.ptCableType;
			}
		}

		/// <summary>
		/// Text is valid only if it matches the description of a cable in the current node's cable
		/// group.
		/// </summary>
		public override bool ValidateUserEntry(string txtValue)
		{
			return (null != searchUserTextNode(txtValue));
		}

		public XmlNode CableDeviceNode
		{
			get
			{
				return _cableDevNode;
			}
		}

		#region Coding for Persistable Class

		public override clsStdParameter GetCopy()
		{
			return new clsParamCableType(this);
		}

		public override string XmlValue
		{
			get
			{
				return StrValue;
			}
		}

		public override string StrValue
		{
			get
			{
				if (_descCableType != null)
					return _descCableType.Text;
				return string.Empty;
			}
			// Text that matches no cable is ignored and the current choice is kept.
			set
			{
				XmlNode node = searchUserTextNode(value);
				if (node != null)
					readCableData(node);
			}

		}

		/// <summary>
		/// Only group children with a deviceIDRef are listed. The list's text is then set to the
		/// current cable's description.
		/// </summary>
		public override clsPropertyEditorElement CreatePropertyEditor()
		{
			ctlListBoxParam editor = new ctlListBoxParam(this);
			_assignedControls.Add(editor);
			XmlNode treeNode = getCableTreeNode(_cableDevNode);
			foreach (XmlNode elem in treeNode.ChildNodes)
			{
				XmlNode iDNode = elem.Attributes.GetNamedItem("deviceIDRef");
				if (iDNode != null)
				{
					clsDevCable cable = new clsDevCable(elem);
					if ((cable.CableMainType == enumCableMainType.TypeA) || !_typeAOnly)
						editor.ListBox.Items.Add(cable.Description.Text);
				}
			}
			editor.ListBox.Text = _descCableType.Text;
			return editor;
		}

		public override bool InitializeFromParameter(clsStdParameter param)
		{
			if (!base.InitializeFromParameter(param))
				return false;
			clsParamCableType srcParam = param as clsParamCableType;
			if (null == srcParam) return false;
			_nameCableType = srcParam._nameCableType;
			_descCableType = srcParam._descCableType;
			_cableDevNode = srcParam._cableDevNode;
			fireChangedEvents();
			return true;
		}

		/// <summary>
		/// Finds the cable with the same deviceIDRef under the new root's cable group. Because the
		/// ID is unchanged, reading it moves the reference without firing change events.
		/// </summary>
		public void ChangeSegmentRoot(XmlNode rootNode)
		{
			XmlNode treeNode = getCableTreeNode(rootNode);
			string cableName = _cableDevNode.Attributes.GetNamedItem("deviceIDRef").Value;
			cableName = "./DeviceID[@deviceIDRef = \"" + cableName + "\"]";
			treeNode = treeNode.SelectSingleNode(cableName);
			readCableData(treeNode);
		}

		/// <summary>
		/// One call serves both reading and writing. When writing, the value is set back to its own
		/// text, which finds the same cable and stays silent. When reading, the loaded text selects
		/// the matching cable, and unknown text leaves the current one.
		/// </summary>
		public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
		{
			int ver = _serializeVers;
			string value = StrValue;
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref ver);
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Value", ref value);
			StrValue = value;
			return true;
		}

		#endregion Coding for Persistable Class

	} // class clsParamCableType
} // namespace SegPlan.Data
