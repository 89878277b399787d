/*
 * Loads an optional bitmap from an XML project document: given either a Bitmap element or an
 * attribute holding a key, it finds the Bitmap element, decodes the base64 text of its MSBitmap
 * value into a Bitmap, and can make one pixel colour transparent. All work happens once, in the
 * constructor. Afterwards Bmp returns the image, or null when no element was found or the type did
 * not name Bitmap, which IsBitmap reports.
 */
using System;
using System.Drawing;
using System.Xml;
using System.IO;

namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for clsXmlBitmap.
	/// </summary>
	public sealed class clsXmlBitmap
	{
		public clsXmlBitmap(XmlNode ReferenceNode)
		{
            internalCreate(ReferenceNode);
		}

		public Bitmap Bmp
		{
            get{return _bitmap;}
		}

		public bool IsBitmap
		{
            get{ return _bitmap != null;}
		}

		/// <summary>
		/// Any other node kind, such as an element not named Bitmap, leaves both locals null, so
		/// nothing is loaded and _bitmap stays null.
		/// </summary>
		private void internalCreate(XmlNode ReferenceNode)
		{
			XmlNode bmpElement = null ;
			XmlNode bmpAttribute = null ;

            if(ReferenceNode.NodeType == XmlNodeType.Element 
                && ReferenceNode.Name == "Bitmap" )
            {
                bmpElement = ReferenceNode ;
            }
            //-----------------------
            if(ReferenceNode.NodeType == XmlNodeType.Attribute)
            {
                bmpAttribute = ReferenceNode ; 
            }
            //-------------------------
			if(bmpAttribute != null)
            {
                string strXPath = String.Format("*/Bitmaps/Bitmap[@bmpIDKey = \"{0}\"]", ReferenceNode.Value);
                bmpElement = ReferenceNode.OwnerDocument.SelectSingleNode(strXPath);
            }
            //----------------------------
			if(bmpElement != null)
			{
                XmlNode TransparentElement = bmpElement.SelectSingleNode("TransparentColor");
				XmlNode MSBitmapElement    = bmpElement.SelectSingleNode("MSBitmap");
                //-------------------------
                string strTyp = MSBitmapElement.Attributes.GetNamedItem("type").Value;
                XmlNode valueElement = MSBitmapElement.SelectSingleNode("value");
                string strValue = valueElement.InnerText;
                //--------------------------------
                byte[] imageBuffer = System.Convert.FromBase64String(strValue);
                MemoryStream mstrm = new MemoryStream(imageBuffer);
                //-------------------------------
                if(strTyp.IndexOf(typeof(Bitmap).ToString()) >= 0)
                {
                    _bitmap = new Bitmap(mstrm);
                    if(TransparentElement != null)
                    {
                        int x = XmlConvert.ToInt32(TransparentElement.Attributes.GetNamedItem("x").Value);
                        int y = XmlConvert.ToInt32(TransparentElement.Attributes.GetNamedItem("y").Value);
                        // The colour found at pixel (x, y) of the loaded image becomes transparent
                        // everywhere it occurs, so the coordinates must lie inside the image.
                        _bitmap.MakeTransparent(_bitmap.GetPixel(x,y));
                    }
                }//test if image is recognized as Bitmap
			}//test if there is a bitmap found 
		
		}//internalCreate
    
        private Bitmap _bitmap = null;
	}//class
}//namespace
