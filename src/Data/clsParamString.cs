using System;
using System.Xml;
using SegPlan.Controls;

namespace SegPlan.Data
{
    /// <summary>
    ///Класс описывает параметр типа String;
    /// </summary>
    public sealed class clsParamString : clsStdParameter
    {
        private string _value;
        /// <summary>
        /// Upper bound for any maxLength read from XML; the constructor never produces a larger
        /// limit.
        /// </summary>
        private const int c_maxLength = 32767;
        private int _maxLength = c_maxLength;
        private const int _serializeVers = 0;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public clsParamString()
        {
            _value = string.Empty;
            _isMultiline = false;
        }

        /// <summary>
        /// Конструктор копии
        /// </summary>
        /// <param name="srcObj">Объект-образец для создания копии</param>
        public clsParamString(clsParamString srcObj) : base(srcObj)
        {
            _value = srcObj._value;
            _maxLength = srcObj._maxLength;
        }

        /// <summary>
        /// Конструктор создает объект из XmlNode
        /// </summary>
        /// <param name="node">XmlNode - параметр</param>
        public clsParamString(XmlNode node) : base(node)
        {
            //Получить значение параметра по умолчанию:
            XmlNode Tmp = node.Attributes.GetNamedItem("value");
            // The default text is stored as read. It is not cut to maxLength; only the Value
            // setter does that.
            if (Tmp != null) _value = Tmp.Value;

            Tmp = node.Attributes.GetNamedItem("maxLength");
            if (Tmp != null)
            {
                // Clamps the XML limit into 0..32767, so "-5" gives 0 and "40000" gives 32767.
                // Text that is not an integer makes XmlConvert.ToInt32 throw, and the object is
                // not created.
                _maxLength = Math.Min(Math.Max(XmlConvert.ToInt32(Tmp.Value), 0), c_maxLength);
            }
            else
            {
                _maxLength = c_maxLength;
            }
        }

        /// <summary>
        /// Свойство указывает, к какому типу параметра относится данный объект
        /// </summary>
        protected override enumParameterType Type
        {
            get { return enumParameterType.ptString; }
        }

        /// <summary>
        /// Функция проверяет порядок пользовательского ввода на корректность
        /// </summary>
        public override bool ValidateUserEntry(string txtValue)
        {
            // Any text is accepted. Length is limited by the editor's MaxLength and by the Value
            // setter instead.
            return true;
        }

        /// <summary>
        /// Вернуть копию параметра
        /// </summary>
        public override clsStdParameter GetCopy()
        {
            return new clsParamString(this);
        }

        public override bool InitializeFromParameter(clsStdParameter param)
        {
            clsParamString other;

            if (!base.InitializeFromParameter(param))
                return false;

            other = param as clsParamString;
            if (other == null)
                return false;

            // Only the text is taken over. maxLength stays this object's own, and the copied text
            // is not shortened to it. Change events fire even when nothing changed.
            _value = other._value;
            fireChangedEvents();
            return true;
        }

        /// <summary>
        /// Создает объект редактора
        /// </summary>
        public override clsPropertyEditorElement CreatePropertyEditor()
        {
            ctlTxtBoxParam editor = new ctlTxtBoxParam(this);
            // Stops the user typing past the limit in the editor.
            editor.TextBox.MaxLength = _maxLength;
            // Each call registers one more editor in _assignedControls.
            _assignedControls.Add(editor);
            return editor;
        }

        /// <summary>
        /// Свойство для получения значения от/в UI
        /// </summary>
        public override string XmlValue
        {
            get { return this.StrValue; }
        }

        /// <summary>
        /// Свойство для получения значения от/в UI
        /// </summary>
        public override string StrValue
        {
            get { return this.Value; }
            set { this.Value = value; }
        }

        //Документация - в базовом классе
        public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            int Vers = _serializeVers;
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref Vers);
            // Only version and text are stored. maxLength and the multiline flag come from the XML
            // definition, not from saved data.
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Value", ref _value);
            return true;
        }

        /// <summary>
        /// Свойство для получения/установки значения параметра
        /// </summary>
        public string Value
        {
            get { return _value; }

            set
            {
                if (value != _value)
                {
                    _value = value;

                    // Truncation runs after the inequality check. With maxLength 5, "abcdefg"
                    // stores "abcde" and still fires events.
                    if (_value.Length > _maxLength && _maxLength >= 0) _value = _value.Substring(0, _maxLength);

                    fireChangedEvents();
                }
            }
        }
    }
}
