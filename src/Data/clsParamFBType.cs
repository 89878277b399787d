/*
 * Holds a parameter that selects a field bus type together with a protection type from the catalog
 * XML. readDescriptions takes a protection-group node, reads the protection id and description
 * from it and the field bus id and description from its parent. It also reads a language
 * description located through the project's descFieldBusSelection key. The constructor, the edit
 * dialog and deserialization all funnel through readDescriptions, while copying shares the same
 * fields. Only the two ids are serialized, and reading them back relocates the catalog node and
 * rebuilds the descriptions.
 */
using System;
using System.Xml;
using SegPlan.Controls;
using CustomControls;

namespace SegPlan.Data
{
	public sealed class clsParamFBType : clsStdParameter
	{
		#region members 
		/// <summary>
		/// Written as the "Ver" attribute.
		/// </summary>
		private const int _serializeVers = 0;
		private XmlNode _rootXmlNode;
		private string _idFB;
		private clsXmlDescription _descFB;
		private string _idProtection;
		private clsXmlDescription _descProtection;
		#endregion
		#region constructor/destructor
		private clsParamFBType(clsParamFBType srcObj) : base(srcObj)
		{
			_rootXmlNode = srcObj._rootXmlNode;
			_idFB = srcObj._idFB;
			_descFB = srcObj._descFB;
			_idProtection = srcObj._idProtection;
			_descProtection = srcObj._descProtection;
		}
		public clsParamFBType(XmlNode node)
		{
			// Fails for a null node or for any missing attribute or ProjectDataSet node.
			if (!readDescriptions(node))
				throw new Exception("Error in Configuration Data!");
		}
		#endregion
		#region properties 
		protected override enumParameterType Type
		{
			get { return enumParameterType.ptFBType; }
		}
		public XmlNode RootXmlNode
		{
			get { return _rootXmlNode; }
		}
		public string FB
		{
			get { return _idFB; }
		}
		#endregion
		#region public methods
		public override bool ValidateUserEntry(string txtValue)
		{
			return true;
		}
		public override bool StartEditAction()
		{
			frmSelectFBType dia = new frmSelectFBType();
			if (dia.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				return false;
			XmlNode node = dia.SelectedTag;
			if (node == null)
				return false;
			// Change events fire whatever readDescriptions returns.
			readDescriptions(dia.SelectedTag);
			fireChangedEvents();
			return true;
		}
		public override clsStdParameter GetCopy()
		{
			return new clsParamFBType(this);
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
				// With descriptions loaded as "A" and "B", the result is "A: B". If the protection
				// text is empty, the result is just "A". If the descriptions are null, the result
				// is "<fb id>: <protection id>".
				string str = (_descFB != null) ? _descFB.Text : _idFB;
				if (_descProtection != null)
				{
					if (_descProtection.Text.Length != 0)
						str = str + ": " + _descProtection.Text;
				}
				else
					str = str + ": " + _idProtection;
				return str;
			}
			set
			{}
		}
		public override clsPropertyEditorElement CreatePropertyEditor()
		{
			ctlTxtBoxParam ctl = new ctlTxtBoxParam(this);
			ctl.IsAction = true;
			// Kept in the base list of controls assigned to this parameter.
			_assignedControls.Add(ctl);
			return ctl;
		}
		public override bool InitializeFromParameter(clsStdParameter param)
		{
			if (!base.InitializeFromParameter(param))
				return false;
			clsParamFBType srcObj = param as clsParamFBType;
			if (srcObj == null)
				return false;
			// Copies references, so the source and this object share the same node and description
			// objects.
			_rootXmlNode = srcObj._rootXmlNode;
			_idFB = srcObj._idFB;
			_descFB = srcObj._descFB;
			_idProtection = srcObj._idProtection;
			_descProtection = srcObj._descProtection;
			fireChangedEvents();
			return true;
		}
		#endregion
		#region private methods
		private bool readDescriptions(XmlNode node)
		{
			// The descriptions are cleared up front, so a failed read leaves them null. Any ids
			// read before the failure stay updated.
			_descFB = null;
			_descProtection = null;
			_description = null;
			if (node == null)
				return false;
			
			XmlNode nodeAttr = node.Attributes.GetNamedItem("protectionType");
			if (nodeAttr == null)
				return false;
			_idProtection = nodeAttr.Value;
			
			nodeAttr = node.Attributes.GetNamedItem("descriptionIDRef");
			if (nodeAttr == null)
				return false;
			clsXmlDescription descProtection = new clsXmlDescription(nodeAttr);
			
			// The field bus data comes from the parent element, so the node must be a child of the
			// field bus element.
			nodeAttr = node.ParentNode.Attributes.GetNamedItem("fieldBusType");
			if (nodeAttr == null)
				return false;
			_idFB = nodeAttr.Value;
			
			nodeAttr = node.ParentNode.Attributes.GetNamedItem("descriptionIDRef");
			if (nodeAttr == null)
				return false;
			clsXmlDescription descFB = new clsXmlDescription(nodeAttr);

			// The leading "//" searches the whole owner document, not just below this node.
			XmlNode rootNode = node.SelectSingleNode("//ProjectData/ProjectDataSet");
			if (rootNode == null)
				return false;
			nodeAttr = rootNode.Attributes.GetNamedItem("descFieldBusSelection");
			if (nodeAttr == null)
				return false;
			// The XPath is evaluated from the document, so "*" matches the document element.
			string descLang = String.Format("*/Descriptions/Description[@descIDKey = \"{0}\"]", nodeAttr.Value);

			nodeAttr = node.OwnerDocument.SelectSingleNode(descLang);
			clsXmlDescription descLanguage = new clsXmlDescription(nodeAttr);

			// State is committed only after every lookup has succeeded.
			_descFB = descFB;
			_descProtection = descProtection;
			_description = descLanguage;
			_rootXmlNode = node;

			return true;
		}
		#endregion

		#region serialize 
		public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
		{
			// A const cannot be passed by ref, so a local is used. When reading, the stored
			// version lands in this local and is not used further.
			int iSerVers = _serializeVers;
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref iSerVers);
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "FB", ref _idFB);
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Protection", ref _idProtection);
			// Only the ids were restored, so the node and descriptions have to be rebuilt from the
			// catalog.
			if (!bWrite)
			{
				// needs to re-read all description objects and find its xmlNode in the catalog.xml (_rootXmlNode).
				string xpath = String.Format("*/DeviceTreeRoot/FieldBusTree[@fieldBusType=\"{0}\"]/ProtectionGroupTree[@protectionType=\"{1}\"]",
					_idFB, _idProtection);
				XmlNode selNode = clsXmlMainCatalog.Instance().Document.SelectSingleNode(xpath);
				// If no catalog node matches the stored ids, this call gets null and only clears
				// the descriptions.
				readDescriptions(selNode);
			}
			return true;
		}
		#endregion
	}
}
