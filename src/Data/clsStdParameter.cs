/*
 * Common base for the editable parameter types. It holds the name, description, unit and flags,
 * and subclasses implement XMLSerialize. Parameters are built from XML by CreateParameterFromNode,
 * which picks the subclass from the type attribute. They can also be copied through the copy
 * constructor, GetCopy or InitializeFromParameter. CreatePropertyEditor makes an editor control
 * and remembers it in AssignedControls, and subclasses raise OnParameterChange through
 * fireChangedEvents.
 */
using System;
using System.Collections;
using System.Xml;
using SegPlan.Controls;

namespace SegPlan.Data {
	/// <summary>
	/// Abstract base class for various parameter types.
	/// </summary>
	/// <remarks>
	/// This class defines a common serializable interface for several
	/// different parameter types used in the checker dialog.
	/// </remarks>
	public abstract class clsStdParameter : ISerializable {
		protected abstract enumParameterType Type {get;}
		
		protected string _name;
		protected clsXmlDescription _description;
		private bool _isConst;
		private bool _isVisible;
        protected bool _isMultiline;
	    protected string _unit;

        public abstract	string	StrValue { get; set; }
		public abstract string XmlValue { get; }

		public abstract bool ValidateUserEntry(string txtValue);
		public abstract clsStdParameter GetCopy();

		public abstract bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement);

		protected readonly ArrayList _assignedControls = new ArrayList();

		protected clsStdParameter() {
			_name = "";
			_unit = "";
			_description = null;
			_isConst = false;
			_isVisible = true;
		}

		protected clsStdParameter(clsStdParameter srcObj) {
			_name = srcObj._name;
			_unit = srcObj._unit;
			// Builds a new description object from the source's, unlike InitializeFromParameter,
			// which shares the same description instance.
			_description = new clsXmlDescription(srcObj._description);
			_isConst = srcObj._isConst;
			_isVisible = srcObj.IsVisible;
			_isMultiline = srcObj._isMultiline;
		}

		protected clsStdParameter(XmlNode node) {
            // The element name becomes the parameter name. Missing attributes fall back to no
            // description, not const, visible, empty unit and single line.
            _name = node.Name;

			XmlNode attr = node.Attributes.GetNamedItem("descriptionIDRef");
			if (attr != null) {
				_description = new clsXmlDescription(attr);
			}

			attr = node.Attributes.GetNamedItem("isConst");
			_isConst = (attr != null)? XmlConvert.ToBoolean(attr.Value) :  false;

			attr = node.Attributes.GetNamedItem("isVisible");
			_isVisible = (attr != null)? XmlConvert.ToBoolean(attr.Value) : true;

		    attr = node.Attributes.GetNamedItem("unit");
		    _unit = attr != null ? attr.Value : String.Empty;

            attr = node.Attributes.GetNamedItem("multiline");
            _isMultiline = (attr != null) ? XmlConvert.ToBoolean(attr.Value) : false;
		}

		/// <summary>
		/// Returns null for an unknown type, or when there is no type and the node is not a
		/// CheckerData child with a value attribute.
		/// </summary>
		public static clsStdParameter CreateParameterFromNode(XmlNode node) {
			clsStdParameter ret = null;

			XmlNode attr = node.Attributes.GetNamedItem("type");
			if(attr != null) {
				switch(attr.Value) {
					case "typeAnyParameter": {
												 // The wrapper's first child holds the real
												 // parameter. The result takes its name from the
												 // wrapper's name attribute instead of the child's
												 // element name.
												 XmlNode child = node.ChildNodes[0];
												 ret = CreateParameterFromNode(child);
												 if(ret != null) ret.setName(node.Attributes["name"].Value);
											 }
						break;
					case "typeParString": ret = new clsParamString(node); break;
					case "typeParDouble": ret = new clsParamDouble(node); break;
					case "typeParLong": ret = new clsParamLong(node); break;
					case "typeParBool": ret = new clsParamBool(node); break;
					case "typeParFktCoefficients": ret = new clsParamFktCoeff(node); break;
				}
			} else {    // no type specified, CheckerData
				// Untyped nodes directly under CheckerData that carry a value attribute are read
				// as doubles.
				if(node.ParentNode.Name == "CheckerData") {
					attr = node.Attributes.GetNamedItem("value");
					if(attr != null)
						ret = new clsParamDouble(node);
				}
			}
			return ret;
		}

		public System.Collections.ArrayList AssignedControls { get { return _assignedControls; } }

		// Get and Set methods
		public string Name { get { return _name; }}
		public clsXmlDescription Description { get { return _description; }}

		public bool IsConst { get { return _isConst; }}
		public bool IsVisible { get { return _isVisible; } }
	    public bool IsMultiline { get { return _isMultiline;} }

	    public virtual string Unit {
	        get { return _unit; }
	    }

		public void setName(string name) { _name = name; }
		public void setDescription(clsXmlDescription Desc) { _description = Desc; }
		public void setIsConst(bool nValue) { _isConst = nValue; }
		public void setIsVisible(bool nValue) { _isVisible = nValue; }
	    public void setIsMultiline(bool isMultiline) {_isMultiline = isMultiline;}

	    public void setUnit(string unit) {
	        _unit = unit;
	    }

        // Event Support
		public event StdParameterChangeDelegate OnParameterChange;

		public virtual bool StartEditAction() {
			return false;
		}

		public virtual bool InitializeFromParameter(clsStdParameter param) {
			// A parameter of another type is rejected, and this one is left unchanged.
			if(param.Type != Type)
				return false;

			_name = param._name;
			_unit = param._unit;
			_description = param._description;
			_isConst = param._isConst;
			_isVisible = param._isVisible;
			_isMultiline = param._isMultiline;
		    _unit = param._unit;

			return true;
		}

		public virtual clsPropertyEditorElement CreatePropertyEditor() {
			clsPropertyEditorElement editor = new ctlTxtBoxParam(this);
			// Each created editor is added to AssignedControls; nothing in this class removes it.
			_assignedControls.Add(editor);
			return editor;
		}

		protected void fireChangedEvents() {
			// Raises OnParameterChange only when at least one handler is subscribed.
			if(OnParameterChange != null)
				OnParameterChange(this);
		}
	}
}
