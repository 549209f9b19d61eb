/*
 * Lets a System.Drawing image be stored inside XML: WriteXml saves it as PNG and writes it
 * base64-encoded as one string element, and ReadXml decodes that string back into an Image. Every
 * assignment through MyImage, including the one ReadXml makes, calls the change callback given to
 * the constructor. A separate constructor carries a dictionary of named byte blocks, which Images
 * exposes only while its validity check passes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace TORBENIX.Projects
{
    [Serializable]
    public class CustomImage : IXmlSerializable
    {
        private Image _image;

        private readonly Action _onChange;
        private readonly CustomDictionary<string, byte[]> _images;
        private readonly Func<bool> _isValid;

        public CustomImage()
        {
        }

        /// <summary>An image that reports each change of it.</summary>
        public CustomImage(Action onChange)
        {
            this._onChange = onChange;
        }

        /// <summary>An image made of named data blocks, valid while isValid says so.</summary>
        public CustomImage(CustomDictionary<string, byte[]> images, Func<bool> isValid)
        {
            this._images = images;
            this._isValid = isValid;
        }

        /// <summary>The named data blocks of the image (null for a plain image).</summary>
        public CustomDictionary<string, byte[]> Images
        {
            // isValid is asked again on each read; with no check set, the stored dictionary is
            // returned as is, which is null for the first two constructors.
            get { return (this._isValid == null || this._isValid()) ? this._images : null; }
        }

        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(string));
            if (this._image != null)
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    this._image.Save(memoryStream, ImageFormat.Png);
                    byte[] bytes = memoryStream.ToArray();
                    memoryStream.Dispose();
                    string base64 = Convert.ToBase64String(bytes);
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><string></string>");
                    // InnerText of this document is just the base64 text, so the element written
                    // below is an ordinary string element.
                    xmlDocument.DocumentElement.AppendChild(xmlDocument.CreateCDataSection(base64));
                    XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
                    xmlSerializerNamespaces.Add("", "");
                    xmlSerializer.Serialize(writer, xmlDocument.InnerText, xmlSerializerNamespaces);
                    return;
                }
            }
            XmlSerializerNamespaces xmlSerializerNamespaces2 = new XmlSerializerNamespaces();
            xmlSerializerNamespaces2.Add("", "");
            // A missing image is written as an empty string element, which ReadXml reads back as
            // no image.
            xmlSerializer.Serialize(writer, "", xmlSerializerNamespaces2);
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(string));
            reader.ReadStartElement();
            string text = (string)xmlSerializer.Deserialize(reader);
            reader.ReadEndElement();
            // Empty text leaves MyImage unchanged and does not call the callback.
            if (!string.IsNullOrEmpty(text))
            {
                byte[] data = Convert.FromBase64String(text);
                // Assigns through MyImage so onChange also fires on load. GDI+ needs the source
                // stream open for the image's whole lifetime, so the stream is not disposed here.
                this.MyImage = Image.FromStream(new MemoryStream(data));
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public Image MyImage
        {
            get
            {
                return this._image;
            }
            set
            {
                this._image = value;
                if (this._onChange != null)
                    this._onChange();
            }
        }

        public byte[] Decode(string str)
        {
            byte[] result;
            try
            {
                result = System.Convert.FromBase64String(str);
            }
            catch (Exception exception)
            {
                // Wraps the FormatException, or ArgumentNullException for null input, keeping it
                // as inner exception; the new message is error directly followed by the inner
                // message.
                throw new Exception("error" + exception.Message, exception);
            }
            return result;
        }
    }
}
