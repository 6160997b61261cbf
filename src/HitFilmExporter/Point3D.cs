/*
 * An animatable 3D position property. Default and Static each hold one FXPoint3_32f, filled from
 * the same value by AddStaticValue and set to (0, 0, 0) by the constructor. AddAnimatedValue
 * appends KeyPoint3D keyframes in call order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [System.Serializable]
    public class Point3D
    {
        [XmlAttribute]
        public int Type;

        [XmlAttribute]
        public int Spatial = 1;

        public List<FXPoint3_32f> Default = new List<FXPoint3_32f>();

        public List<FXPoint3_32f> Static = new List<FXPoint3_32f>();

        public List<Key> Animation = new List<Key>();

        public Point3D()
        {
            //create a default position (0, 0, 0)
            AddStaticValue(0f, 0f, 0f);
        }

        public void AddStaticValue()
        {
            AddStaticValue(0f, 0f, 0f);
        }

        public void AddStaticValue(float x, float y, float z)
        {
            // Clearing both lists keeps them at a single entry no matter how often a static value
            // is set.
            Default.Clear();
            Static.Clear();

            FXPoint3_32f point = new FXPoint3_32f(x, y, z);
            Default.Add(point);
            Static.Add(point);
        }

        public void AddAnimatedValue(float x, float y, float z, int timeMs)
        {
            KeyPoint3D keyframe = new KeyPoint3D(x, y, z, timeMs);
            Animation.Add(keyframe);
        }
    }
}
