/*
 * An animatable 3D scale property that starts at 100 on each axis. Default and Static each hold
 * one Scale3D, replaced together by AddStaticValue. AddAnimatedValue appends keyframes in call
 * order. Scale3D writes X, Y and Z as attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [Serializable]
    public class Scale
    {
        [XmlAttribute]
        public int Type;

        [XmlAttribute]
        public int Spatial;

        public List<Scale3D> Default = new List<Scale3D>();

        public List<Scale3D> Static = new List<Scale3D>();

        public List<Key> Animation = new List<Key>();

        public Scale()
        {
            AddStaticValue(100, 100, 100);//Default scale in Hit Film is 100~100~100
        }

        public void AddStaticValue()
        {
            AddStaticValue(100, 100, 100);
        }

        public void AddStaticValue(float x, float y, float z)
        {
            // Keeps each list at exactly one Scale3D, as in the position and orientation
            // properties.
            Default.Clear();
            Static.Clear();

            Scale3D newScale3D = new Scale3D(x, y, z);
            Default.Add(newScale3D);
            Static.Add(newScale3D);
        }

        public void AddAnimatedValue(float x, float y, float z, int timeMs)
        {
            // Uses KeyPoint3D, so a scale keyframe carries its values as an FXPoint3_32f element,
            // not as a Scale3D.
            KeyPoint3D keyframe = new KeyPoint3D(x, y, z, timeMs);
            Animation.Add(keyframe);
        }
    }

    /// <summary>
    /// The 100 defaults match the constructor's starting scale, so a Scale3D made without arguments
    /// means unscaled.
    /// </summary>
    [Serializable]
    public class Scale3D
    {
        //attribute
        [XmlAttribute]
        public float X = 100f;

        //attribute
        [XmlAttribute]
        public float Y = 100f;

        //attribute
        [XmlAttribute]
        public float Z = 100f;

        public Scale3D()
        {
        }

        public Scale3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
