/*
 * An empty base type that registers its subclasses with XmlSerializer. Each subclass wraps one
 * point, written under an FXPoint3_32f or Orientation3D element.
 */
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [XmlInclude(typeof(ValuePoint3D))]
    [XmlInclude(typeof(ValueKeyOrientation3D))]
    public class Value
    {
    }

    public class ValuePoint3D : Value
    {
        [XmlElement("FXPoint3_32f")]
        public FXPoint3_32f point = new FXPoint3_32f();
    }

    public class ValueKeyOrientation3D : Value
    {
        [XmlElement("Orientation3D")]
        public Orientation3D point = new Orientation3D();
    }
}
