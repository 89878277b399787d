/*
 * An ordered collection of parameters looked up by name, with an XML form in which each parameter
 * is a child element named after it. Reading fills only parameters already present, so the code
 * that builds the collection decides which parameters exist and the XML supplies their values.
 */
using System;
using System.Collections;
using System.Xml;


namespace SegPlan.Data
{
    public sealed class clsParams : CollectionBase, ISerializable
    {
        const int _serializeVers = 0;

        public clsParams()
        {
        }

		/// <summary>
		/// Copies each parameter through GetCopy, while Add(clsParams) puts the same parameter
		/// objects into this list.
		/// </summary>
		public clsParams( clsParams srcObj )
		{
            foreach (clsStdParameter param in srcObj)
                this.Add(param.GetCopy());
		}

		public void Add(clsStdParameter Parameter)
		{
			List.Add(Parameter);
		}

        public void Add(clsParams Params)
        {
            foreach (object par in Params.List)
                this.List.Add(par);
        }


		public bool Contains(string Key)
		{
            foreach (clsStdParameter param in this.List)
                if (param.Name == Key)
                    return true;

            return false;
		}


		/// <summary>
		/// Linear search by Name: with duplicate names the first match wins, and an unknown name
		/// gives null.
		/// </summary>
		public clsStdParameter this[String Name]
		{
			get
			{
                foreach (clsStdParameter param in this.List)
                    if (param.Name == Name)
                        return param;

                return null;
			}
		}

		//------ Interface for Serialization
		public bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
		{
            // Passed by ref so that the same call either writes or reads the Ver attribute,
            // depending on bWrite.
            int iVers = _serializeVers;
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref iVers);

			if (bWrite == true)
            {
                foreach (clsStdParameter param in this)
                {
                    clsSerialize.SerializeElement(true, xDoc, XElement, param.Name, param);
                }
            }
			else
            {
                foreach (XmlNode node in XElement.ChildNodes)
                {
                    // Element names are decoded back to parameter names; an element whose name
                    // matches no existing parameter is ignored.
                    string paramName = XmlConvert.DecodeName(node.Name);
                    clsStdParameter param = this[paramName];
                    if (param != null)
                    {
                        clsSerialize.SerializeElement(false, xDoc, XElement, node.Name, param);
                    }
                }
            }
			return true;
		}
	}
}
