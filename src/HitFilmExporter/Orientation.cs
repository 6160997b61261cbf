/*
 * An animatable 3D orientation property for the XML export. Default and Static are each kept as a
 * one-element list, and both are replaced together by AddStaticValue. The constructor fills them
 * with (0, 0, 0). AddAnimatedValue appends KeyOrientation3D keyframes in call order, without
 * sorting them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [System.Serializable]
    public class Orientation
    {
        [XmlAttribute]
        public int Type;

        [XmlAttribute]
        public int Spatial = 1;

        public List<Orientation3D> Default = new List<Orientation3D>();

        public List<Orientation3D> Static = new List<Orientation3D>();

        public List<Key> Animation = new List<Key>();

        public Orientation()
        {
            //create a default orientation (0, 0, 0)
            AddStaticValue(0f, 0f, 0f);
        }

        public void AddStaticValue()
        {
            AddStaticValue(0f, 0f, 0f);
        }

        public void AddStaticValue(float x, float y, float z)
        {
            // Cleared first so that each list holds exactly one value after the call, instead of
            // growing with every call.
            Default.Clear();
            Static.Clear();

            Orientation3D orientation = new Orientation3D(x, y, z);
            Default.Add(orientation);
            Static.Add(orientation);
        }

        public void AddAnimatedValue(float x, float y, float z, int timeMs)
        {
            // Time is in milliseconds and is stored on the key as given.
            KeyOrientation3D keyframe = new KeyOrientation3D(x, y, z, timeMs);
            Animation.Add(keyframe);
        }
    }
}
