using System;
using System.Xml;
using SegPlan.Controls;

namespace SegPlan.Data
{
	/// <summary>
	/// Класс описывает параметр, хранящий целые значения (long);
	/// </summary>
	public sealed class clsParamLong: clsStdParameter
	{
		private const int _serializeVers = 0;

        private long _value;
        private long _min, _max;
        /// <summary>
        /// The flags say whether a limit exists. _min and _max are 0 and ignored when their flag is
        /// false.
        /// </summary>
        private bool _bmin, _bmax;

		/// <summary>
		/// Конструктор копии
		/// </summary>
		/// <param name="srcObj">Объект-образец для создания копии</param>
		public clsParamLong(clsParamLong srcObj): base(srcObj)
		{
            _value = srcObj._value;
            _min = srcObj._min;
			_max = srcObj._max;
            _bmin = srcObj._bmin;
            _bmax = srcObj._bmax;
        }

		/// <summary>
		/// Конструктор создает объект из XmlNode
		/// </summary>
		/// <param name="node">XmlNode - параметр</param>
		public clsParamLong(XmlNode node): base(node)
		{
			//Получить значение параметра по умолчанию:
			XmlNode Tmp = node.Attributes.GetNamedItem("value");
            // A missing value attribute gives 0. The default is not clamped to min or max here, so
            // it can lie outside them until set through Value. Non-integer text makes XmlConvert
            // throw.
            _value = Tmp != null ? XmlConvert.ToInt64(Tmp.Value) : 0;

			//Получить минимальное значение:
			Tmp = node.Attributes.GetNamedItem("min");
			if (Tmp != null)
			{
                _min = XmlConvert.ToInt64(Tmp.Value);
                _bmin = true;
            }
            else
            {
                _min = 0;
                _bmin = false;
            }

			Tmp = node.Attributes.GetNamedItem("max");
			if (Tmp != null)
            {
                _max = XmlConvert.ToInt64(Tmp.Value);
                _bmax = true;
            }
            else
            {
                _max = 0;
                _bmax = false;
            }
		}

        /// <summary>
		/// Свойство указывает, к какому типу параметра относится данный объект
		/// </summary>
        protected override enumParameterType Type
		{
            get { return enumParameterType.ptLong; }
		}


		/// <summary>
		/// Функция проверяет порядок пользовательского ввода на корректность
		/// </summary>
        public override bool ValidateUserEntry(string txtValue)
		{
			long value;

			//Проверить формат цифры:
			try
			{
                // Empty, non-numeric or out-of-range text throws and is reported as invalid. A
                // null string converts to 0 and is then range-checked.
                value = Convert.ToInt64(txtValue);
			}
			catch
			{
				return false;
			}

			//Проверить с 'min' и 'max':
            if (_bmin && (value < _min)) return false;

            // Limits are inclusive: with min 1 and max 10, "1" and "10" pass and "11" fails.
            if (_bmax && (value > _max)) return false;

			//Все ОК!
			return true;
		}

		/// <summary>
		/// Свойство для получения/установки значения параметра
		/// </summary>
        public long Value
		{
			get { return _value;	}

			// Only StrValue sets this from outside the class.
			private set
			{
				// The comparison uses the unclamped value, so events fire even if the clamped
				// result equals the old value. Max is applied last, so with min 5 and max 3 the
				// value 4 ends as 3.
				if (value != _value)
				{
					_value = value;

					//Ограничить значением 'min'
                    if (_bmin) _value = Math.Max(_value, _min);

					//Ограничить значением 'max'
                    if (_bmax) _value = Math.Min(_value, _max);

                    fireChangedEvents();
				}
			}
		}

		//Docu in base class
        public override clsStdParameter GetCopy()
		{
            return new clsParamLong(this);
		}

		public override string XmlValue
		{
            // XmlValue uses invariant XmlConvert formatting, while StrValue uses the current
            // culture.
            get { return XmlConvert.ToString(_value); }
		}

        public override string StrValue
        {
            get { return _value.ToString(); }
            // Text that does not convert is dropped silently, and the old value stays.
            set { try { Value = Convert.ToInt64(value); } catch { } }
        }

        public override bool InitializeFromParameter(clsStdParameter param)
        {
            clsParamLong other;

            if (!base.InitializeFromParameter(param))
                return false;

            other = param as clsParamLong;
            if (other == null)
                return false;

            // Unlike the string parameter, this copies the limits as well as the value, and does
            // not clamp.
            _value = other._value;
            _min = other._min;
            _max = other._max;
            _bmin = other._bmin;
            _bmax = other._bmax;
            fireChangedEvents();
            return true;
        }

		//Документация - в базовом классе
		public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
		{
			int Vers = _serializeVers;
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref Vers);
			// Limits are not saved; only version and value are.
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Value", ref _value);
			return true;
		}
        
	}
}
