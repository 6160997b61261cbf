/*
 * Three floats that XmlSerializer writes as X, Y and Z attributes on one element. The empty
 * constructor lets the serializer create it.
 */
using System;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [Serializable]
    public class Orientation3D
    {
        [XmlAttribute]
        public float X;

        [XmlAttribute]
        public float Y;

        [XmlAttribute]
        public float Z;

        public Orientation3D()
        {
        }

        public Orientation3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
