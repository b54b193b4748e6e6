using System.IO;
using System.Xml.Serialization;

namespace JaldaLin
{
    public static class XmlTools
    {
        public static T Deserialize<T>(Stream stream)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
