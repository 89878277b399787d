/*
 * Reads a description's text, help, help key, help document and manufacturer from an XML node.
 * Both XML constructors go through internalCreate, which chooses the description element by the
 * name of the node passed in. A Description node is used directly. A descriptionIDRef node, or any
 * other node's descriptionIDRef attribute, supplies a key that is looked up under Descriptions by
 * descIDKey. A DeviceID node is first followed to its Device entry. The copy constructor only
 * copies the fields and reads no XML.
 */
using System;
using System.Xml;

namespace SegPlan.Data
{
    /// <summary>
    /// description text and help references read from the xml data.
    /// </summary>
    public sealed class clsXmlDescription
    {
        private string _text;
        private string _help;
        private string _helpKey;
        private string _helpDocument;
        private bool _isOk;
        private string _manufacturer;

        /// <summary>
        /// All lookups run against the node's OwnerDocument; use the two-argument constructor when
        /// the Descriptions and Devices lists are in another document.
        /// </summary>
        public clsXmlDescription(XmlNode ReferenceNode)
        {
            internalCreate(ReferenceNode, ReferenceNode.OwnerDocument);
        }

        public clsXmlDescription(XmlNode ReferenceNode, XmlDocument ownerDocument)
        {
            internalCreate(ReferenceNode, ownerDocument);
        }

        /// <summary>
        /// Copies the strings and flag field by field, so the copy can have Text and Help set
        /// without affecting the source.
        /// </summary>
        public clsXmlDescription(clsXmlDescription srcObj)
        {
            _text = srcObj._text;
            _help = srcObj._help;
            _helpDocument = srcObj._helpDocument;
            _helpKey = srcObj._helpKey;
            _isOk = srcObj._isOk;
            _manufacturer = srcObj._manufacturer;
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public string Help
        {
            get { return _help; }
            set { _help = value; }
        }

        public string HelpDocument
        {
            get { return _helpDocument; }
        }

        public string HelpKey
        {
            get { return _helpKey; }
        }

        /// <summary>
        /// returns the manufacturer string.
        /// </summary>
        public string Manufacturer
        {
            get { return _manufacturer; }
        }//Manufacturer

        private void internalCreate(XmlNode ReferenceNode, XmlDocument ownerDocument)
        {
            XmlNode descriptionNode = null;
            XmlNode descNodeIDRef = null;

            if (ReferenceNode.Name == "Description")
            {
                descriptionNode = ReferenceNode;
            }
            else if (ReferenceNode.Name == "descriptionIDRef")
            {
                // The node's own Value is used as the key, so this branch suits an attribute node
                // named descriptionIDRef.
                descNodeIDRef = ReferenceNode;
            }//el if
            else if (ReferenceNode.Name == "DeviceID")
            {
                // A DeviceID node is resolved in two steps: deviceIDRef selects the Device whose
                // deviceIDKey matches, and that Device's descriptionIDRef attribute becomes the
                // key.
                string tmpdeviceIDRef = ReferenceNode.Attributes.GetNamedItem("deviceIDRef").Value;
                // The leading * is the document's root element, so Devices must be a direct child
                // of it; the same holds for Descriptions below.
                string requestStr = string.Format("*/Devices/Device[@deviceIDKey = \"{0}\"]", tmpdeviceIDRef);
                XmlNode tmpDescriptionNode = ownerDocument.SelectSingleNode(requestStr);
                descNodeIDRef = tmpDescriptionNode.Attributes.GetNamedItem("descriptionIDRef");
                if (descNodeIDRef == null)
                {
                    throw new Exception("descriptionIDRef not found: " + ReferenceNode.Name);
                }
            }//el
            else
            {
                descNodeIDRef = ReferenceNode.Attributes.GetNamedItem("descriptionIDRef");
                if (descNodeIDRef == null)
                {
                    throw new Exception("descriptionIDRef not found: " + ReferenceNode.Name);
                }
            }

            // Every branch except Description ends here with a key, and an unknown key throws with
            // the full XPath in the message.
            if (descNodeIDRef != null)
            {
                string requestStr = string.Format("*/Descriptions/Description[@descIDKey = \"{0}\"]", descNodeIDRef.Value);
                descriptionNode = ownerDocument.SelectSingleNode(requestStr);
                if (descriptionNode == null)
                {
                    throw new Exception("Description not found: " + requestStr);
                }
            }

            // Only text is required; help, helpKey, helpDocument and manufacturer become empty
            // strings when the attribute is absent.
            _text = descriptionNode.Attributes.GetNamedItem("text").Value;

            descNodeIDRef = descriptionNode.Attributes.GetNamedItem("help");
            _help = descNodeIDRef != null ? descNodeIDRef.Value : string.Empty;
            descNodeIDRef = descriptionNode.Attributes.GetNamedItem("helpKey");
            _helpKey = descNodeIDRef != null ? descNodeIDRef.Value : string.Empty;
            descNodeIDRef = descriptionNode.Attributes.GetNamedItem("helpDocument");
            _helpDocument = descNodeIDRef != null ? descNodeIDRef.Value : string.Empty;

            _isOk = true;

            descNodeIDRef = descriptionNode.Attributes.GetNamedItem("manufacturer");
            _manufacturer = descNodeIDRef != null ? descNodeIDRef.Value : string.Empty;
        }
    }// class clsXmlDescription
}//namespace SegPlan.Data
