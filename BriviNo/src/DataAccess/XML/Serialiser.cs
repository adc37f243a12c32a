/*
 * Turns an object into an XmlDocument by serializing it to text and parsing that text. It also
 * reads a typed object back from an XML file; both readers and writers are disposed before
 * returning.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace BriviNo.DataAccess.XML
{
    /// <summary>
    /// Converts objects to and from XML through XmlSerializer, using the object's runtime type.
    /// </summary>
    public static class Serialiser
    {
        public static XmlDocument ToXML(object _Object)
        {
            XmlDocument doc = new XmlDocument();
            using( StringWriter writer = new StringWriter() )
            {
                // Serializes by the runtime type, so a derived object keeps its own members. A
                // null object throws here on GetType.
                new XmlSerializer( _Object.GetType() ).Serialize( writer, _Object );
                doc.LoadXml( writer.ToString() );
            }
            return doc;
        }

        public static T FromXml<T>(string _Path)
        {
            using( XmlReader reader = XmlReader.Create( _Path ) )
            {
                return (T)new XmlSerializer( typeof( T ) ).Deserialize( reader );
            }
        }
    }
}
