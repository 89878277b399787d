/*
 * Builds the drawing description of one catalog graphic from a "Graphic" XML element. It reads a
 * key, the IDs of the values used as label, data and bitmap switch, a main and an alternative
 * bitmap, a text box adjustment, in, out and spur connector descriptions, and a terminator bitmap
 * with its position. All parsing happens once in the constructor, and the properties hand back
 * what was read. The terminator bitmap is the one exception: when the element defines none, it
 * falls back to a shared global bitmap on first read and keeps it.
 */
using System.Drawing;
using System.Xml;
using System;

namespace SegPlan.Data {
    public class clsGraphicInfo {
        private readonly string _key;
        private readonly string _labelValueID;
        private readonly string _dataValueID;
        private readonly string _alternativeBmpValueID;
        private readonly Bitmap _bitmap;
        private readonly Bitmap _bitmapAlternative;

        private readonly clsTextBoxAdjustment _textBoxAdjustment;
        private readonly clsConnectorDesc _inCon;
        private readonly clsConnectorDesc _outCon;
        private readonly clsConnectorDescs _spurCon;

        private Bitmap _bitmapTerminator;
        /// <summary>
        /// Terminator offset kept when the Terminator element has no Pos child; a Pos with x="4"
        /// y="-2" replaces it with (4, -2).
        /// </summary>
        private readonly Point _ptTerminator = new Point(-9, 0);

        public clsGraphicInfo(XmlNode GraphicNode) {
            // Only an element named exactly "Graphic" is accepted; any other node fails before
            // anything is read.
            if(GraphicNode.Name != "Graphic") {
                throw new Exception("Wrong Node for a Graphic Element!");
            }

            XmlNode tempNode = GraphicNode.Attributes.GetNamedItem("graphicIDKey");
            // graphicIDKey is required: when the attribute is absent, GetNamedItem returns null
            // and reading Value throws.
            _key = tempNode.Value;

            tempNode = GraphicNode.Attributes.GetNamedItem("labelValue");
            if(tempNode != null)
                _labelValueID = tempNode.Value;

            tempNode = GraphicNode.Attributes.GetNamedItem("dataValue");
            if(tempNode != null)
                _dataValueID = tempNode.Value;

            tempNode = GraphicNode.Attributes.GetNamedItem("bmpAlternativeSwitchValue");
            if(tempNode!=null)
                _alternativeBmpValueID = tempNode.Value;

            tempNode = GraphicNode.Attributes.GetNamedItem("bmpIDRef");
            if(tempNode!=null) {
                clsXmlBitmap bmpComp = new clsXmlBitmap(tempNode);
                _bitmap = bmpComp.Bmp;
            }

            tempNode = GraphicNode.Attributes.GetNamedItem("bmpIDRefAlternative");
            if(tempNode != null) {
                clsXmlBitmap bmpComp = new clsXmlBitmap(tempNode);
                _bitmapAlternative = bmpComp.Bmp;
            }
            else {
                // Without its own alternative, the alternative bitmap is the same object as the
                // main one, so AlternativeBmp is null only when bmpIDRef is missing too.
                _bitmapAlternative = _bitmap;
            }

            // the textbox position adjustment for 0°
            _textBoxAdjustment = new clsTextBoxAdjustment(GraphicNode.SelectSingleNode("TextBox"));

            // connectorDescriptions
            XmlNode tempXNode = GraphicNode.SelectSingleNode("In");
            if(tempXNode!=null)
                _inCon = new clsConnectorDesc(tempXNode,0);
            tempXNode = GraphicNode.SelectSingleNode("Out");
            if(tempXNode!=null)
                _outCon = new clsConnectorDesc(tempXNode,0);
            _spurCon = new clsConnectorDescs();
            XmlNodeList tempXNodes = GraphicNode.SelectNodes("Spur");
            if(tempXNodes != null && tempXNodes.Count > 0) {
                for(int i = 0 ; i < tempXNodes.Count ; i++) {
                    // Each spur connector gets its position among the Spur children as index, so
                    // the third Spur element gets 2; with no Spur children the collection stays
                    // empty rather than null.
                    _spurCon.Add(new clsConnectorDesc(tempXNodes[i], i));
                }
            }

            tempXNode = GraphicNode.SelectSingleNode("Terminator");
            if(tempXNode != null) {
                tempNode = tempXNode.Attributes.GetNamedItem("bmpIDRef");
                if(tempNode!=null) {
                    clsXmlBitmap bmpComp = new clsXmlBitmap(tempNode);
                    _bitmapTerminator = bmpComp.Bmp;
                }
                tempXNode = tempXNode.SelectSingleNode("Pos");
                if(tempXNode != null) {
                    // Once Pos exists, both x and y are required and are parsed as integers by
                    // XmlConvert; a missing attribute or non-integer text throws.
                    int xTermPos = XmlConvert.ToInt32(tempXNode.Attributes.GetNamedItem("x").Value);
                    int yTermPos = XmlConvert.ToInt32(tempXNode.Attributes.GetNamedItem("y").Value);
                    _ptTerminator = new Point(xTermPos, yTermPos);
                }
            }

        }

        public string Key {
            get {
                return _key;
            }
        }

        public string LabelValueID {
            get {
                return _labelValueID;
            }
        }

        public string DataValueID {
            get {
                return _dataValueID;
            }
        }

        public string AlternativeBmpValueID {
            get {
                return _alternativeBmpValueID;
            }
        }

        public Bitmap Bitmap {
            get {
                return _bitmap;
            }
        }

        public Bitmap AlternativeBmp {
            get {
                return _bitmapAlternative;
            }
        }

        public clsTextBoxAdjustment TextBoxAdjustment {
            get {
                return _textBoxAdjustment;
            }
        }

        public clsConnectorDesc InCon {
            get {
                return _inCon;
            }
        }

        public clsConnectorDesc OutCon {
            get {
                return _outCon;
            }
        }

        public clsConnectorDescs SpurCon {
            get {
                return _spurCon;
            }
        }

        public Bitmap TerminatorBmp {
            get {
                // When the graphic defines no terminator bitmap, the global one is read on first
                // access and cached in the field, so later reads return that same object even if
                // the global changes.
                return _bitmapTerminator ?? (_bitmapTerminator = clsGlobals.BmpTerminator);
            }
        }

        public Point TerminatorPos {
            get {
                return _ptTerminator;
            }
        }
    }
}
