/*
 * Two static helpers: one lazily streams each element with a given name from an XML source opened
 * by URL, and one reads a JSON string into a data-contract object. The XML reader stays open until
 * enumeration finishes or the enumerator is disposed.
 */
using System.Collections.Generic;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using System.IO;
using System.Xml;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ChristmasQuotes
{
    public class Utilities
    {
        public static IEnumerable<XElement> SimpleStreamAxis(
            string inputUrl, string matchName)
        {
            using (XmlReader reader = XmlReader.Create(inputUrl))
            {
                // MoveToContent lands on the root, and the first Read moves past it, so the root
                // element itself is never matched.
                reader.MoveToContent();
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                        // ReadFrom moves the reader past the element, onto a matching sibling
                        // that directly follows, which this loop then reads too.
                        while (reader.NodeType == XmlNodeType.Element && reader.Name == matchName)
                        {
                            XElement el = XNode.ReadFrom(reader) as XElement;
                            if (el != null)
                                yield return el;
                        }
                }
                reader.Close();
            }
        }
        public static T Deserialize<T>(string jsonString)
        {
            // The bytes are UTF-16; the JSON serializer detects that encoding from the stream.
            using (MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(jsonString)))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
