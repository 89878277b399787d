using System;
using System.Collections;
using System.Xml;

namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for clsStrings.
	/// </summary>
	public class clsStrings : CollectionBase, ISerializable
	{
		// version for Serialization
		private const int _serializeVers = 0;
		public clsStrings()
		{}

		/// <summary>
		/// Create clsStrings with specified number of empty Strings.
		/// </summary>
		/// <param name="numEl"></param>
		public clsStrings(int numEl)
		{
			// A numEl of zero or less gives an empty collection.
			for (int i=0; i<numEl; i++)
			{
				this.Add("");
			}
		}

		/// <summary>
		/// Copies the items from the passed object to this.
		/// </summary>
		/// <param name="Obj"></param>
		public clsStrings(clsStrings Obj)
		{
			// Obj must not be null.
			foreach (string Str in Obj)
			{
				Add(Str);
			}
		}

		// methods
		public string Add(string value)
		{
			List.Add(value);
			return value;
		}

		public void AddRange(string[] values)
		{
			foreach (string Str in values)
			{
				this.Add(Str);
			}
		}

		public  void Remove(string value)
		{
			// Removes only the first equal string. Nothing happens if it is absent.
			List.Remove(value);
		}

		public void Insert(int index,string value)
		{
			List.Insert(index,value);
		}

		public bool Contains(string value)
		{
			return(List.Contains(value));
		}

		public string this [int index]
		{
			get
			{
				return(string)List[index];
			}
			set
			{
				List[index]=value;
			}
		}

		public int IndexOf(string value)
		{
			return(List.IndexOf(value));
		}

		// ISerializable members

		public  bool XMLSerialize(bool bWrite,XmlDocument xDoc,XmlElement XElement)
		{
			int iVersion=_serializeVers;
			Data.clsSerialize.SerializeAttribute(bWrite,xDoc,XElement,"Ver",ref iVersion);

			if (bWrite)
			{
				// Each string is written as attribute String0, String1, and so on, on one Strings
				// child element.
				XmlElement settingNode = xDoc.CreateElement("Strings");		
				for (int x = 0; x < this.Count; x++)
				{
					clsSerialize.SerializeAttribute(xDoc,settingNode,"String"+x,
						this[x]);
				}
				XElement.AppendChild(settingNode);
			}
			else
			{
				// cleanup
				this.Clear();

				// find the setting node
				XmlNode settingNode = XElement.SelectSingleNode("Strings");

				// extract the strings
				if (settingNode != null)
				{
					// Takes every attribute of the Strings node in document order and ignores
					// their names. Without that node the list stays empty.
					foreach(XmlNode settingAtt in settingNode.Attributes)
					{
						this.Add(settingAtt.Value);
					}
				}
			}
			return true;
		}

	}
}
