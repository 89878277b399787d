#region using directives

using System;
using System.Collections ;

using SegPlan.Document;

#endregion

namespace SegPlan.Checker
{
     /// <summary>
     /// Liste von Pruefobjekten
     /// </summary>
     public class clsCheckObjs : CollectionBase
     {

		#region Konstruktor

		public clsCheckObjs()
			{
			}

		public clsCheckObjs(clsCheckObjs obj)
		{

			// Copies references only; both lists then hold the same check objects.
			foreach(clsCheckObj aCheck in obj)
				this.Add(aCheck);
		}

		#endregion

          /// <summary>
          /// Fuegt ein Pruefobjekt zur Liste hinzu.
          /// </summary>
          /// <param name="value">Das hinzuzufuegende Pruefobjekt</param>
          /// <returns>Das hinzugefuegte Pruefobjekt</returns>
          public clsCheckObj Add(clsCheckObj value)
          {
               // Null and duplicate entries are accepted; CollectionBase performs no check.
               List.Add(value);
               return(value);
          }


          /// <summary>
          /// Fuegt mehrere Pruefobjekte zur Liste hinzu.
          /// </summary>
          /// <param name="values">Die hinzuzufuegenden Pruefobjekte</param>
          public void AddRange(clsCheckObj[] values)
          {
               foreach (clsCheckObj check in values)
               {
                    this.Add(check);
               }
          }


          /// <summary>
          /// Entfernt ein bestimmtes Pruefobjekt aus der Liste.
          /// </summary>
          /// <param name="value">Das zu entfernende Pruefobjekt</param>
          public void Remove(clsCheckObj value)
          {
               List.Remove(value);
		 }

		/// <summary>
		/// Fuegt ein Pruefobjekt an einem bestimmten Index ein.
		/// </summary>
		/// <param name="index">Der Index</param>
		/// <param name="value">Das Pruefobjekt</param>
		public void Insert(int index, clsCheckObj value)
		{
			List.Insert(index, value);
		} 

		/// <summary>
		/// Ueberprueft, ob die Liste ein bestimmtes Pruefobjekt enthaelt.
		/// </summary>
		/// <param name="value">Das zu ueberpruefende Pruefobjekt</param>
		/// <returns>Wahr, wenn das Pruefobjekt enthalten ist</returns>
		public bool Contains(clsCheckObj value)
		{
			return(List.Contains(value)); 				  
		}
	
		/// <summary>
		/// Das Pruefobjekt an einem bestimmte Index.
		/// </summary>
		public clsCheckObj this[int index]
		{
               get {return((clsCheckObj) List[index]);}
               set {List[index] = value;}
		}

		/// <summary>
          /// Gibt den Index eines bestimmten Pruefobjekts in der CollectionList an.
		/// </summary>
          /// <param name="value">Das gesuchte Pruefobjekt</param>
          /// <returns>Der Index des gesuchten Pruefobjekts</returns>
		public Int32 IndexOf(clsCheckObj value)
		{
               return(List.IndexOf(value));
		}

          /// <summary>
          /// Calls PrepareDelete on every check; the entries stay in the list afterwards.
          /// </summary>
          public void PrepareDelete()
          {
               foreach(clsCheckObj check in this)
               {
                    check.PrepareDelete();
               }
          }

     } // end of class 'clsCheckObjs'
} // end of namespace
