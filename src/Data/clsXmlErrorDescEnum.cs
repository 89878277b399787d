/*
 * Steps through a DictionaryBase's values typed as clsXmlErrorDesc instead of DictionaryEntry, by
 * delegating each call to the dictionary's own enumerator.
 */
using System.Collections;

namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for clsXmlErrorDescEnum.
	/// </summary>
	public class clsXmlErrorDescEnum
	{
		# region Members
		private readonly IEnumerator _enum;
		# endregion
		# region Constructors

		public clsXmlErrorDescEnum(DictionaryBase DictBase)
		{
			_enum = DictBase.GetEnumerator();
		}
		# endregion
		#region Methods
		public bool MoveNext()
		{
			return _enum.MoveNext();
		}
		# endregion
		#region Properties

		public clsXmlErrorDesc Current
		{
			// A value of any other type throws InvalidCastException here.
			get {return((clsXmlErrorDesc)((DictionaryEntry)_enum.Current).Value);}
		}
		# endregion
		# region Operations

		public void Reset()
		{
			_enum.Reset();
		}
		# endregion
	}
}
