/*
 * Keyed store of clsSegElement objects guarded by one Mutex, so its Add, Remove, UpdateElement,
 * indexer, Contains and GetKeys each run under that lock. With CreateCopies true, the default, it
 * stores copies of the given elements; otherwise it stores the elements themselves. Each Add,
 * Remove and UpdateElement sets Changed, which stays true until a caller clears it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;

using SegPlan.Data;

namespace SegPlan.Document
{
	/// <summary>
	/// Summary description for clsSegElementsShadow.
	/// </summary>
	public class clsSegElementsShadow : DictionaryBase
	{
		#region Variables, construction, init, etc..
		private readonly System.Threading.Mutex _mutex;
		private bool _changed= false;
		private bool _createCopies= true;

		public clsSegElementsShadow()
		{
			_mutex= new Mutex();
		}

		public clsSegElementsShadow(clsSegElementsShadow ToCopy):this()
		{
			// Add takes the same mutex again inside this lock; a Mutex is re-entrant for its
			// owning thread, so this does not block, and with the default CreateCopies each
			// element is copied again.
			_mutex.WaitOne();

			foreach (DictionaryEntry d in ToCopy)
				Add((clsSegElement)d.Value);

			_mutex.ReleaseMutex();
		}
		#endregion

		public bool Changed
		{
			get	{	return _changed;	}
			set	{	_changed = value;	}
		}


		public bool CreateCopies
		{
			get	{	return _createCopies;	}
			set {	_createCopies = value;	}
		}



		public void Add(clsSegElement Element)
		{
			_mutex.WaitOne();
			// Changed is set before validation, so a rejected element still marks the shadow as
			// changed.
			_changed = true;

			if (Element.Key.Length == 0)
			{
				_mutex.ReleaseMutex();
				throw(new Exception("To insert an element into the segment elements shadow, the element must have a key."));
			}

			try
			{
				clsSegElement f;

				if (_createCopies)
					f = new clsSegElement(Element);
				else
					f = Element;

				// Dictionary.Add throws on a duplicate key; that failure is rethrown as the
				// exception below after the lock is released.
				this.Dictionary.Add(Element.Key, f);
			}
			catch
			{
				_mutex.ReleaseMutex();
				throw(new Exception("Element key \"" + Element.Key + "\" already exists in dictionary!"));
			}

			_mutex.ReleaseMutex();
		}

		public clsSegElement this[string key]
		{
			get
			{
				_mutex.WaitOne();
				// A missing key yields null, because the Hashtable behind DictionaryBase returns
				// null for unknown keys.
				clsSegElement f = (clsSegElement)this.Dictionary[key];
				_mutex.ReleaseMutex();

				return f;
			}
		}

		public void Remove(string key) 
		{
			_mutex.WaitOne();
			_changed = true;

			try
			{
				this.Dictionary.Remove(key);
			}
			finally
			{
				_mutex.ReleaseMutex();
			}
		}

		public void Remove(clsSegElement Element)
		{
			Remove(Element.Key);
		}

		public void UpdateElement(clsSegElement Element)
		{
			_mutex.WaitOne();
			_changed = true;

			if (Element.Key.Length == 0)
			{
				_mutex.ReleaseMutex();
				throw(new Exception("To insert an element into the segment elements shadow, the element must have a key."));
			}

			// Remove followed by Add makes this an upsert: an unknown key is simply added.
			if (this.Dictionary.Contains(Element.Key))
				this.Dictionary.Remove(Element.Key);

			clsSegElement f;

			if (_createCopies)
				f = new clsSegElement(Element);
			else
				f = Element;
			
			this.Dictionary.Add(Element.Key, f);

			_mutex.ReleaseMutex();
		}

		public bool Contains(string key)
		{
			_mutex.WaitOne();
			bool ret = Dictionary.Contains(key);
			_mutex.ReleaseMutex();

			return ret;
		}

		public clsStrings GetKeys()
		{
			clsStrings keys = new clsStrings();

			_mutex.WaitOne();

			foreach (DictionaryEntry d in this.Dictionary)
				keys.Add((string)d.Key);

			_mutex.ReleaseMutex();

			return keys;
		}

		public void PrepareDelete()
		{
			// Without copies the elements belong to the callers, so they are left untouched.
			if (_createCopies)
				foreach (DictionaryEntry d in this.Dictionary)
					((clsSegElement)d.Value).PrepareDelete();
		}

	}
}
