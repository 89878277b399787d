/*
 * Holds one error definition: its key, its type and its description. The XmlNode constructor reads
 * the errorDefIDKey and errorDefType attributes and builds the description from the same node. Any
 * failure there, including a missing attribute, is rethrown as one generic Exception. The copy
 * constructor makes a new description, while the three-argument constructor keeps the reference it
 * is given.
 */
using System;
using System.Xml;

namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for clsXmlErrorDesc.
	/// </summary>
	public class clsXmlErrorDesc
	{
		protected string _key;
		protected clsXmlDescription _description;
		protected enumErrorType _type= enumErrorType.Error;
		
		public clsXmlErrorDesc(XmlNode ReferenceNode)
		{
			try
			{
				XmlNode att;
				
				// anlegen des ErrorDef-Keys
				att= ReferenceNode.Attributes.GetNamedItem("errorDefIDKey");
				_key= att.Value;

				att= ReferenceNode.Attributes.GetNamedItem("errorDefType");
				// Only Task and Warning match, with exact case; any other value, such as warning
				// in lower case, falls back to Error.
				switch (att.Value)
				{
					case "Task": _type= enumErrorType.Task; break;
					case "Warning": _type= enumErrorType.Warning; break;
					default: _type= enumErrorType.Error; break;
				}

				// Anlegen der Beschreibung
				_description= new clsXmlDescription(ReferenceNode);
			}
			catch
			{
				throw(new Exception("Wrong note for initializing the error information!"));
			}
			
		}

		public clsXmlErrorDesc(clsXmlErrorDesc CObj)
		{
			_key= CObj._key;
			_type= CObj._type;
			_description= new clsXmlDescription(CObj._description);
		}

		public clsXmlErrorDesc(string Key, clsXmlDescription Description, enumErrorType Type)
		{
			_key= Key;
			_description= Description;
			_type= Type;
		}



		public string Key
		{
			get { return _key; }
		}

		public enumErrorType Type
		{
			get { return _type; }
		}

		public clsXmlDescription Description
		{
			get { return _description; }
		}
	}
}
