/*
 * An XML-serializable float property with a default value, a static value and a list of keyframes.
 * The constructor sets the default and static values to 0, and AddStaticValue overwrites both
 * together. AddAnimatedValue appends a KeyFloat at the given millisecond time, in call order,
 * without sorting or removing duplicate times.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [System.Serializable]
    public class FloatValue
    {
        [XmlAttribute]
        public int Type;

        [XmlAttribute]
        public int Spatial;

        public GeneralFloat Default = new GeneralFloat();

        public GeneralFloat Static = new GeneralFloat();

        public List<Key> Animation = new List<Key>();

        public FloatValue()
        {
            AddStaticValue(0f);
        }

        public void AddStaticValue()
        {
            AddStaticValue(0f);
        }

        public void AddStaticValue(float value)
        {
            Default.value = value;
            Static.value = value;
        }

        public void AddAnimatedValue(float f, int timeMs)
        {
            KeyFloat keyframe = new KeyFloat(f, timeMs);
            Animation.Add(keyframe);
        }
    }

    [System.Serializable]
    public class GeneralFloat
    {
        /// <summary>
        /// Written as a child element named float rather than as an attribute.
        /// </summary>
        [XmlElement("float")]
        public float value;

        public GeneralFloat()
        {
        }

        public GeneralFloat(float newValue)
        {
            value = newValue;
        }
    }
}
