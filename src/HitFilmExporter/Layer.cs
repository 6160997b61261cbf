/*
 * Layer types written into the composite XML. PointLayer and CameraLayer each keep a LayerBase
 * list, and their parent-id constructor fills it with one entry tied to the composition's Guid.
 * Their helper methods read or write only that first entry. The parameterless constructors, which
 * XmlSerializer needs, leave the list empty, so calling a helper on such an instance throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [XmlInclude(typeof(PointLayer))]
    [XmlInclude(typeof(CameraLayer))]
    public class Layer
    {

        public Layer()
        {

        }

        /// <summary>
        /// Ignores parentId; each subclass stores it on its own LayerBase entry.
        /// </summary>
        public Layer(Guid parentId)
        {

        }
    }

    [Serializable]
    public class PointLayer : Layer
    {
        [XmlAttribute]
        public int Version = 0;

        [XmlElement("Dimensions")]
        public int Dimensions = 1;

        /// <summary>
        /// XmlElement on a list writes each entry directly under the layer as a LayerBase element,
        /// without a wrapping list element.
        /// </summary>
        [XmlElement("LayerBase")]
        public System.Collections.Generic.List<LayerBasePoint> LayerBase = new System.Collections.Generic.List<LayerBasePoint>();

        public PointLayer()
        {
        }

        public PointLayer(Guid parentId)
            : base(parentId)
        {
            // The new entry gets its own fresh Guid, which GetGuid later returns as the layer's
            // id.
            LayerBasePoint layerBase = new LayerBasePoint();
            layerBase.SetParentCompositeAssetGuid(parentId);
            LayerBase.Add(layerBase);
        }

        public void SetLayerName(string name)
        {
            LayerBase[0].Name = name;
        }

        public Guid GetGuid()
        {
            return LayerBase[0].id;
        }

        public void SetParentLayer(Guid layerId)
        {
            // Stored as the Guid's string form in the entry's ParentLayerID element.
            LayerBase[0].ParentLayerID = layerId.ToString();
        }

        public LayerBase TimelineSettings()
        {
            return LayerBase[0];
        }

        public PropertyManagerPoint PropertyManager()
        {
            // The cast cannot give null here, because the constructor only adds LayerBasePoint
            // entries.
            return (TimelineSettings() as LayerBasePoint).PropertyManager;
        }
    }

    [Serializable]
    public class CameraLayer : Layer
    {
        [XmlAttribute]
        public int Version = 1;

        [XmlElement("Dimensions")]
        public int Dimensions = 1;

        /// <summary>
        /// Near and far clipping distances of 0.1 and 10000 are written unless changed.
        /// </summary>
        [XmlElement("NearClip")]
        public float NearClip = 0.1f;

        [XmlElement("FarClip")]
        public float FarClip = 10000.0f;

        [XmlElement("HasDoF")]
        public int HasDoF = 0;

        [XmlElement("AutoOrient")]
        public int AutoOrient = 0;

        [XmlElement("AutoOrientPathAxis")]
        public int AutoOrientPathAxis = 0;

        [XmlElement("LayerBase")]
        public System.Collections.Generic.List<LayerBaseCamera> LayerBase = new System.Collections.Generic.List<LayerBaseCamera>();

        public CameraLayer()
        {
        }

        public CameraLayer(Guid parentId)
            : base(parentId)
        {
            // Same setup as PointLayer, but with a camera entry whose name and property manager
            // are camera-specific.
            LayerBaseCamera layerBase = new LayerBaseCamera();
            layerBase.SetParentCompositeAssetGuid(parentId);
            LayerBase.Add(layerBase);
        }

        public void SetLayerName(string name)
        {
            LayerBase[0].Name = name;
        }

        public Guid GetGuid()
        {
            return LayerBase[0].id;
        }

        public void SetParentLayer(Guid layerId)
        {
            LayerBase[0].ParentLayerID = layerId.ToString();
        }

        public LayerBase TimelineSettings()
        {
            return LayerBase[0];
        }

        public PropertyManagerCamera PropertyManager()
        {
            // Returns the camera property manager of the first entry; the list holds only
            // LayerBaseCamera entries.
            return (TimelineSettings() as LayerBaseCamera).PropertyManager;
        }
    }
}
