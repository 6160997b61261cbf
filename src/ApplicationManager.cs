/*
 * Holds the open document and runs the file jobs through native file dialogs: a new document at
 * start, open, save and save-as, CSV import and export, and composite-shot export. Documents are
 * read and written as JSON by Newtonsoft with one shared settings object. New and Open replace the
 * document through the CurrentDocument setter, which announces it by calling DocumentOpened.
 * SaveDocument clears IsDirty after writing. Each outcome is reported through MessageManager, and
 * preferences are written when the application quits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using SFB;

/// <summary>
/// Owns the current document and the file jobs: new, open, save, import and export. The mapped
/// actions New, Open, Save, SaveAs and Quit call the public methods of the same names.
/// </summary>
public class ApplicationManager : SingletonMonoBehaviour<ApplicationManager>
{
    public float Version = 1.0f;

    /// <summary>
    /// This is null until Start calls New. SetDocumentDirtyState checks for that.
    /// </summary>
    private DocumentModel _currentDocument;
    /// <summary>
    /// Setting a document opens it, so every manager listening to OnDocumentOpened rebuilds from it.
    /// </summary>
    public DocumentModel CurrentDocument
    {
        get { return _currentDocument; }
        set
        {
            _currentDocument = value;
            // The field is stored first, so anything reading CurrentDocument during DocumentOpened
            // sees the new document. Assigning null throws here.
            _currentDocument.DocumentOpened();
        }
    }

    /// <summary>
    /// Extensions are given without a dot, as StandaloneFileBrowser expects.
    /// </summary>
    private static readonly ExtensionFilter[] _documentExtensions = new ExtensionFilter[] { new ExtensionFilter("Document", "act") };
    private static readonly ExtensionFilter[] _csvExtensions = new ExtensionFilter[] { new ExtensionFilter("CSV", "csv") };
    private static readonly ExtensionFilter[] _compositeShotExtensions = new ExtensionFilter[] { new ExtensionFilter("Composite Shot", "hfcs") };

    #region Unity Functions

    private void Start()
    {
        // A document exists from the first frame, so every later action has one to work on.
        New();
    }

    private void OnApplicationQuit()
    {
        SingletonMonoBehaviour<PreferencesManager>.Instance.SaveApplicationSettings();
        SingletonMonoBehaviour<PreferencesManager>.Instance.SaveInterfaceSettings();
    }

    #endregion

    #region Mapped Actions

    public void New()
    {
        CurrentDocument = new DocumentModel("Untitled");
        SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Information, "New document");
    }

    /// <summary>
    /// A cancelled dialog or a document that can't be read leaves the current document open.
    /// </summary>
    public void Open()
    {
        // Together, the three checks treat any form of a cancelled dialog as doing nothing.
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Open Document", string.Empty, _documentExtensions, false);
        if (paths == null || paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
        {
            return;
        }

        DocumentModel documentModel = OpenDocument(paths[0]);
        if (documentModel != null)
        {
            CurrentDocument = documentModel;
        }
    }

    public void Save()
    {
        // A document that has never been saved has no FilePath, so the user is asked for one.
        if (string.IsNullOrEmpty(_currentDocument.FilePath))
        {
            SaveAs();
        }
        else
        {
            SaveDocument(_currentDocument, _currentDocument.FilePath);
        }
    }

    public void SaveAs()
    {
        // The document's Name is offered as the default file name.
        string path = StandaloneFileBrowser.SaveFilePanel("Save Document As", string.Empty, _currentDocument.Name, _documentExtensions);
        if (!string.IsNullOrEmpty(path))
        {
            SaveDocument(_currentDocument, path);
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    #endregion

    #region Documents

    public void SetDocumentDirtyState(bool isDirty)
    {
        if (_currentDocument != null)
        {
            _currentDocument.IsDirty = isDirty;
        }
    }

    /// <summary>
    /// Returns null after a critical message when the file is missing or is not a document.
    /// </summary>
    public DocumentModel OpenDocument(string path)
    {
        DocumentModel documentModel = null;
        // A missing file, a parse exception, or JSON that reads back as null all leave
        // documentModel null and lead to the critical message.
        if (File.Exists(path))
        {
            try
            {
                // These are the same settings SaveDocument writes with, so the $id/$ref and $type
                // entries it wrote can be resolved.
                documentModel = JsonConvert.DeserializeObject<DocumentModel>(File.ReadAllText(path), GetJsonSerializerSettings());
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        if (documentModel == null)
        {
            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Critical, "Could not open document \"" + path + "\"");
            return null;
        }

        SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Open, "Opened document \"" + path + "\"");
        return documentModel;
    }

    /// <summary>
    /// The path is set before writing, so the file holds the same FilePath and Name as the document
    /// in memory.
    /// </summary>
    public void SaveDocument(DocumentModel documentModel, string path)
    {
        documentModel.FilePath = path;
        // If the write throws, the exception propagates before IsDirty is cleared and before the
        // message, so the document still shows as unsaved.
        File.WriteAllText(path, JsonConvert.SerializeObject(documentModel, Formatting.None, GetJsonSerializerSettings()));
        documentModel.IsDirty = false;

        SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Save, "Saved document \"" + path + "\"");
    }

    /// <summary>
    /// The settings DocumentTest.SerializeComparison uses.
    /// </summary>
    private JsonSerializerSettings GetJsonSerializerSettings()
    {
        // Objects serializes shared instances once with $id and refers to them by $ref, so they
        // stay shared after loading. Auto writes $type only where the runtime type differs from
        // the declared one, for example a ModifierModel subclass.
        return new JsonSerializerSettings()
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto
        };
    }

    #endregion

    #region Import and Export

    public void Import()
    {
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Import CSV", string.Empty, _csvExtensions, true);
        // Empty entries in the array are skipped in the loop.
        if (paths == null)
        {
            return;
        }

        foreach (string path in paths)
        {
            if (string.IsNullOrEmpty(path))
            {
                continue;
            }

            // The importer posts its own critical message when it refuses the file.
            SingletonMonoBehaviour<CSVImportManager>.Instance.ImportCsvToRecordingModel(path);
        }
    }

    /// <summary>
    /// Writes the headers CSVImportManager matches, rotations as Euler angles in degrees and numbers
    /// in the invariant culture, so importing the file gives the same kind of recording back.
    /// </summary>
    public void SaveAsRecording(RecordingModel recordingModel)
    {
        string path = StandaloneFileBrowser.SaveFilePanel("Export Recording", string.Empty, recordingModel.Name, _csvExtensions);
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // The header columns are chosen here, and each row below adds its values in the same
        // order.
        List<string> headers = new List<string>() { "Time" };
        RecordingValue recordingValue = recordingModel as RecordingValue;
        RecordingPosition recordingPosition = recordingModel as RecordingPosition;
        RecordingWorldSpace recordingWorldSpace = recordingModel as RecordingWorldSpace;
        RecordingWorldSpaceCamera recordingWorldSpaceCamera = recordingModel as RecordingWorldSpaceCamera;

        if (recordingValue != null)
        {
            headers.Add("Value");
        }
        else if (recordingPosition != null)
        {
            headers.AddRange(new string[] { "Position X", "Position Y" });
        }
        else
        {
            headers.AddRange(new string[] { "Position X", "Position Y", "Position Z", "Rotation X", "Rotation Y", "Rotation Z", "Scale X", "Scale Y", "Scale Z" });
            if (recordingWorldSpaceCamera != null)
            {
                headers.Add("Field Of View");
            }
        }

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(string.Join(",", headers));
        // There is one row per TimeList entry. Any of the other lists that is shorter makes the
        // index throw ArgumentOutOfRangeException.
        for (int i = 0; i < recordingModel.TimeList.Count; i++)
        {
            List<float> row = new List<float>() { recordingModel.TimeList[i] };
            if (recordingValue != null)
            {
                row.Add(recordingValue.ValueList[i]);
            }
            else if (recordingPosition != null)
            {
                row.Add(recordingPosition.PositionList[i].x);
                row.Add(recordingPosition.PositionList[i].y);
            }
            else if (recordingWorldSpace != null)
            {
                AddTransformToRow(row, recordingWorldSpace.PositionList[i], recordingWorldSpace.RotationList[i], recordingWorldSpace.ScaleList[i]);
            }
            else if (recordingWorldSpaceCamera != null)
            {
                AddTransformToRow(row, recordingWorldSpaceCamera.PositionList[i], recordingWorldSpaceCamera.RotationList[i], recordingWorldSpaceCamera.ScaleList[i]);
                row.Add(recordingWorldSpaceCamera.FieldOfViewList[i]);
            }

            stringBuilder.Append(Environment.NewLine);
            // "R" writes the float so it parses back to the same value; for example, 1/3f becomes
            // 0.333333343. The invariant culture always uses '.', so commas only ever separate
            // columns.
            stringBuilder.Append(string.Join(",", row.ConvertAll(value => value.ToString("R", CultureInfo.InvariantCulture))));
        }

        // The importer splits lines on Environment.NewLine, so the file ends its lines the same way.
        File.WriteAllText(path, stringBuilder.ToString());
        SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Save, "Exported recording \"" + recordingModel.Name + "\" to \"" + path + "\"");
    }

    private void AddTransformToRow(List<float> row, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        // eulerAngles come back in the range 0 to 360, so a rotation of -90 degrees about Y is
        // written as 270.
        Vector3 eulerAngles = rotation.eulerAngles;
        row.AddRange(new float[] { position.x, position.y, position.z, eulerAngles.x, eulerAngles.y, eulerAngles.z, scale.x, scale.y, scale.z });
    }

    public void SaveAsHitFilmCompositeShot(SequenceModel sequenceModel)
    {
        string path = StandaloneFileBrowser.SaveFilePanel("Save as Composite Shot", string.Empty, sequenceModel.Name, _compositeShotExtensions);
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        ApplicationSettings applicationSettings = SingletonMonoBehaviour<PreferencesManager>.Instance.ApplicationSettings;
        HitFilmExporter.HitFilmExporterSettings hitFilmExporterSettings = new HitFilmExporter.HitFilmExporterSettings(sequenceModel.Name, applicationSettings.ExportHitFilmRigging, applicationSettings.ExportScale, applicationSettings.DoOnlyExportAnimatedData, sequenceModel.Format, applicationSettings.ExportResolution, 0);

        HitFilmExporter.HitFilmExporter hitFilmExporter = new HitFilmExporter.HitFilmExporter(hitFilmExporterSettings);
        hitFilmExporter.AddSequenceModelToExport(sequenceModel);
        // The current document's active camera is exported along with the sequence.
        hitFilmExporter.AddCameraModelToExport(_currentDocument.ActiveCamera);
        // Save runs only after both models have been added.
        hitFilmExporter.Save(path);

        SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Save, "Exported sequence \"" + sequenceModel.Name + "\" to \"" + path + "\"");
    }

    #endregion
}
