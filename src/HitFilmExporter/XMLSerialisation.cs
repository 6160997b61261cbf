/*
 * Holds the root of the exported XML and drives the export. BiffCompositeShot creates composition
 * assets that share one exporter settings object, adds a static camera layer or animation layers
 * to them, then finalises and serialises everything in Save. Animation is sampled once per frame
 * and each sample time is interpolated into a transform. Depending on rigging, the samples become
 * keyframes on one point layer or on six single-axis point layers chained as parents. Adding
 * animation can raise the shared TotalFrames, which AudioVideoSettings reads only in Finalise, so
 * the order is: create, add layers, then Save.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace HitFilmExporter
{
    [Serializable]
    public class AudioVideoSettings
    {
        /// <summary>
        /// Set only by the settings constructor; Finalise reads it, so calling Finalise on a
        /// parameterless-constructed instance would throw.
        /// </summary>
        [XmlIgnore]
        private HitFilmExporterSettings _hitFilmExporterSettings;

        [XmlAttribute]
        public int Version;
        /// <summary>
        /// FrameCount, Width, Height and FrameRate stay 0 until Finalise copies them from the
        /// settings.
        /// </summary>
        [XmlElement("FrameCount")]
        public int FrameCount;
        [XmlElement("Width")]
        public int Width;
        [XmlElement("Height")]
        public int Height;
        [XmlElement("Fields")]
        public int Fields;
        [XmlElement("PAR")]
        public int PAR;
        [XmlElement("FrameRate")]
        public float FrameRate;
        [XmlElement("AudioSampleRate")]
        public int AudioSampleRate = 48000;
        [XmlElement("PARCustom")]
        public int PARCustom = 1;

        public AudioVideoSettings()
        {

        }

        public AudioVideoSettings(HitFilmExporterSettings hitFilmExporterSettings)
        {
            _hitFilmExporterSettings = hitFilmExporterSettings;
        }

        /// <summary>
        /// Copies the values at call time, so it must run after every layer has been added;
        /// otherwise FrameCount misses any later raise of TotalFrames by animation exports.
        /// </summary>
        public void Finalise()
        {
            FrameCount = _hitFilmExporterSettings.TotalFrames;
            Width = _hitFilmExporterSettings.GetWidth();
            Height = _hitFilmExporterSettings.GetHeight();
            FrameRate = _hitFilmExporterSettings.GetFramerate();
        }
    }

    /// <summary>
    /// The XmlRoot name makes BiffCompositeShot the document's root element.
    /// </summary>
    [Serializable, XmlRootAttribute("BiffCompositeShot")]
    public class BiffCompositeShot
    {
        [XmlIgnore]
        private HitFilmExporterSettings _hitFilmExporterSettings;

        /// <summary>
        /// There is no array wrapper, so each asset is written as a CompositionAsset element
        /// directly under the root.
        /// </summary>
        [XmlElement("CompositionAsset")]
        public List<CompositionAsset> compositonAssetList = new List<CompositionAsset>();

        public BiffCompositeShot()
        {

        }

        public BiffCompositeShot(HitFilmExporterSettings hitFilmExporterSettings)
        {
            _hitFilmExporterSettings = hitFilmExporterSettings;
        }

        /// <summary>
        /// The new asset shares this object's settings instance, so later changes such as a raised
        /// TotalFrames are visible when it is finalised.
        /// </summary>
        public CompositionAsset CreateCompositionAsset()
        {
            CompositionAsset compositionAsset = new CompositionAsset(_hitFilmExporterSettings);
            compositonAssetList.Add(compositionAsset);
            return compositionAsset;
        }

        /// <summary>
        /// Only SingleObject rigging is handled; any other rigging throws NotImplementedException.
        /// The layer is named after the model's CameraOrientation enum member.
        /// </summary>
        public CameraLayer AddStaticCameraToCompositionAsset(CompositionAsset compositionAsset, CameraModel cameraModel, Rigging rigging)
        {
            if (rigging == Rigging.SingleObject)
            {
                CameraLayer cameraLayer = compositionAsset.AddStaticCameraLayer(System.Enum.GetName(typeof(CameraOrientation), cameraModel.CameraOrientation), cameraModel.Position, cameraModel.Rotation, cameraModel.FieldOfView, rigging);
                return cameraLayer;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns the single point layer in SingleObject mode, or the Rotation X layer of the
        /// six-layer chain otherwise. In both sampling modes, count is the number of frame steps
        /// across the whole duration. It becomes the layer end frame and a lower bound for
        /// TotalFrames.
        /// </summary>
        public PointLayer AddAnimationToCompositionAsset(CompositionAsset compositionAsset, SequenceModel sequenceModel)
        {
            // Seconds per frame, for example 0.04 at 25 fps.
            float step = 1f / _hitFilmExporterSettings.GetFramerate();
            List<float> timeList = new List<float>();
            int count = 0;
            if (!_hitFilmExporterSettings.OnlyExportAnimatedArea)
            {
                for (float t = 0f; t <= sequenceModel.Duration; t += step)
                {
                    timeList.Add(t);
                    count++;
                }
            }
            else
            {
                // Finds the span covered by all items on all tracks: the earliest EditStartTime
                // and the latest EditEndTime. endTime starts at 0, so with no items both stay 0
                // and only the sample at time 0 is kept.
                float startTime = 0f;
                bool firstItem = true;
                float endTime = 0f;
                for (int i = 0; i < sequenceModel.TrackModelList.Count; i++)
                {
                    TrackModel trackModel = sequenceModel.TrackModelList[i];
                    for (int j = 0; j < trackModel.ItemModelList.Count; j++)
                    {
                        ItemModel itemModel = trackModel.ItemModelList[j];
                        // The first item seeds startTime, since starting from 0 would make the
                        // minimum 0 whatever the items hold.
                        if (firstItem)
                        {
                            startTime = itemModel.EditStartTime;
                            firstItem = false;
                        }
                        startTime = Math.Min(startTime, itemModel.EditStartTime);
                        endTime = Math.Max(endTime, itemModel.EditEndTime);
                    }
                }
                for (float t = 0f; t <= sequenceModel.Duration; t += step)
                {
                    // Only times inside the span become samples, but count still advances on every
                    // step. For example, a 2 s sequence at 10 fps with items from 0.5 s to 1 s
                    // keeps about six samples while count reaches about 21.
                    if (t >= startTime && t <= endTime)
                    {
                        timeList.Add(t);
                    }
                    count++;
                }
            }

            // A channel is sampled only if some track drives it; channels without a track get an
            // empty list and so no values on the layer.
            bool hasPositionAnimation = false;
            bool hasRotationAnimation = false;
            bool hasScaleAnimation = false;

            for (int i = 0; i < sequenceModel.TrackModelList.Count; i++)
            {
                TrackModel trackModel = sequenceModel.TrackModelList[i];
                switch (trackModel.DestinationDimension)
                {
                    case DestinationDimension.Position:
                        hasPositionAnimation = true;
                        break;
                    case DestinationDimension.Rotation:
                        hasRotationAnimation = true;
                        break;
                    case DestinationDimension.Scale:
                        hasScaleAnimation = true;
                        break;
                }
            }

            if (_hitFilmExporterSettings.Rigging == Rigging.SingleObject)
            {
                List<Vector3TimeMs> positionTimeMsList = new List<Vector3TimeMs>();
                List<Vector3TimeMs> rotationTimeMsList = new List<Vector3TimeMs>();
                List<Vector3TimeMs> scaleTimeMsList = new List<Vector3TimeMs>();

                for (int i = 0; i < timeList.Count; i++)
                {
                    float t = timeList[i];
                    // Keyframe times are whole milliseconds; 0.04 s becomes 40.
                    int msTime = Mathf.RoundToInt(t * 1000f);
                    // The whole sequence is evaluated at each time, so every channel's keyframes
                    // share the same times.
                    TransformObject transformObject = Interpolate.GetSequenceAtTime(sequenceModel, t);
                    if (hasPositionAnimation)
                    {
                        positionTimeMsList.Add(new Vector3TimeMs(transformObject.Position, msTime));
                    }
                    if (hasRotationAnimation)
                    {
                        rotationTimeMsList.Add(new Vector3TimeMs(transformObject.Rotation, msTime));
                    }
                    if (hasScaleAnimation)
                    {
                        scaleTimeMsList.Add(new Vector3TimeMs(transformObject.Scale, msTime));
                    }
                }

                // TotalFrames only grows, so the longest exported sequence sets the frame count
                // written at Finalise.
                _hitFilmExporterSettings.TotalFrames = Math.Max(_hitFilmExporterSettings.TotalFrames, count);

                PointLayer pointLayer = compositionAsset.AddAnimatedPointLayer(sequenceModel.Name, count, positionTimeMsList, rotationTimeMsList, scaleTimeMsList, _hitFilmExporterSettings.Rigging);
                return pointLayer;
            }
            else
            {
                // Other rigging modes give each animated axis its own layer holding one non-zero
                // component; scale is not sampled in this branch.
                List<Vector3TimeMs> positionXTimeMsList = new List<Vector3TimeMs>();
                List<Vector3TimeMs> positionYTimeMsList = new List<Vector3TimeMs>();
                List<Vector3TimeMs> positionZTimeMsList = new List<Vector3TimeMs>();
                List<Vector3TimeMs> rotationXTimeMsList = new List<Vector3TimeMs>();
                List<Vector3TimeMs> rotationYTimeMsList = new List<Vector3TimeMs>();
                List<Vector3TimeMs> rotationZTimeMsList = new List<Vector3TimeMs>();

                for (int i = 0; i < timeList.Count; i++)
                {
                    float t = timeList[i];
                    int msTime = Mathf.RoundToInt(t * 1000f);
                    TransformObject transformObject = Interpolate.GetSequenceAtTime(sequenceModel, t);
                    if (hasPositionAnimation)
                    {
                        positionXTimeMsList.Add(new Vector3TimeMs(new Vector3(transformObject.Position.x, 0f, 0f), msTime));
                        positionYTimeMsList.Add(new Vector3TimeMs(new Vector3(0f, transformObject.Position.y, 0f), msTime));
                        positionZTimeMsList.Add(new Vector3TimeMs(new Vector3(0f, 0f, transformObject.Position.z), msTime));
                    }
                    if (hasRotationAnimation)
                    {
                        rotationXTimeMsList.Add(new Vector3TimeMs(new Vector3(transformObject.Rotation.x, 0f, 0f), msTime));
                        rotationYTimeMsList.Add(new Vector3TimeMs(new Vector3(0f, transformObject.Rotation.y, 0f), msTime));
                        rotationZTimeMsList.Add(new Vector3TimeMs(new Vector3(0f, 0f, transformObject.Rotation.z), msTime));
                    }
                }

                _hitFilmExporterSettings.TotalFrames = Math.Max(_hitFilmExporterSettings.TotalFrames, count);

                // Layers are appended to the composition in this order: position Z, Y and X, then
                // rotation Z, Y and X.
                PointLayer pointLayerPZ = compositionAsset.AddAnimatedPointLayerFromPositionOnly("Position Z", count, positionZTimeMsList, _hitFilmExporterSettings.Rigging);
                PointLayer pointLayerPY = compositionAsset.AddAnimatedPointLayerFromPositionOnly("Position Y", count, positionYTimeMsList, _hitFilmExporterSettings.Rigging);
                PointLayer pointLayerPX = compositionAsset.AddAnimatedPointLayerFromPositionOnly("Position X", count, positionXTimeMsList, _hitFilmExporterSettings.Rigging);
                PointLayer pointLayerRZ = compositionAsset.AddAnimatedPointLayerFromRotationOnly("Rotation Z", count, rotationZTimeMsList, _hitFilmExporterSettings.Rigging);
                PointLayer pointLayerRY = compositionAsset.AddAnimatedPointLayerFromRotationOnly("Rotation Y", count, rotationYTimeMsList, _hitFilmExporterSettings.Rigging);
                PointLayer pointLayerRX = compositionAsset.AddAnimatedPointLayerFromRotationOnly("Rotation X", count, rotationXTimeMsList, _hitFilmExporterSettings.Rigging);

                // Builds one parent chain with Position X at the top, then Position Y, Position Z,
                // Rotation X, Rotation Y, and Rotation Z as the deepest child.
                pointLayerPY.SetParentLayer(pointLayerPX.GetGuid());
                pointLayerPZ.SetParentLayer(pointLayerPY.GetGuid());
                pointLayerRX.SetParentLayer(pointLayerPZ.GetGuid());
                pointLayerRY.SetParentLayer(pointLayerRX.GetGuid());
                pointLayerRZ.SetParentLayer(pointLayerRY.GetGuid());

                return pointLayerRX;
            }

        }

        /// <summary>
        /// Finalises element 0 of each asset's AudioVideoSettings list, which throws for an asset
        /// whose list is empty. It then passes the whole object graph to XMLExporter to write to
        /// documentPath.
        /// </summary>
        public void Save(string documentPath)
        {
            for (int i = 0; i < compositonAssetList.Count; i++)
            {
                compositonAssetList[i].audioVideoSettingsList[0].Finalise();
            }

            XMLExporter.Serialize(this, documentPath);
        }
    }
}
