/*
 * Keyframe types for the XML export. Key holds a millisecond Time and a Type attribute that
 * defaults to 1, and each subclass adds its value. The XmlInclude attributes let XmlSerializer
 * write subclass instances stored in List<Key> fields, marking each one with its subclass type.
 */
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [XmlInclude(typeof(KeyOrientation3D))]
    [XmlInclude(typeof(KeyRotation))]
    [XmlInclude(typeof(KeyPoint3D))]
    [XmlInclude(typeof(KeyFloat))]
    public class Key
    {
        [XmlAttribute]
        public int Time;

        [XmlAttribute]
        public int Type = 1;
    }

    public class KeyPoint3D : Key
    {
        public ValuePoint3D Value = new ValuePoint3D();

        public KeyPoint3D()
        {
        }

        /// <summary>
        /// Sets the coordinates on the point created by the field initializer, which runs before
        /// this constructor body.
        /// </summary>
        public KeyPoint3D(float x, float y, float z, int timeMs)
        {
            Value.point.X = x;
            Value.point.Y = y;
            Value.point.Z = z;
            Time = timeMs;
        }
    }

    public class KeyOrientation3D : Key
    {
        public ValueKeyOrientation3D Value = new ValueKeyOrientation3D();

        public KeyOrientation3D()
        {
        }

        /// <summary>
        /// Fills the same kind of value as KeyPoint3D, but wraps the numbers as an Orientation3D
        /// element.
        /// </summary>
        public KeyOrientation3D(float x, float y, float z, int timeMs)
        {
            Value.point.X = x;
            Value.point.Y = y;
            Value.point.Z = z;
            Time = timeMs;
        }
    }

    public class KeyRotation : Key
    {
        /// <summary>
        /// Named Value in XML, so the rotation key writes its payload under the same element name
        /// as the other keys.
        /// </summary>
        [XmlElement("Value")]
        public RotationFloat rotation = new RotationFloat();

        public KeyRotation()
        {
        }

        public KeyRotation(float rot, int timeMs)
        {
            rotation.value = rot;
            Time = timeMs;
        }
    }

    public class KeyFloat : Key
    {
        /// <summary>
        /// Also written under Value, holding a single float element.
        /// </summary>
        [XmlElement("Value")]
        public GeneralFloat generalFloat = new GeneralFloat();

        public KeyFloat()
        {
        }

        public KeyFloat(float f, int timeMs)
        {
            generalFloat.value = f;
            Time = timeMs;
        }
    }
}
