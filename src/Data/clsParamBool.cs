/*
 * Boolean device parameter that reads itself from catalog XML, round-trips through its own XML
 * attributes, shows as "On"/"Off" and is edited through a check box control. Change events fire
 * when Value changes and on InitializeFromParameter, but not on the direct word paths of the
 * StrValue setter.
 */
using System;
using System.Xml;
using SegPlan.Controls;

namespace SegPlan.Data
{
    public sealed class clsParamBool : clsStdParameter
    {
        private const int _serializeVers = 0;

        private bool _value;

        private clsParamBool(clsParamBool srcObj) : base(srcObj)
        {
            _value = srcObj._value;
        }

        /// <summary>
        /// A missing "value" attribute gives false. A present one must be an XML boolean such as
        /// "true", "false", "1" or "0", or XmlConvert throws.
        /// </summary>
        public clsParamBool(XmlNode node) : base(node)
        {
            var valueAttr = node.Attributes.GetNamedItem("value");
            _value = valueAttr != null && XmlConvert.ToBoolean(valueAttr.Value);
        }

        protected override enumParameterType Type => enumParameterType.ptBool;


        public bool Value {
            get => _value;
            // Events fire only when the value actually changes, so assigning the current value
            // raises nothing.
            set {
                if (value != _value)
                {
                    _value = value;
                    fireChangedEvents();
                }
            }
        }

        public override string XmlValue => XmlConvert.ToString(_value);


        public override string StrValue {
            get {
                return !_value ? "Off" : "On";
            }

            // Trimmed, case-insensitive "true"/"on" and "false"/"off" set the field directly
            // without change events. Any other text goes to Convert.ToBoolean, and if that throws,
            // the exception is swallowed and the value stays as it was.
            set {
                var str = value.Trim().ToLower();
                if (str == "true" || str == "on")
                {
                    _value = true;
                    return;
                }
                if (str == "false" || str == "off")
                {
                    _value = false;
                    return;
                }
                try
                {
                    Value = Convert.ToBoolean(str);
                }
                catch
                {
                }
            }
        }

        public override clsStdParameter GetCopy()
        {
            return new clsParamBool(this);
        }

        public override clsPropertyEditorElement CreatePropertyEditor()
        {
            clsPropertyEditorElement editor = new ctlCheckBoxParam(this);
            // Tracked in the base class's list of assigned controls.
            _assignedControls.Add(editor);
            return editor;
        }

        /// <summary>
        /// The base copy must succeed and the source must be a clsParamBool. Only then is the value
        /// copied, and events fire even if the value did not change.
        /// </summary>
        public override bool InitializeFromParameter(clsStdParameter param)
        {
            if (!base.InitializeFromParameter(param))
            {
                return false;
            }
            if (!(param is clsParamBool boolParam))
            {
                return false;
            }
            _value = boolParam._value;
            fireChangedEvents();
            return true;
        }

        /// <summary>
        /// One call serves both writing and reading. On read the version lands in a local and is
        /// not used.
        /// </summary>
        public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            var version = _serializeVers;
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref version);
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Value", ref _value);
            return true;
        }

        /// <summary>
        /// Accepts the words true, false, on and off in any case with surrounding spaces, plus
        /// anything XmlConvert.ToBoolean parses, such as "1" or "0".
        /// </summary>
        public override bool ValidateUserEntry(string txtValue)
        {
            var lower = txtValue.Trim().ToLower();
            if (lower == "true" || lower == "false" || lower == "on" || lower == "off")
            {
                return true;
            }
            try
            {
                XmlConvert.ToBoolean(txtValue);
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
