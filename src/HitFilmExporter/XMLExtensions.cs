/*
 * Builds the composition part of the exported XML. A CompositionAsset carries timeline fields, one
 * audio-video block, one render settings block and a list of camera and point layers for
 * XmlSerializer to write. Each Add method creates a layer tied to this composition's ID and gives
 * it a timeline from frame 0 to an end frame. It then converts Unity values and stores them on the
 * layer's property manager as static values or keyframes. Positions are scaled per axis with Z
 * negated, rotations go through a quaternion into ZYX Euler angles, and scale is kept as given.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    [Serializable]
    public class CompositionAsset
    {
        /// <summary>
        /// Not written to the XML. On an instance from the parameterless constructor it stays null,
        /// so position conversion, zoom conversion and AddStaticCameraLayer would throw a
        /// NullReferenceException there.
        /// </summary>
        [XmlIgnore]
        private HitFilmExporterSettings _hitFilmExporterSettings;

        [XmlAttribute]
        public int Version = 1;
        [XmlElement("ID")]
        public Guid id = Guid.NewGuid();
        [XmlElement("Name")]
        public string name = string.Empty;
        [XmlElement("ParentFolderID")]
        public string parentFolderID = "00000000-0000-0000-0000-000000000000";
        [XmlElement("SplitterPosition")]
        public int SplitterPosition = 440;
        [XmlElement("TimelineTimeFormat")]
        public int TimelineTimeFormat = 1000;
        [XmlElement("TimelineSnapMode")]
        public int TimelineSnapMode = 1000;
        [XmlElement("CTI")]
        public int cti;
        [XmlElement("InPoint")]
        public int InPoint;
        /// <summary>
        /// Starts at 0. AddAnimatedPointData raises it to the latest keyframe time seen, so it
        /// holds milliseconds and never shrinks.
        /// </summary>
        [XmlElement("OutPoint")]
        public int OutPoint;
        [XmlElement("TimelineZoom")]
        public int TimelineZoom;
        [XmlElement("AudioVideoSettings")]
        public List<AudioVideoSettings> audioVideoSettingsList = new List<AudioVideoSettings>();
        [XmlElement("RenderSettings")]
        public List<RenderSettings> renderSettingsList = new List<RenderSettings>();
        [XmlArray("Layers"), XmlArrayItem("CameraLayer", typeof(CameraLayer)), XmlArrayItem("PointLayer", typeof(PointLayer))]
        public List<Layer> layerList = new List<Layer>();
        [XmlElement("Instances")]
        public Instances instances = new Instances();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. An instance made this way has no
        /// exporter settings, so camera layers and position data must not be added to it.
        /// </summary>
        public CompositionAsset()
        {

        }

        /// <summary>
        /// Takes the composition name from the settings and adds one default RenderSettings. It
        /// also adds one AudioVideoSettings bound to the same settings object, whose frame count
        /// and size are only filled in later by Finalise.
        /// </summary>
        public CompositionAsset(HitFilmExporterSettings hitFilmExporterSettings)
        {
            _hitFilmExporterSettings = hitFilmExporterSettings;

            name = hitFilmExporterSettings.Name;

            AudioVideoSettings audioVideoSettings = new AudioVideoSettings(hitFilmExporterSettings);
            audioVideoSettingsList.Add(audioVideoSettings);

            RenderSettings renderSettings = new RenderSettings();
            renderSettingsList.Add(renderSettings);
        }

        /// <summary>
        /// The end frame is the settings' TotalFrames at the moment of this call; animation exports
        /// added later can raise TotalFrames, but this layer keeps the value it read. Position,
        /// rotation and field of view are stored as static values, not keyframes.
        /// </summary>
        public CameraLayer AddStaticCameraLayer(string name, UnityEngine.Vector3 position, UnityEngine.Vector3 rotation, float fieldOfView, Rigging rigging)
        {
            CameraLayer cameraLayer = new CameraLayer(id);
            cameraLayer.SetLayerName(name);
            cameraLayer.TimelineSettings().SetStartFrame(0);
            cameraLayer.TimelineSettings().SetEndFrame(_hitFilmExporterSettings.TotalFrames);
            AddStaticCameraData(cameraLayer, position, rotation, fieldOfView);
            layerList.Add(cameraLayer);
            return cameraLayer;
        }

        /// <summary>
        /// The end frame comes from frameCount rather than the settings; each of the three lists is
        /// turned into static values or keyframes by AddAnimatedPointData.
        /// </summary>
        public PointLayer AddAnimatedPointLayer(string name, int frameCount, List<Vector3TimeMs> positionTimeMsList, List<Vector3TimeMs> rotationTimeMsList, List<Vector3TimeMs> scaleTimeMsList, Rigging rigging)
        {
            PointLayer pointLayer = new PointLayer(id);
            pointLayer.SetLayerName(name);
            pointLayer.TimelineSettings().SetStartFrame(0);
            pointLayer.TimelineSettings().SetEndFrame(frameCount);
            AddAnimatedPointData(pointLayer, positionTimeMsList, rotationTimeMsList, scaleTimeMsList);
            layerList.Add(pointLayer);
            return pointLayer;
        }

        /// <summary>
        /// Only the position channel is filled; rotation and scale are passed as empty lists and so
        /// receive no values.
        /// </summary>
        public PointLayer AddAnimatedPointLayerFromPositionOnly(string name, int frameCount, List<Vector3TimeMs> positionTimeMsList, Rigging rigging)
        {
            PointLayer pointLayer = new PointLayer(id);
            pointLayer.SetLayerName(name);
            pointLayer.TimelineSettings().SetStartFrame(0);
            pointLayer.TimelineSettings().SetEndFrame(frameCount);
            AddAnimatedPointDataFromPositionOnly(pointLayer, positionTimeMsList);
            layerList.Add(pointLayer);
            return pointLayer;
        }

        /// <summary>
        /// Rotation-only counterpart: position and scale are passed as empty lists and receive no
        /// values.
        /// </summary>
        public PointLayer AddAnimatedPointLayerFromRotationOnly(string name, int frameCount, List<Vector3TimeMs> rotationTimeMsList, Rigging rigging)
        {
            PointLayer pointLayer = new PointLayer(id);
            pointLayer.SetLayerName(name);
            pointLayer.TimelineSettings().SetStartFrame(0);
            pointLayer.TimelineSettings().SetEndFrame(frameCount);
            AddAnimatedPointDataFromRotationOnly(pointLayer, rotationTimeMsList);
            layerList.Add(pointLayer);
            return pointLayer;
        }

        /// <summary>
        /// Field of view becomes the camera's zoom, which also depends on the composition width.
        /// Position and orientation use the same conversions as point layers.
        /// </summary>
        private void AddStaticCameraData(CameraLayer cameraLayer, UnityEngine.Vector3 position, UnityEngine.Vector3 rotation, float fieldOfView)
        {
            float zoom = ConvertFieldOfViewToZoom(fieldOfView);
            cameraLayer.PropertyManager().zoom.AddStaticValue(zoom);
            UnityEngine.Vector3 convertedPosition = ConvertPosition(position);
            cameraLayer.PropertyManager().position.AddStaticValue(convertedPosition.x, convertedPosition.y, convertedPosition.z);
            UnityEngine.Vector3 convertedRotation = ConvertRotation(rotation);
            cameraLayer.PropertyManager().orientation.AddStaticValue(convertedRotation.x, convertedRotation.y, convertedRotation.z);
        }

        /// <summary>
        /// All three channels are converted and written once, with no keyframe times.
        /// </summary>
        private void AddStaticPointData(PointLayer pointLayer, UnityEngine.Vector3 position, UnityEngine.Vector3 rotation, UnityEngine.Vector3 scale)
        {
            UnityEngine.Vector3 convertedPosition = ConvertPosition(position);
            pointLayer.PropertyManager().position.AddStaticValue(convertedPosition.x, convertedPosition.y, convertedPosition.z);
            UnityEngine.Vector3 convertedRotation = ConvertRotation(rotation);
            pointLayer.PropertyManager().orientation.AddStaticValue(convertedRotation.x, convertedRotation.y, convertedRotation.z);
            UnityEngine.Vector3 convertedScale = ConvertScale(scale);
            pointLayer.PropertyManager().scale.AddStaticValue(convertedScale.x, convertedScale.y, convertedScale.z);
        }

        private void AddAnimatedPointDataFromPositionOnly(PointLayer pointLayer, List<Vector3TimeMs> positionTimeMsList)
        {
            AddAnimatedPointData(pointLayer, positionTimeMsList, new List<Vector3TimeMs>(), new List<Vector3TimeMs>());
        }

        private void AddAnimatedPointDataFromRotationOnly(PointLayer pointLayer, List<Vector3TimeMs> rotationTimeMsList)
        {
            AddAnimatedPointData(pointLayer, new List<Vector3TimeMs>(), rotationTimeMsList, new List<Vector3TimeMs>());
        }

        /// <summary>
        /// For each channel, an empty list writes nothing and a single sample becomes a static
        /// value with its time dropped. Two or more samples become one keyframe per sample. For
        /// example, positions at 0, 40 and 80 ms give three keyframes and lift OutPoint to at least
        /// 80. OutPoint reads each list's last entry, so lists are expected in ascending time
        /// order.
        /// </summary>
        private void AddAnimatedPointData(PointLayer pointLayer, List<Vector3TimeMs> positionTimeMsList, List<Vector3TimeMs> rotationTimeMsList, List<Vector3TimeMs> scaleTimeMsList)
        {
            // One sample cannot animate, so it is stored as a static value.
            if (positionTimeMsList.Count == 1)
            {
                UnityEngine.Vector3 position = ConvertPosition(positionTimeMsList[0].Value);
                pointLayer.PropertyManager().position.AddStaticValue(position.x, position.y, position.z);
            }
            else
            {
                for (int i = 0; i < positionTimeMsList.Count; i++)
                {
                    UnityEngine.Vector3 position = ConvertPosition(positionTimeMsList[i].Value);
                    pointLayer.PropertyManager().position.AddAnimatedValue(position.x, position.y, position.z, positionTimeMsList[i].Time);
                }
            }
            // Needed because an empty list has no last entry to read.
            if (positionTimeMsList.Count > 0)
            {
                OutPoint = Math.Max(OutPoint, positionTimeMsList[positionTimeMsList.Count - 1].Time);
            }

            if (rotationTimeMsList.Count == 1)
            {
                UnityEngine.Vector3 rotation = ConvertRotation(rotationTimeMsList[0].Value);
                pointLayer.PropertyManager().orientation.AddStaticValue(rotation.x, rotation.y, rotation.z);
            }
            else
            {
                for (int i = 0; i < rotationTimeMsList.Count; i++)
                {
                    UnityEngine.Vector3 rotation = ConvertRotation(rotationTimeMsList[i].Value);
                    pointLayer.PropertyManager().orientation.AddAnimatedValue(rotation.x, rotation.y, rotation.z, rotationTimeMsList[i].Time);
                }
            }
            if (rotationTimeMsList.Count > 0)
            {
                OutPoint = Math.Max(OutPoint, rotationTimeMsList[rotationTimeMsList.Count - 1].Time);
            }

            // Scale follows the same rule as position and rotation.
            if (scaleTimeMsList.Count == 1)
            {
                UnityEngine.Vector3 scale = ConvertScale(scaleTimeMsList[0].Value);
                pointLayer.PropertyManager().scale.AddStaticValue(scale.x, scale.y, scale.z);
            }
            else
            {
                for (int i = 0; i < scaleTimeMsList.Count; i++)
                {
                    UnityEngine.Vector3 scale = ConvertScale(scaleTimeMsList[i].Value);
                    pointLayer.PropertyManager().scale.AddAnimatedValue(scale.x, scale.y, scale.z, scaleTimeMsList[i].Time);
                }
            }
            if (scaleTimeMsList.Count > 0)
            {
                OutPoint = Math.Max(OutPoint, scaleTimeMsList[scaleTimeMsList.Count - 1].Time);
            }
        }

        /// <summary>
        /// Each axis is converted with the exporter Scale setting, then Z is negated, which mirrors
        /// that axis and so flips coordinate handedness. Vector3 is a struct, so the caller's
        /// vector is left unchanged.
        /// </summary>
        private UnityEngine.Vector3 ConvertPosition(UnityEngine.Vector3 position)
        {
            position.x = Conversion.UnityToHitFilmPosition(position.x, _hitFilmExporterSettings.Scale);
            position.y = Conversion.UnityToHitFilmPosition(position.y, _hitFilmExporterSettings.Scale);
            position.z = Conversion.UnityToHitFilmPosition(position.z, _hitFilmExporterSettings.Scale);
            position.z *= -1f;
            return position;
        }

        /// <summary>
        /// Unity's Quaternion.Euler takes degrees and builds a rotation; Conversion then decomposes
        /// it in ZYX order. The resulting angles can therefore differ from the input angles even
        /// though they describe the same orientation.
        /// </summary>
        private UnityEngine.Vector3 ConvertRotation(UnityEngine.Vector3 rotation)
        {
            UnityEngine.Quaternion unityQuaternion = UnityEngine.Quaternion.Euler(rotation);
            return Conversion.UnityQuaternion2HitFilmEuler(unityQuaternion, RotationSequence.ZYX);
        }

        /// <summary>
        /// Scale needs no change of units or axes, so the values pass through as given.
        /// </summary>
        private UnityEngine.Vector3 ConvertScale(UnityEngine.Vector3 scale)
        {
            return scale;
        }

        /// <summary>
        /// The result depends on the composition width from the settings as well as the field of
        /// view.
        /// </summary>
        private float ConvertFieldOfViewToZoom(float fieldOfView)
        {
            return Conversion.CalculateLensZoom(fieldOfView, _hitFilmExporterSettings.GetWidth(), 1f);
        }
    }

    /// <summary>
    /// Has no members, so it always serialises as an empty element.
    /// </summary>
    [Serializable]
    public class Instances
    {
        public Instances()
        {

        }
    }

    /// <summary>
    /// Fixed defaults for fog, motion blur and sampling; nothing in the exporter settings changes
    /// them.
    /// </summary>
    [Serializable]
    public class RenderSettings
    {
        [XmlAttribute]
        public int Version = 1;
        [XmlElement("FogEnabled")]
        public int FogEnabled;
        [XmlElement("FogNearDistance")]
        public int FogNearDistance = 900;
        [XmlElement("FogFarDistance")]
        public int FogFarDistance = 2000;
        [XmlElement("FogFalloff")]
        public int FogFalloff;
        [XmlElement("FogDensity")]
        public int FogDensity = 1;
        [XmlElement("FogColor")]
        public FogColor FogColor = new FogColor();
        [XmlElement("ShutterPhase")]
        public int ShutterPhase;
        [XmlElement("MotionBlurEnabled")]
        public int MotionBlurEnabled = 1;
        [XmlElement("ShutterAngle")]
        public int ShutterAngle = 180;
        [XmlElement("MaxNumOfSamples")]
        public int MaxNumOfSamples = 20;
        [XmlElement("UseAdaptiveSamples")]
        public int UseAdaptiveSamples = 1;

        public RenderSettings()
        {

        }
    }

    /// <summary>
    /// The components are written as attributes; the default is opaque black, with R, G and B at 0
    /// and A at 1.
    /// </summary>
    [Serializable]
    public class FogColor
    {
        [XmlAttribute]
        public float R;
        [XmlAttribute]
        public float G;
        [XmlAttribute]
        public float B;
        [XmlAttribute]
        public float A = 1f;

        public FogColor()
        {

        }
    }

    /// <summary>
    /// XmlInclude lets XmlSerializer accept the two derived managers wherever this base type is
    /// declared, marking them with a type attribute.
    /// </summary>
    [XmlInclude(typeof(PropertyManagerPoint))]
    [XmlInclude(typeof(PropertyManagerCamera))]
    public class HitFilmPropertyManager
    {
        [XmlAttribute]
        public int Version;

        [XmlElement("position")] public Point3D position = new Point3D();
        [XmlElement("orientation")] public Orientation orientation = new Orientation();
        [XmlElement("rotationX")] public Rotation rotationX = new Rotation();
        [XmlElement("rotationY")] public Rotation rotationY = new Rotation();
        [XmlElement("rotationZ")] public Rotation rotationZ = new Rotation();
    }

    /// <summary>
    /// Adds the anchor point, scale and linked-scale channels that point layers use.
    /// </summary>
    [Serializable]
    public class PropertyManagerPoint : HitFilmPropertyManager
    {
        [XmlElement("anchorPoint")]
        public Point3D anchorPoint = new Point3D();
        [XmlElement("scale")]
        public Scale scale = new Scale();
        [XmlElement("scaleLinked")]
        public ScaleLinked scaleLinked = new ScaleLinked();
    }

    [Serializable]
    public class PropertyManagerCamera : HitFilmPropertyManager
    {
        [XmlElement("target")]
        public Point3D target = new Point3D();
        [XmlElement("aperture")]
        public FloatValue aperture = new FloatValue();
        [XmlElement("zoom")]
        public FloatValue zoom = new FloatValue();
        [XmlElement("focusDistance")]
        public FloatValue focusDistance = new FloatValue();
        [XmlElement("blurDoF")]
        public FloatValue blurDoF = new FloatValue();

        /// <summary>
        /// Every camera manager starts with these static values. Aperture, focus distance and
        /// depth-of-field blur are set nowhere else in this document, so they keep these values in
        /// the export.
        /// </summary>
        public PropertyManagerCamera()
        {
            position.AddStaticValue(0f, 0f, 1866.67f);
            aperture.AddStaticValue(17.72f);
            zoom.AddStaticValue(1866.67f);
            focusDistance.AddStaticValue(1866.67f);
            blurDoF.AddStaticValue(100f);
        }
    }
}
