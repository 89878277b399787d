using System;
using ce = SegPlan.Resources.Strings;

namespace SegPlan.DeviceCatalogEditor
{
	/// <summary>
	/// Summary description for clsDeviceCatalogException.
	/// </summary>
	public class clsDeviceCatalogException : System.Exception
	{
		public clsDeviceCatalogException()
		{
		}

		/// <summary>
		/// Only the message is kept. The inner exception and its stack trace are dropped, and the
		/// parameterless constructor leaves Message null.
		/// </summary>
		public clsDeviceCatalogException(Exception ex)
		{
			_strMessage = ex.Message ; 
		}

		//copy-Ctor to prevent saving this type :-) 
		private clsDeviceCatalogException(clsDeviceCatalogException source)
		{
		}

		public override string Message
		{
			get{return _strMessage;}
		}

		private readonly string _strMessage;
	}
}
