/*
 * A three-float point that XmlSerializer writes as X, Y and Z attributes on one element. The empty
 * constructor lets the serializer create it.
 */
using System;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [Serializable]
    public class FXPoint3_32f
    {
        [XmlAttribute]
        public float X;

        [XmlAttribute]
        public float Y;

        [XmlAttribute]
        public float Z;

        public FXPoint3_32f()
        {
        }

        public FXPoint3_32f(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
