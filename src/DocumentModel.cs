/*
 * Holds one project: its assets, a set of cameras, and the active sequence and camera. Changes go
 * out through static events shared by every instance. Those events stay silent until
 * DocumentOpened runs with a listener attached, which marks the document open. New assets are
 * added by running commands through the command manager, after which the document is marked dirty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[Serializable]
public class DocumentModel {

  /// <summary>
  /// Stays false until DocumentOpened runs with an OnDocumentOpened listener attached; until then
  /// every change event below is suppressed.
  /// </summary>
  private bool _isOpen;
  
  private string _filePath = string.Empty;
  private bool _isDirty;
  
  public float Version { get; set; }
  public string Name { get; set; }
  public string FilePath { 
    get { 
      return _filePath;
    }
    set { 
      if (_filePath != value) {
        _filePath = value;
        // Name follows the file name without its extension, so a path ending in Intro.json makes
        // Name "Intro".
        Name = Path.GetFileNameWithoutExtension(value);
        DocumentAttributeChanged();
      }
    } 
  }
  [JsonIgnore]
  public bool IsDirty { 
    get {
      return _isDirty;
    }
    // Setting the flag raises no event.
    set {
      if (_isDirty != value) {
        _isDirty = value;
      }
    } 
  }
  public List<AssetModel> AssetModelList;
  private SequenceModel _activeSequence;
  public SequenceModel ActiveSequence {
    get {
      return _activeSequence;
    }
    set {
      if (_activeSequence != value) {
        _activeSequence = value;
        ActiveSequenceChanged();
      }
    }
  }
  public List<CameraModel> CameraModelList;
  private CameraModel _activeCamera = null;
  public CameraModel ActiveCamera {
    get {
      return _activeCamera;
    }
    set {
      if (_activeCamera != value) {
        _activeCamera = value;
        ActiveCameraChanged();
      }
    }
  }
  
  [JsonConstructor]
  DocumentModel() {
    _isOpen = false;
  }
  
  public DocumentModel(string name) {
    _isOpen = false;
    
    // Version is stamped from the running application only for new documents; the JSON constructor
    // leaves it to the deserializer.
    Version = ApplicationManager.Instance.Version;
    Name = name;
    
    AssetModelList = new List<AssetModel>();
    
    CameraModelList = new List<CameraModel>();
    // Builds one camera per CameraOrientation value, each already placed by its Reset.
    foreach (CameraOrientation cameraOrientation in Enum.GetValues(typeof(CameraOrientation))) {
      CameraModel cameraModel = new CameraModel(cameraOrientation);
      CameraModelList.Add(cameraModel);
      if (cameraModel.CameraOrientation == CameraOrientation.Free) {
        // Sets the backing field directly, so no ActiveCameraChanged runs during construction.
        _activeCamera = cameraModel;
      }
    }
  }
  
  public delegate void DocumentModelEvent(object sender, EventArgs e);
  /// <summary>
  /// Static, so a handler receives events from every document, and the sender tells them apart.
  /// </summary>
  static public event DocumentModelEvent OnDocumentOpened;
  public void DocumentOpened() {
    if (OnDocumentOpened != null) {
      _isOpen = true;
      OnDocumentOpened(this, new EventArgs());
      // Replays the active sequence, none included, so listeners that just opened the document get it.
      ActiveSequenceChanged();
    }
  }
  static public event DocumentModelEvent OnDocumentAttributeChanged;
  public void DocumentAttributeChanged() {
    if (OnDocumentAttributeChanged != null && _isOpen) {
      OnDocumentAttributeChanged(this, new EventArgs());
    }
  }
  
  static public event DocumentModelEvent OnAssetListChanged;
  public void AssetListChanged() {
    if (OnAssetListChanged != null && _isOpen) {
      OnAssetListChanged(this, new EventArgs());
    }
  }
  
  static public event DocumentModelEvent OnActiveSequenceChanged;
  public void ActiveSequenceChanged() {
    if (OnActiveSequenceChanged != null && _isOpen) {
      DocumentModelSequenceEventArgs eventArgs = new DocumentModelSequenceEventArgs();
      eventArgs.SequenceModel = ActiveSequence;
      OnActiveSequenceChanged(this, eventArgs);
    }
  }
  
  static public event DocumentModelEvent OnActiveCameraChanged;
  public void ActiveCameraChanged() {
    if (OnActiveCameraChanged != null && _isOpen) {
      OnActiveCameraChanged(this, new EventArgs());
    }
  }
  
  // Commands
  public SequenceModel AddSequenceAsset() {
    // Starts at 1 and counts existing assets whose exact type is SequenceModel, so with two
    // sequences the default name is "Sequence 3"; the number comes from a count, not from the
    // names already in use.
    int sequenceCount = 1;
    foreach (AssetModel assetModel in AssetModelList) {
      if (assetModel.GetType() == typeof(SequenceModel)) {
        sequenceCount++;
      }
    }
    string sequenceName = "Sequence " + sequenceCount.ToString();
    return AddSequenceAsset(sequenceName);
  }
  public SequenceModel AddSequenceAsset(string name) {
    SequenceModel sequenceModel = new SequenceModel(name);
    // The model is created here and handed to the command, and the same instance is returned to
    // the caller.
    CommandManager.Instance.ExecuteCommand(new AddSequence(this, sequenceModel));
    IsDirty = true;
    return sequenceModel;
  }
  public int GetRecordingNumber() {
    // One counter covers every asset with AssetType.Recording, whatever its kind, so after one
    // value recording and one position recording the next default is "Recording 3".
    int recordingCount = 1;
    foreach (AssetModel assetModel in AssetModelList) {
      if (assetModel.AssetType == AssetType.Recording) {
        recordingCount++;
      }
    }
    return recordingCount;
  }
  public RecordingValue AddRecordingValueAsset() {
    // Each recording adder uses this shared numbering, so the kind of recording does not affect
    // its default name.
    int recordingNumber = GetRecordingNumber();
    string recordingName = "Recording " + recordingNumber.ToString();
    return AddRecordingValueAsset(recordingName);
  }
  public RecordingValue AddRecordingValueAsset(string name) {
    RecordingValue recordingValue = new RecordingValue(name);
    CommandManager.Instance.ExecuteCommand(new AddRecording(this, recordingValue));
    IsDirty = true;
    return recordingValue;
  }
  public RecordingPosition AddRecordingPositionAsset() {
    int recordingNumber = GetRecordingNumber();
    string recordingName = "Recording " + recordingNumber.ToString();
    return AddRecordingPositionAsset(recordingName);
  }
  public RecordingPosition AddRecordingPositionAsset(string name) {
    RecordingPosition recordingPosition = new RecordingPosition(name);
    CommandManager.Instance.ExecuteCommand(new AddRecording(this, recordingPosition));
    IsDirty = true;
    return recordingPosition;
  }
  public RecordingWorldSpace AddRecordingWorldSpace() {
    int recordingNumber = GetRecordingNumber();
    string recordingName = "Recording " + recordingNumber.ToString();
    return AddRecordingWorldSpace(recordingName);
  }
  public RecordingWorldSpace AddRecordingWorldSpace(string name) {
    RecordingWorldSpace recordingWorldSpace = new RecordingWorldSpace(name);
    CommandManager.Instance.ExecuteCommand(new AddRecording(this, recordingWorldSpace));
    IsDirty = true;
    return recordingWorldSpace;
  }
  public RecordingWorldSpaceCamera AddRecordingWorldSpaceCamera() {
    int recordingNumber = GetRecordingNumber();
    string recordingName = "Recording " + recordingNumber.ToString();
    return AddRecordingWorldSpaceCamera(recordingName);
  }
  public RecordingWorldSpaceCamera AddRecordingWorldSpaceCamera(string name) {
    RecordingWorldSpaceCamera recordingWorldSpaceCamera = new RecordingWorldSpaceCamera(name);
    CommandManager.Instance.ExecuteCommand(new AddRecording(this, recordingWorldSpaceCamera));
    IsDirty = true;
    return recordingWorldSpaceCamera;
  }
  /// <summary>
  /// Takes a recording built elsewhere; like the other adders it runs through the command manager
  /// and then marks the document dirty.
  /// </summary>
  public void AddRecording(RecordingModel recordingModel) {
    CommandManager.Instance.ExecuteCommand(new AddRecording(this, recordingModel));
    IsDirty = true;
  }
}

/// <summary>
/// Carries the sequence that became active, which may be null when none is.
/// </summary>
public class DocumentModelSequenceEventArgs : EventArgs {
  public SequenceModel SequenceModel;
}
