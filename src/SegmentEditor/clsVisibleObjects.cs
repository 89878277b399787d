/*
 * Keeps visible objects in insertion order and, for those with a non-empty Key, in a hashtable for
 * lookup by key. Adding an object subscribes the collection to its change and connect-search
 * events, re-raises them as the collection's own events, and gives the object a reference back to
 * the collection. Removing or clearing undoes these steps and calls PrepareDelete on each object.
 * A separate enumerator walks a DictionaryBase and returns each entry's value as a visible object.
 */
using System.Collections;

namespace SegPlan.SegmentEditor
{
	public class clsVisibleObjectEnum
	{
		readonly IEnumerator _enum;
		public clsVisibleObjectEnum(DictionaryBase DictBase)
		{
			_enum = DictBase.GetEnumerator();
		}
		public bool MoveNext()
		{
			return _enum.MoveNext();
		}
		public clsVisibleObject Current
		{
			get
			{
				// Each entry's value is cast to clsVisibleObject, so a dictionary holding any
				// other value type fails here.
				DictionaryEntry	o = (DictionaryEntry)_enum.Current;
				return (clsVisibleObject)o.Value;
			}
		}
		public void Reset()
		{
			_enum.Reset();
		}
	}
	
	public class clsVisibleObjects : CollectionBase
	{
		/// <summary>
		/// The handlers are created once, so Add and Insert attach the same delegates that Remove
		/// and Clear detach.
		/// </summary>
		readonly EventVisibleObjectChange _evVOChange;
		readonly EventConnectSearcheRequest _evConnectSearcheRequest;
		readonly Hashtable _hash = new Hashtable();
		public clsVisibleObjects()
		{
			_evVOChange = new EventVisibleObjectChange(fireVisibleObjectChange);
			_evConnectSearcheRequest = new EventConnectSearcheRequest(fireConnectSearcheRequest);
		}
		public event EventVisibleObjectChange OnObjectChange;
		public event EventConnectSearcheRequest OnConnectSearchRequest;
		public void Insert(int Index, clsVisibleObject Element) 
		{
			// Hashtable.Add throws on a duplicate key before the list changes, so an element with
			// a duplicate key is never inserted. Elements with an empty key go only into the list
			// and cannot be found by key.
			if(Element.Key.Length>0) _hash.Add((object)Element.Key, Element);
			List.Insert( Index, Element );
			Element.OnObjectChange += _evVOChange;
			Element.OnConnectSearchRequest += _evConnectSearcheRequest;
			Element.SetVOsCollection(this);
		}

		public void Add(clsVisibleObject Element) 
		{
			if(Element.Key.Length>0) _hash.Add((object)Element.Key, Element);
			List.Add(Element);
			Element.OnObjectChange += _evVOChange;
			Element.OnConnectSearchRequest += _evConnectSearcheRequest;
			Element.SetVOsCollection(this);
		}
		public clsVisibleObject this[ string key ] 
		{
			get 
			{
				if(key.Length>0)
					return _hash[key] as clsVisibleObject;
				else
					return null;
			}
		}
		public clsVisibleObject this[ int Index ]  
		{
			get  { return (clsVisibleObject)List[Index]; }
		}
		public void Clear()
		{
			foreach( clsVisibleObject clsVO in this )
			{
				clsVO.SetVOsCollection(null);
				clsVO.PrepareDelete();
				clsVO.OnObjectChange -= _evVOChange;
				clsVO.OnConnectSearchRequest -= _evConnectSearcheRequest;
			}
			_hash.Clear();
			base.Clear();
		}
		public void Remove(string key)
		{
			clsVisibleObject	clsVO = _hash[key] as clsVisibleObject;
			Remove(clsVO);
		}
		/// <summary>
		/// The key entry is removed first. Then only the first list slot holding this same
		/// reference is detached, prepared for deletion and removed. If the element is not in the
		/// list, only its key entry goes.
		/// </summary>
		public void Remove( clsVisibleObject Element )
		{
			if(Element.Key.Length>0) _hash.Remove(Element.Key);
			for(int i=0; i<List.Count; i++)
				if(List[i]==Element)
				{
					Element.SetVOsCollection(null);
					Element.PrepareDelete();
					List.RemoveAt(i);
					Element.OnObjectChange -= _evVOChange;
					Element.OnConnectSearchRequest -= _evConnectSearcheRequest;
					return;
				}
		}
		protected void fireVisibleObjectChange(clsVisibleObject vo, bool bDataChange)
		{
			if(OnObjectChange!=null)
				OnObjectChange(vo, bDataChange);
		}
		protected void fireConnectSearcheRequest(clsVisibleObject vo)
		{
			if(OnConnectSearchRequest!=null)
				OnConnectSearchRequest(vo);
		}
	}
}
