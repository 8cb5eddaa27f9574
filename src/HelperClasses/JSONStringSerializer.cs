/*
 * Turns a JSON string into an instance of the data-contract class T by encoding it as UTF-8 and
 * reading it from an in-memory stream, which is then disposed.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization.Json;

namespace ChristmasQuotes.HelperClasses
{
    public static class JsonStringSerializer
    {
        public static T Deserialize<T>(string strData) where T : class
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            byte[] bytes = Encoding.UTF8.GetBytes(strData);

            MemoryStream stream = new MemoryStream(bytes);

            // The as cast gives null instead of throwing when the object read is not a T.
            T deserializedData = serializer.ReadObject(stream) as T;
            stream.Dispose();

            return deserializedData;
        }
    }
}
