/*
 * A fixed XML property with Type 1, whose default and static values are each a bool element
 * holding the int 1. Nothing shown here changes them.
 */
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [System.Serializable]
    public class ScaleLinked
    {
        [XmlAttribute]
        public int Spatial;

        [XmlAttribute]
        public int Type = 1;

        public XmlBool Default = new XmlBool();
        public XmlBool Static = new XmlBool();

        public ScaleLinked()
        {

        }
    }

    [System.Serializable]
    public class XmlBool
    {
        [XmlElement("bool")]
        public int xmlBool = 1;
    }
}
