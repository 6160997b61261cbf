/*
 * Timeline settings shared by every layer: composition id, the layer's own id, parent layer id,
 * frame range and integer flags, each written as an XML element. Every instance gets a new Guid
 * when it is constructed. The point and camera subclasses add a name and their own property
 * manager. The frame setters check their input, log through Unity and throw when it is invalid.
 */
using System;
using System.Xml.Serialization;

namespace HitFilmExporter
{

    [XmlInclude(typeof(LayerBasePoint))]
    [XmlInclude(typeof(LayerBaseCamera))]
    public class LayerBase
    {
        [XmlAttribute]
        public int Version = 0;

        [XmlElement("CompID")]
        public Guid CompID;

        /// <summary>
        /// A new random Guid for each instance; when a file is read, XmlSerializer replaces it with
        /// the stored ID.
        /// </summary>
        [XmlElement("ID")]
        public Guid id = Guid.NewGuid();

        [XmlElement("ParentLayerID")]
        public string ParentLayerID = "00000000-0000-0000-0000-000000000000";

        [XmlElement("StartFrame")]
        public int StartFrame = 0;

        [XmlElement("EndFrame")]
        public int EndFrame = 100;

        [XmlElement("Visible")]
        public int Visible = 1;
        
        [XmlElement("BlendMode")]
        public int BlendMode = 0;

        [XmlElement("Muted")]
        public int Muted = 0;

        [XmlElement("Locked")]
        public int Locked = 0;

        [XmlElement("MotionBlurOn")]
        public int MotionBlurOn = 0;

        public LayerBase()
        {
        }

        public void SetParentCompositeAssetGuid(Guid parentId)
        {
            CompID = parentId;
        }

        /// <summary>
        /// Accepts 0 or higher. A negative frame is logged through Unity's Debug.Log and then
        /// throws NotImplementedException, leaving StartFrame unchanged.
        /// </summary>
        public void SetStartFrame(int newFrame)
        {
            if (newFrame > -1)
            {
                StartFrame = newFrame;
            }
            else
            {
                UnityEngine.Debug.Log("WARNING: Invalid Start Frame!");
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The end must be strictly greater than the current StartFrame, so set the start first.
        /// With StartFrame 0, SetEndFrame(0) throws and SetEndFrame(1) succeeds. A later
        /// SetStartFrame is not checked against EndFrame.
        /// </summary>
        public void SetEndFrame(int newFrame)
        {
            if (newFrame > StartFrame)
            {
                EndFrame = newFrame;
            }
            else
            {
                UnityEngine.Debug.Log("WARNING: Invalid End Frame!");
                throw new NotImplementedException();
            }
        }
    }

    public class LayerBasePoint : LayerBase
    {
        [XmlElement("Name")]
        public string Name = "Point";

        [XmlElement("PropertyManager")]
        public PropertyManagerPoint PropertyManager = new PropertyManagerPoint();

        public LayerBasePoint()
        {
        }
    }

    [Serializable]
    public class LayerBaseCamera : LayerBase
    {
        [XmlElement("Name")]
        public string Name = "Camera";

        [XmlElement("PropertyManager")]
        public PropertyManagerCamera PropertyManager = new PropertyManagerCamera();

        public LayerBaseCamera()
        {
        }
    }
}
