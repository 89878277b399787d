using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using SegPlan.Data;
using SegPlan.Resources;

namespace SegPlan.Document
{
	/// <summary>
	/// An Enumerator to enumerate the segmentation plan elements.
	/// </summary>
	public class clsSegElementEnum
	{
		private readonly IEnumerator _enum;

		public clsSegElementEnum(DictionaryBase DictBase) 
		{
			_enum = DictBase.GetEnumerator();
		}

		public bool MoveNext()
		{
			return _enum.MoveNext();
		}


		public clsSegElement Current
		{
			get { return (clsSegElement)((DictionaryEntry)_enum.Current).Value; }
		}

		public void Reset()
		{
			_enum.Reset();
		}
	}

	/// <summary>
	/// This collection manages all elements in a segmentation plan. It also holds 
	/// the shadow collection, which is a snapshot of the whole SegPlan, where 
	/// changes to any element is noticed immediatly.
	/// </summary>
	public class clsSegElements : DictionaryBase, ISerializable
	{
		private const int _serializeVers = 0;

		private readonly SegElementChangeDelegate _event;
		private readonly clsSegElementsShadow _shadow;
		
		/// <summary>
		/// Create a hole new map
		/// </summary>
		public clsSegElements()
		{
			_shadow = new clsSegElementsShadow();
			_event = new SegElementChangeDelegate(onElementChange);
		}

		/// <summary>
		/// Create a new map as a copy of another one
		/// It also will create a new shadow map.
		/// </summary>
		/// <param name="ToCopy"></param>
		public clsSegElements(clsSegElements ToCopy) 
		{
			_shadow = new clsSegElementsShadow();
			_event = new SegElementChangeDelegate(onElementChange);

			foreach(clsSegElement Element in ToCopy)
			{
				Add(Element);		
				_shadow.Add(Element);
			}
		}

		/// <summary>
		/// This event will be fired, any time, something in the map is changed.
		/// </summary>
		public event SegElementChangeDelegate OnElementChange;

		/// <summary>
		/// Open the Shadow Map. This should be locked all the time, were you want
		/// to modify the configuration and want to get an indication about the impact.
		/// </summary>
		public clsSegElementsShadow Shadow
		{
			get { return _shadow; }
		}




		/// <summary>
		/// To add a new element to the map.
		/// </summary>
		/// <param name="Element"></param>
		public void Add(clsSegElement Element)
		{
			// An empty key gets the first free "T" plus three hex digits, counting down from
			// Count+1; with Count+1 slots at least one is free.
			if (Element.Key.Length == 0)
			{
				int j;
				for(j = Dictionary.Count+1; j > 0; j--)
				{
					string sKey = "T" + j.ToString("X3");
					if (!Dictionary.Contains(sKey))
					{
						Element.Key = sKey;
						break;
					}
				}
			}

			string key = Element.Key;
			// An empty Tag parameter takes the element key, so every new device has a visible tag.
			if (Element.Device.InstanceDescription.Contains("Tag"))
			{
				clsStdParameter Tag = Element.Device.InstanceDescription["Tag"];
				if (Tag.StrValue.Length == 0)
					Tag.StrValue = key;
			}

			try 
			{
				Dictionary.Add( Element.Key, Element);
				// The handler is attached only after a successful Dictionary.Add, so a duplicate
				// key leaves no subscription behind.
				Element.OnElementChange += _event;

				fireSegElementChange(Element, enumElementChangeType.ecCreated);
				
				return;
			}
			catch(Exception e) {
				// Duplicate keys end here; only the message is kept, the inner exception is lost.
				throw new Exception(e.Message);
			}
		}


		/// <summary>
		/// Returns an element by key.
		/// </summary>
		public clsSegElement this[string key] 
		{
			get { return (clsSegElement)Dictionary[key];}
		}

		/// <summary>
		/// Remove an element by key.
		/// </summary>
		public void Remove(string key) 
		{
			clsSegElement Element = this[key];
			Remove(Element);
		}

		/// <summary>
		/// Remove an element.
		/// </summary>
		public void Remove(clsSegElement Element) 
		{
			if (Element != null)
			{
				// Removed before relinking, so the CorrectLinkInformation pass below already
				// treats this key as missing.
				Dictionary.Remove(Element.Key);
				
				// If this element has a input connection, remove all children.
				if (Contains(Element.InputKey))
					DisconnectChildElement(Element.InputKey, Element.Key, Element.OutputKey);
			}

            // Correct all link information
		    CorrectLinkInformation();

    		// Notify everybody
			if (Element != null)
			{
    			// The handler is detached only after the deleted event, so the shadow copy still
    			// drops this element.
    			fireSegElementChange(Element, enumElementChangeType.ecDeleted);
	    		Element.OnElementChange -= _event;
			}
		}


		/// <summary>
		/// Return true, if given key is in the map.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Contains(string key) 
		{
			return Dictionary.Contains(key);
		}


		/// <summary>
		/// Get an enumerator.
		/// </summary>
		/// <returns></returns>
		public clsSegElementEnum GetEnumerator() 
		{
			return new clsSegElementEnum(this);
		}


		/// <summary>
		/// Prepare segplan to deletion.
		/// </summary>
		public void PrepareDelete()
		{
			foreach (clsSegElement Element in this)
			{
				Element.OnElementChange -= _event;
				Element.PrepareDelete();
			}

			Clear();
			_shadow.PrepareDelete();
			_shadow.Clear();
		}

		/// <summary>
		/// In rootKey, whichever slot points at childKey (output first, else the first matching
		/// spur) is set to replaceKey, and the replacement gets rootKey as input. A missing rootKey
		/// throws.
		/// </summary>
		public void DisconnectChildElement(string rootKey, string childKey, string replaceKey)
		{
			clsSegElement elementRoot = this[rootKey];
            clsSegElement elementReplace = this[replaceKey];

			if (elementRoot.OutputKey == childKey)
			{
				elementRoot.OutputKey = replaceKey;
				if (elementReplace != null)
				{
					elementReplace.InputKey = rootKey;
					fireSegElementChange(elementReplace, enumElementChangeType.ecConnectionChange);
				}
				fireSegElementChange(elementRoot, enumElementChangeType.ecConnectionChange);
			}
			else
			{
				for (int i = 0; i < elementRoot.SpurKeysCount; i++)
				{
					if (elementRoot.GetSpurKey(i) == childKey)
					{
						elementRoot.SetSpurKey(i, replaceKey);
						if (elementReplace != null)
						{
							elementReplace.InputKey = rootKey;
							fireSegElementChange(elementReplace, enumElementChangeType.ecConnectionChange);
						}
						fireSegElementChange(elementRoot, enumElementChangeType.ecConnectionChange);
						return;
					}
				}
			}
		}

		#region private stuff

		/// <summary>
		/// This event handler will be called any time an element will changed.
		/// The change is transfered to the shadow map and all event clients.
		/// </summary>
		/// <param name="Element"></param>
		/// <param name="type"></param>
		private void onElementChange(clsSegElement Element, enumElementChangeType type)
		{
			// Update Shadow Map
			if (type == enumElementChangeType.ecDeleted)
			{
				// Every change, including deletes, goes to the shadow before outside listeners, so
				// listeners always see an updated shadow.
				_shadow.Remove(Element.Key);
			}
			else
			{
				_shadow.UpdateElement(Element);
			}
			if (OnElementChange != null) OnElementChange(Element, type);
		}

		/// <summary>
		/// This method will fire the OnElementChange event.
		/// </summary>
		/// <param name="Element"></param>
		/// <param name="type"></param>
		private void fireSegElementChange(clsSegElement Element, enumElementChangeType type)
		{
			Element.FireSegElementChange(type);
		}


  
		/// <summary>
		/// Should be called after removing an element from the dictionary.
		/// This will look up to find elements pointing to a removed one.
		/// </summary>
		private void CorrectLinkInformation()
		{
			// Clears every input, output or spur key that points at a missing element and fires
			// one change per affected element.
			foreach(clsSegElement Element in this)
			{
				bool hasChanged = false;
				if (Element.InputKey.Length > 0 && !Contains(Element.InputKey))
				{
					hasChanged = true;
					Element.InputKey = "";
				}
				if (Element.OutputKey.Length > 0 && !Contains(Element.OutputKey))
				{
					hasChanged = true;
					Element.OutputKey = "";
				}
				for (int i=0; i < Element.SpurKeysCount; i++)
				{
					string sKey = Element.GetSpurKey(i);
					if (sKey.Length > 0 && !Contains(sKey))
					{
						hasChanged = true;
						Element.SetSpurKey(i, "");
					}
				}
				if (hasChanged)
					fireSegElementChange(Element, enumElementChangeType.ecConnectionChange);
			}
		}
		#endregion

		#region ISerializable Members

		public bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
		{
			int Ver = _serializeVers;
			bool MissingDevice = false;

			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref Ver);
			if (bWrite)
			{
				// Write Content to XML File
				foreach(clsSegElement Element in this)
				{
					clsSerialize.SerializeElement(bWrite, xDoc, XElement, Element.Key, Element);
				}
			}
			else
			{
				// Read Content from the XML File
				foreach(clsSegElement Element in this)
					Element.OnElementChange -= _event;
				Clear();
				_shadow.Clear();
				
				// Loop over all Child Nodes and Read Element for each child node
				foreach(XmlNode XNode in XElement.ChildNodes)
				{
					// Elements are looked up by the XML node name; after Clear this always yields
					// a new element.
					clsSegElement newElement = this[XNode.Name];
					if (newElement == null)
						newElement = new clsSegElement();

					try 
					{
						// Read errors are swallowed; a failed element shows up only as a null
						// Device below.
						clsSerialize.SerializeElement(bWrite, xDoc, XElement, XNode.Name, newElement);
					}
					catch
					{
					}

					// Elements without a device are dropped and reported once after the loop in
					// one message box.
					if (newElement.Device == null)
					{
						if (Contains(newElement.Key))
							Remove(newElement);
						MissingDevice = true;
					}
					else
					{
						if (!Contains(newElement.Key))
							Add(newElement);
					}
				}
				if (MissingDevice)
					MessageBox.Show(Strings.Error_DeviceNotLoaded, 
						clsGlobals.GetProductName(),
						MessageBoxButtons.OK,
						MessageBoxIcon.Asterisk);

				// Make Shadow Map valid and strip off all Missing Links
				foreach(clsSegElement Element in this)
				{
					// Links to dropped elements are cleared silently here, without change events,
					// and only then the shadow is updated.
					if (Element.InputKey.Length > 0 && !Contains(Element.InputKey))
						Element.InputKey = "";

					if (Element.OutputKey.Length > 0 && !Contains(Element.OutputKey))
						Element.OutputKey = "";

					for (int i=0; i < Element.SpurKeysCount; i++)
					{
						string sKey = Element.GetSpurKey(i);
						if (sKey.Length > 0 && !Contains(sKey))
							Element.SetSpurKey(i, "");
					}

					// Update Shadow Map
					_shadow.UpdateElement(Element);
				}
			}

			return true;
		}

		#endregion
	}
}
