/*
 * clsGraphicInfos stores clsGraphicInfo items in a DictionaryBase, keyed by each item's Key. Its
 * GetEnumerator returns a clsGraphicInfosEnum, which wraps the dictionary's enumerator so that
 * Current yields the stored clsGraphicInfo rather than a DictionaryEntry.
 */
using System.Collections;

namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for clsGraphicInfosEnum.
	/// </summary>
	///
	public class clsGraphicInfosEnum
	{
		# region Members
		private readonly IEnumerator _enum;
		# endregion

		# region Constructors
		public clsGraphicInfosEnum(DictionaryBase DictBase)
		{
  			_enum = DictBase.GetEnumerator();
		}
		#endregion

		#region Methods
		public bool MoveNext()
		{
  			return _enum.MoveNext();
		}
		#endregion

		#region Properties
		public clsGraphicInfo Current
		{
			// Reading this before the first MoveNext, or after MoveNext has returned false, throws
			// InvalidOperationException from the underlying enumerator.
			get {return((clsGraphicInfo)((DictionaryEntry)_enum.Current).Value);}
		}
		#endregion

		#region Operations
		public void Reset()
		{
  			_enum.Reset();
		}
		# endregion
	}

	/// <summary>
	/// Summary description for clsGraphicInfos.
	/// </summary>
	/// 
	public class clsGraphicInfos:DictionaryBase
	{
		#region Methods
		public void Add(clsGraphicInfo GraphicInfo)
		{
			// A second item with an existing Key throws ArgumentException, and a null Key throws
			// ArgumentNullException.
			Dictionary.Add(GraphicInfo.Key,GraphicInfo);
		}
		#endregion

		#region Properties
		public clsGraphicInfo this[string Name]
		{  
			// A name that is not stored yields null instead of throwing.
			get {return(Dictionary[Name]) as clsGraphicInfo;}
		}
		#endregion

		#region Operations
		public clsGraphicInfosEnum GetEnumerator() 
		{
			return new clsGraphicInfosEnum(this);
		}
		#endregion
	}
}
