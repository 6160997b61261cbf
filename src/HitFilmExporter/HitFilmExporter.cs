/*
 * Builds one composite shot from one or more sequences and a camera, then saves it.
 * AddSequenceModelToExport creates the BiffCompositeShot and its composition asset on the first
 * call and reuses them afterwards, adding an animated point layer on each call.
 * AddCameraModelToExport needs that point layer to exist. Save adds a free-orientation camera if
 * none was added and then writes the shot. HitFilmExporterSettings carries the export options and
 * maps Resolution to a pixel size and Format to a frame rate.
 */
using System;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    public class HitFilmExporter
    {
        /// <summary>
        /// Handed to the BiffCompositeShot when the first sequence is added.
        /// </summary>
        public HitFilmExporterSettings HitFilmExporterSettings;

        private SequenceModel _currentSequence;

        /// <summary>
        /// The shot and the composition asset are created once and shared by every later sequence
        /// and camera call.
        /// </summary>
        private BiffCompositeShot _biffCompositeShot;
        private CompositionAsset _compositionAsset;

        private CameraLayer _cameraLayer;
        /// <summary>
        /// Holds the layer from the latest sequence; AddCameraModelToExport checks it only for
        /// null, to tell whether a sequence has been added.
        /// </summary>
        private PointLayer _pointLayer;

        public HitFilmExporter()
        {
            HitFilmExporterSettings = new HitFilmExporterSettings();
        }

        public HitFilmExporter(SequenceModel sequenceModel, Resolution resolution)
        {
            // Takes only the name and format from the sequence; the other options keep their field
            // defaults.
            HitFilmExporterSettings = new HitFilmExporterSettings(sequenceModel, resolution);
        }

        public HitFilmExporter(HitFilmExporterSettings hitFilmExporterSettings)
        {
            HitFilmExporterSettings = hitFilmExporterSettings;
        }

        /// <summary>
        /// Each call replaces _currentSequence and _pointLayer with the newest ones, while the shot
        /// and composition created on the first call are reused.
        /// </summary>
        public PointLayer AddSequenceModelToExport(SequenceModel sequenceModel)
        {
            _currentSequence = sequenceModel;

            if (_biffCompositeShot == null)
            {
                _biffCompositeShot = new BiffCompositeShot(HitFilmExporterSettings);
            }

            if (_compositionAsset == null)
            {
                _compositionAsset = _biffCompositeShot.CreateCompositionAsset();
            }

            _pointLayer = _biffCompositeShot.AddAnimationToCompositionAsset(_compositionAsset, _currentSequence);

            return _pointLayer;
        }

        public CameraLayer AddCameraModelToExport(CameraModel cameraModel)
        {
            // A camera is accepted only after a sequence has been added. Save with no sequence
            // also ends up here through its default camera and throws.
            if (_pointLayer == null)
            {
                throw new NotImplementedException();
            }

            // Passes Rigging.SingleObject directly rather than the settings' Rigging field.
            _cameraLayer = _biffCompositeShot.AddStaticCameraToCompositionAsset(_compositionAsset, cameraModel, Rigging.SingleObject);

            return _cameraLayer;
        }

        public void Save(string documentPath)
        {
            //Handle case users doesn't want a camera
            if (_cameraLayer == null)
            {
                // Used when no camera was added, so every saved shot has a camera layer.
                _cameraLayer = AddCameraModelToExport(new CameraModel(CameraOrientation.Free));
            }

            if (_biffCompositeShot != null)
            {
                _biffCompositeShot.Save(documentPath);
            }
        }
    }

    public class HitFilmExporterSettings
    {
        /// <summary>
        /// Set only by the full constructor; the other constructors leave it at 0.
        /// </summary>
        public int TotalFrames;

        public string Name = string.Empty;

        public Rigging Rigging = Rigging.SingleObject;

        public float Scale = 1.0f;

        public bool OnlyExportAnimatedArea = true;

        public Format Format = Format.NTSC;

        public Resolution Resolution = Resolution.HD;

        public HitFilmExporterSettings()
        {
        }

        public HitFilmExporterSettings(SequenceModel sequenceModel, Resolution resolution)
        {
            Name = sequenceModel.Name;
            Format = sequenceModel.Format;
            Resolution = resolution;
        }

        public HitFilmExporterSettings(string name, Rigging rigging, float scale, bool onlyExportAnimationArea, Format format, Resolution resolution, int totalFrames)
        {
            Name = name;
            Rigging = rigging;
            Scale = scale;
            OnlyExportAnimatedArea = onlyExportAnimationArea;
            Format = format;
            Resolution = resolution;
            TotalFrames = totalFrames;
        }

        /// <summary>
        /// Maps Resolution to a pixel width, for example HD gives 1920. Any value without a case
        /// throws NotImplementedException.
        /// </summary>
        public int GetWidth()
        {
            switch (Resolution)
            {
                case Resolution.HD720:
                    return 1280;
                case Resolution.HD:
                    return 1920;
                case Resolution.UHD:
                    return 3840;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Height for the same Resolution, for example HD720 gives 720. Any other value throws.
        /// </summary>
        public int GetHeight()
        {
            switch (Resolution)
            {
                case Resolution.HD720:
                    return 720;
                case Resolution.HD:
                    return 1080;
                case Resolution.UHD:
                    return 2160;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps Format to frames per second, for example NTSC gives 30 and PALF gives 50. Any value
        /// without a case throws NotImplementedException.
        /// </summary>
        public float GetFramerate()
        {
            switch (Format)
            {
                case Format.PAL:
                    return 25f;
                case Format.PALF:
                    return 50f;
                case Format.NTSC:
                    return 30f;
                case Format.NTSCF:
                    return 60f;
                case Format.Film:
                    return 24f;
                case Format.Show:
                    return 48f;
            }
            throw new NotImplementedException();
        }
    }
}
