/*
 * A single-angle rotation property. Default and Static are two separate RotationFloat objects, and
 * AddStaticValue sets both to the same number, starting at 0. AddAnimatedValue appends KeyRotation
 * keyframes, each written as one float, in call order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [System.Serializable]
    public class Rotation
    {
        [XmlAttribute]
        public int Type;

        [XmlAttribute]
        public int Spatial;

        public RotationFloat Default = new RotationFloat();

        public RotationFloat Static = new RotationFloat();

        public List<Key> Animation = new List<Key>();

        public Rotation()
        {
            AddStaticValue(0f);
        }

        public void AddStaticValue()
        {
            AddStaticValue(0f);
        }

        public void AddStaticValue(float rot)
        {
            // Default and Static are separate objects, so both have to be set.
            Default.value = rot;
            Static.value = rot;
        }

        public void AddAnimatedValue(float rot, int timeMs)
        {
            KeyRotation keyframe = new KeyRotation(rot, timeMs);
            Animation.Add(keyframe);
        }
    }

    [System.Serializable]
    public class RotationFloat
    {
        [XmlElement("float")]
        public float value;

        public RotationFloat()
        {
        }

        /// <summary>
        /// Unlike the other types here, it has no list; it wraps just one float, written as a float
        /// element.
        /// </summary>
        public RotationFloat(float newValue)
        {
            value = newValue;
        }
    }
}
