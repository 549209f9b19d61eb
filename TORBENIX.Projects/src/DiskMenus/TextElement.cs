/*
 * Holds a disk-menu text element's text and styling, and caches its rendered WriteableBitmap.
 * Every text and style setter calls FreeImages, which drops the cached bitmap so it never reflects
 * outdated settings. Clone builds an unattached copy with the same geometry and style. ReadXml and
 * WriteXml store the fields as a fixed sequence of XML elements after the base Element's data.
 * Reading goes by position, so both methods must keep the same order.
 */
using System;
using System.Windows;
using System.Drawing;
using System.Windows.Media;
using TORBENIX.Projects.DiskMenus.Utilities;
using System.Xml;
using TORBENIX;
using System.ComponentModel;
using OBTARIX.Gui;
using TORBENIX.Resources;
using System.Windows.Media.Imaging;
using HS.Render;
using GuiBasics.Render.WriteableBitmaps;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;


namespace TORBENIX.Projects.DiskMenus
{
    using Color = System.Windows.Media.Color; // TORBENIX.Projects.Color would hide the alias above
    /// <summary>
    /// Makes Text the property a property grid selects first for this type.
    /// </summary>
    [DefaultProperty("Text")]
    public class TextElement : Element
    {
        #region Konstruktoren und Zerstörer
        /// <summary>
        /// Clone uses this constructor, so the element is created without a DiskMenu.
        /// </summary>
        public TextElement()
        {
        }

        /// <summary>
        /// Passes the owning menu to the Element base constructor.
        /// </summary>
        public TextElement(DiskMenu menu)
            : base(menu)
        {
        }
        #endregion
        #region Methoden
        /// <summary>
        /// Clears the cached bitmap. RenderedImage then returns null until a new bitmap is assigned
        /// to it.
        /// </summary>
        public override void FreeImages()
        {
            _renderedImage = null;
        }

        public override object Clone()
        {
            // The copy is built with the parameterless constructor, so no DiskMenu is passed on.
            // _renderedImage is not copied, so the copy starts without a cached bitmap.
            TextElement newElement = new TextElement();

            newElement.Location = new Point(Location.X,Location.Y);
            newElement.Size = new Point(Size.X,Size.Y);
            newElement.AbsoluteSize = new Point(AbsoluteSize.X,AbsoluteSize.Y);
            newElement.AbsoluteLocation = new Point(AbsoluteLocation.X,AbsoluteLocation.Y);

            // The name gains a suffix: for example, "Title" becomes "Title - " followed by the
            // localized GEN_Clone string.
            newElement.Name = this.Name+" - "+Localizer.GetString("GEN_Clone");
            // Most fields are set directly. The font values go through their setters, which only
            // clear the copy's image, and that image is still null.
            newElement._text = _text;
            newElement._textColor = _textColor;
            newElement.FontStyle = FontStyle;
            newElement.FontFamily = FontFamily;
            newElement.FontSize = FontSize;
            newElement._backColor = _backColor;
            newElement._invertHightlight = _invertHightlight;
            newElement._shadow = _shadow;
            newElement._onlyHighlight = _onlyHighlight;
            newElement._alignment = _alignment;
            newElement._lineAlignment = _lineAlignment;


            newElement._outlineColor = _outlineColor;
            newElement._shadowColor = _shadowColor;
            newElement._outline = _outline;
            newElement._back = _back;
            return newElement;
        }
        #endregion
        #region Eigenschaften
        /// <summary>
        /// Exposes the cache for reading and assigning. Every style setter resets it to null
        /// through FreeImages.
        /// </summary>
        public WriteableBitmap RenderedImage
        {
            get { return _renderedImage; }
            set { _renderedImage = value; }
        }

        /// <summary>
        /// Changing the text discards the cached bitmap, as every other setter below does.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set 
            { _text = value;
                FreeImages();
            }
        }

        [CustomDisplayName("ATT_CDN_TEXT_COLOR")]
        [CustomDescription("ATT_CD_TEXT_COLOR")]
		[Browsable(true)]
        public Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; FreeImages(); }
        }

        /// <summary>
        /// Font settings release the cached image when changed.
        /// </summary>
        public Int32 FontStyle
        {
            get { return _fontStyle; }
            set { _fontStyle = value; FreeImages(); }
        }

        public String FontFamily
        {
            get { return _fontFamily; }
            set { _fontFamily = value; FreeImages(); }
        }

        public float FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; FreeImages(); }
        }

        [CustomDisplayName("ATT_CDN_BACKGROUND_COLOR")]
        [CustomDescription("ATT_CD_BACKGROUND_COLOR")]
        [Browsable(true)]
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value;FreeImages(); }
        }

        [CustomDisplayName("ATT_CDN_INVERT_HIGHLIGHT")]
        [CustomDescription("ATT_CD_INVERT_HIGHLIGHT")]
        [Browsable(true)]
        public Boolean InvertHighlight
        {
            get { return _invertHightlight; }
            set { _invertHightlight = value; FreeImages(); }
        }

        [CustomDisplayName("ATT_CDN_SHADOW")]
        [CustomDescription("ATT_CD_SHADOW")]
        [Browsable(true)]
        public Boolean Shadow
        {
            get { return _shadow; }
            set { _shadow = value; FreeImages(); }
        }

        /// <summary>
        /// Backed by _onlyHighlight and written to XML as OnlyHighlight.
        /// </summary>
        public bool OnlyHightlight
        {
            get { return _onlyHighlight; }
            set { _onlyHighlight = value; FreeImages(); }
        }

        [CustomDisplayName("ATT_CDN_ALIGNMENT")]
        [CustomDescription("ATT_CD_ALIGNMENT")]
		[Browsable(true)]
        public StringAlignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; FreeImages(); }
        }

        [CustomDisplayName("ATT_CDN_LINEALIGNMENT")]
        [CustomDescription("ATT_CD_LINEALIGNMENT")]
        [Browsable(true)]
        public StringAlignment LineAlignment
        {
            get { return _lineAlignment; }
            set { _lineAlignment = value; FreeImages(); }
        }

        [CustomDisplayName("ATT_CDN_GLOW_COLOR")]
        [CustomDescription("ATT_CD_GLOW_COLOR")]
		[Browsable(true)]
        public Color OutlineColor
        {
            get { return _outlineColor; }
            set { _outlineColor = value; FreeImages(); }
        }

        [CustomDisplayName("ATT_CDN_SHADOW_COLOR")]
        [CustomDescription("ATT_CD_SHADOW_COLOR")]
		[Browsable(true)]
        public Color ShadowColor
        {
            get { return _shadowColor; }
            set { _shadowColor = value; FreeImages(); }
        }

        [CustomDisplayName("ATT_CDN_GLOW")]
        [CustomDescription("ATT_CD_GLOW")]
		[Browsable(true)]
        public Boolean Outline
        {
            get { return _outline; }
            set { _outline = value; FreeImages(); }
        }


        [CustomDisplayName("ATT_CDN_BACK")]
        [CustomDescription("ATT_CD_BACK")]
        [Browsable(true)]
        public Boolean Back
        {
            get { return _back; }
            set { _back = value; FreeImages(); }
        }
        #endregion

        #region Daten

        /// <summary>
        /// Cached rendering. It is null after construction and after any change made through a
        /// property setter.
        /// </summary>
        WriteableBitmap _renderedImage;

        String _text;
        Int32 _fontStyle;
        String _fontFamily;
        float _fontSize;
        Color _textColor;
        Color _backColor;
        Boolean _invertHightlight;
        Boolean _shadow;
        Boolean _onlyHighlight;
        StringAlignment _alignment;
        StringAlignment _lineAlignment;
        Color _outlineColor;
        Color _shadowColor;
        Boolean _outline;
        Boolean _back;

        #endregion



        #region IXmlSerializable Members

        /// <summary>
        /// Calls the base first, then reads one element per field in the order WriteXml writes
        /// them. Element names are not checked, so adding or moving a field needs the same change
        /// in both methods. Values go straight into the fields, bypassing the setters.
        /// </summary>
        public override void ReadXml(System.Xml.XmlReader reader)
        {
            base.ReadXml(reader);

            _text = reader.ReadElementContentAsString();
            // Colors are stored as hex text from ToHex and turned back into a Color by
            // GetColorFromHex.
            _textColor = ColorExtension.GetColorFromHex(reader.ReadElementContentAsString());
            // FontStyle is written as integer text, so it can be read back with
            // ReadElementContentAsInt.
            _fontStyle = reader.ReadElementContentAsInt();

            _fontFamily = reader.ReadElementContentAsString();
            // Parsed with the current culture, just as FontSize.ToString() writes it with the
            // current culture.
            _fontSize = float.Parse(reader.ReadElementContentAsString());

            _backColor = ColorExtension.GetColorFromHex(reader.ReadElementContentAsString());
            // bool.Parse accepts the "True" or "False" text that Boolean.ToString produces in
            // WriteXml.
            _invertHightlight = bool.Parse(reader.ReadElementContentAsString());
            _shadow = bool.Parse(reader.ReadElementContentAsString());
            _onlyHighlight = bool.Parse(reader.ReadElementContentAsString());

            // Enum.Parse maps the member name written by ToString back to its value: for example,
            // "Center" becomes StringAlignment.Center.
            _alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), reader.ReadElementContentAsString());
            _lineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), reader.ReadElementContentAsString());

            _outlineColor = ColorExtension.GetColorFromHex(reader.ReadElementContentAsString());
            _shadowColor = ColorExtension.GetColorFromHex(reader.ReadElementContentAsString());
            _outline = bool.Parse(reader.ReadElementContentAsString());
            _back = bool.Parse(reader.ReadElementContentAsString());

        }

        /// <summary>
        /// Writes the base data first, then one element per field, in exactly the order ReadXml
        /// reads them back.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            base.WriteXml(writer);
            writer.WriteElementString("Text", _text);
            writer.WriteElementString("TextColor", _textColor.ToHex());
            writer.WriteElementString("FontStyle", FontStyle.ToString());
            writer.WriteElementString("FontFamily", FontFamily);
            writer.WriteElementString("FontSize", FontSize.ToString());
            writer.WriteElementString("BackColor", _backColor.ToHex());
            writer.WriteElementString("InvertHighlight", _invertHightlight.ToString());
            writer.WriteElementString("Shadow", _shadow.ToString());
            writer.WriteElementString("OnlyHighlight", _onlyHighlight.ToString());
            writer.WriteElementString("Alignment", _alignment.ToString());
            writer.WriteElementString("LineAlignment", _lineAlignment.ToString());

            writer.WriteElementString("OutlineColor", _outlineColor.ToHex());
            writer.WriteElementString("ShadowColor", _shadowColor.ToHex());
            writer.WriteElementString("Outline", _outline.ToString());
            writer.WriteElementString("Back", _back.ToString());
            
        }

        #endregion
    }
}
