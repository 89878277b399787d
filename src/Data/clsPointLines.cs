#region using directives

using System;
using System.Collections ;
using global::System.Xml;

#endregion

namespace SegPlan.Data
{
	/// <summary>
	/// Liste von PointLines
	/// </summary>
	public class clsPointLines: CollectionBase, ISerializable
	{
        /// <summary>
        /// Written as the "Ver" attribute of the element.
        /// </summary>
        private const int _serializeVers = 0;
		
		public clsPointLines()
		{
		}

		/// <summary>
		/// Fills the list with numEl default lines; zero or a negative count leaves it empty.
		/// </summary>
		public clsPointLines(int numEl)
		{
			for (int i = 0; i < numEl; i++)
			{
				this.Add(new clsPointLine());
			}
		}

		/// <summary>
		/// Copies references only, so both lists then share the same clsPointLine objects.
		/// </summary>
		public clsPointLines(clsPointLines Obj)
		{
			foreach (clsPointLine oneLine in Obj)
			{
				this.Add(oneLine);
			}
		}

		/// <summary>
		/// Fuegt eine PointLine zur Liste hinzu.
		/// </summary>
		/// <param name="value">Die hinzuzufuegende Pointline</param>
		/// <returns>Die hinzugefuegte Pointline</returns>
		public clsPointLine Add(clsPointLine value)
		{
			List.Add(value);
			return(value);
		}

		/// <summary>
		/// Fuegt mehrere PointLines zur Liste hinzu.
		/// </summary>
		/// <param name="values">Die hinzuzufuegenden PointLines</param>
		public void AddRange(clsPointLine[] values)
		{
			foreach (clsPointLine plLine in values)
			{
				this.Add(plLine);
			}
		}

		/// <summary>
		/// Entfernt eine bestimmte PointLine aus der Liste.
		/// </summary>
		/// <param name="value">Die zu entfernende PointLine</param>
		public void Remove(clsPointLine value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Fuegt eine PointLine an einem bestimmten Index ein.
		/// </summary>
		/// <param name="index">Der Index</param>
		/// <param name="value">Die PointLine</param>
		public void Insert(int index, clsPointLine value)
		{
			List.Insert(index, value);
		} 

		/// <summary>
		/// Ueberprueft, ob die Liste einen bestimmte PointLine enthaelt.
		/// </summary>
		/// <param name="value">Die zu ueberpruefende PointLine</param>
		/// <returns>Wahr, wenn die PointLine enthalten ist</returns>
		public bool Contains(clsPointLine value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Die PointLine an einem bestimmte Index.
		/// </summary>
		public clsPointLine this[int index]
		{
			get {return((clsPointLine) List[index]);}
			set {List[index] = value;}
		}

		/// <summary>
		/// Gibt den Index einer bestimmten PointLine in der CollectionList an.
		/// </summary>
		/// <param name="value">Die gesuchte PointLine</param>
		/// <returns>Der Index der gesuchten PointLine</returns>
		public Int32 IndexOf(clsPointLine value)
		{
			return(List.IndexOf(value));
		}

		#region ISerializable Member

		/// <summary>
		/// The version attribute is written on save and read on load, but the read value is not
		/// used.
		/// </summary>
		public bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
		{
			int version = _serializeVers;
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref version);

			if (bWrite)
			{	// Saving
				for (int i = 0; i < this.Count; i++)
				{
				    // Elements are named "Line0", "Line1" and so on, so a list of three writes
				    // Line0 to Line2.
				    clsSerialize.SerializeElement(true, xDoc, XElement, "Line" + i.ToString(), this[i] as ISerializable);
				}
			}
			else
			{	// Reading
				// Reading replaces the whole content: every child node of XElement becomes one new
				// line, in document order, whatever its name.
				this.Clear();
				foreach(XmlNode xNode in XElement.ChildNodes)
				{
					clsPointLine thePL = new clsPointLine();
					// Each child is located again by its name, so two children with the same name
					// may both resolve to the first one.
					clsSerialize.SerializeElement(false, xDoc, XElement, xNode.Name, thePL);
					this.Add(thePL);
				}
			}
			return(true);
		}

		#endregion
	} // end of class 'clsPointLines'
} // end of namespace
