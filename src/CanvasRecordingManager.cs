/*
 * Collects the samples of one recording at a time and saves them into the open document through
 * CommandManager. A Start state change records its sender as the recorder. Position and
 * world-space samples from that sender are buffered. A Stop from it turns the buffered samples
 * into a new recording plus its samples, executed together as one MultiCommand. A Cancel from the
 * recorder discards the buffers. Events come from both CanvasManager and FXServer, and the target
 * document is replaced whenever DocumentModel reports that one was opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CanvasRecordingManager : SingletonMonoBehaviour<CanvasRecordingManager>
{
    /// <summary>
    /// Set only when a document-opened event arrives, and null until then.
    /// </summary>
    DocumentModel _currentDocument;
    /// <summary>
    /// The recorder of the current recording, compared by reference; null when no recording is
    /// running.
    /// </summary>
    object _sender = null;
    /// <summary>
    /// Both buffers are filled between Start and Stop and cleared whenever a recording ends.
    /// </summary>
    List<RecordingPositionSample> _positionSampleList = new List<RecordingPositionSample>();
    List<RecordingWorldSpaceSample> _worldSpaceSampleList = new List<RecordingWorldSpaceSample>();

    #region Recording

    private void StartRecording(object sender)
    {
        // The first Start wins; any later Start, even from the same sender, only produces a
        // warning and does not take over.
        if (_sender == null)
        {
            _sender = sender;
        }
        else
        {
            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Warning, "More than one device is trying to record at the same time.");
        }
    }

    /// <summary>
    /// Only the recording sender's stop saves; a stop from any other sender is ignored. If both
    /// lists hold samples, only the 2D samples are saved and the 3D samples are cleared.
    /// </summary>
    private void SaveRecording(object sender)
    {
        if (sender != _sender)
        {
            return;
        }

        // Record a new position sample if we have one. Before any document opens there is none
        // to add to, and the samples are dropped.
        if (_positionSampleList.Count > 0 && _currentDocument != null)
        {
            // Putting both commands in one MultiCommand executes the new recording and its samples
            // as a single command.
            List<Command> commands = new List<Command>();
            // For example, a recording number of 3 gives the name "Recording 3".
            int recordingNumber = _currentDocument.GetRecordingNumber();
            string recordingName = "Recording " + recordingNumber;
            RecordingPosition newRecording = new RecordingPosition(recordingName);
            Command addRecordingCommand = new AddRecording(_currentDocument, newRecording);
            commands.Add(addRecordingCommand);

            // Convert the sample list to a position array and a times list
            List<Vector2> positions = new List<Vector2>();
            List<float> times = new List<float>();

            // Splits the samples into parallel lists, so index i in positions and in times comes
            // from the same sample.
            for (int i = 0; i < _positionSampleList.Count; i++)
            {
                positions.Add(_positionSampleList[i].Position);
                times.Add(_positionSampleList[i].Time);
            }

            Command addSampleCommand = new AddPositionSamples(newRecording, positions, times);
            commands.Add(addSampleCommand);
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new MultiCommand(commands));
        }
        else if (_worldSpaceSampleList.Count > 0 && _currentDocument != null)
        {
            // Reached only when no 2D samples were buffered; it takes the same steps with
            // position, rotation, scale and time.
            List<Command> commands = new List<Command>();
            int recordingNumber = _currentDocument.GetRecordingNumber();
            string recordingName = "Recording " + recordingNumber;
            RecordingWorldSpace newRecording = new RecordingWorldSpace(recordingName);
            Command addRecordingCommand = new AddRecording(_currentDocument, newRecording);
            commands.Add(addRecordingCommand);

            // Convert the sample list to lists
            List<Vector3> positions = new List<Vector3>();
            List<SerializableQuaternion> rotations = new List<SerializableQuaternion>();
            List<Vector3> scales = new List<Vector3>();
            List<float> times = new List<float>();

            for (int i = 0; i < _worldSpaceSampleList.Count; i++)
            {
                positions.Add(_worldSpaceSampleList[i].Position);
                rotations.Add(_worldSpaceSampleList[i].Rotation);
                scales.Add(_worldSpaceSampleList[i].Scale);
                times.Add(_worldSpaceSampleList[i].Time);
            }

            Command addSampleCommand = new AddWorldSpaceSamples(newRecording, positions, rotations, scales, times);
            commands.Add(addSampleCommand);
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new MultiCommand(commands));
        }

        // The reset runs whether or not anything was saved, so a Stop with no samples or no
        // document still ends the recording.
        _sender = null;
        _positionSampleList.Clear();
        _worldSpaceSampleList.Clear();
    }

    private void KillRecording(object sender)
    {
        // Only the recording sender can cancel its recording.
        if (sender != _sender)
        {
            return;
        }

        // Discards the buffered samples without creating any command.
        _sender = null;
        _positionSampleList.Clear();
        _worldSpaceSampleList.Clear();
    }

    #endregion

    #region Events

    public void OnEnable()
    {
        // Add listeners to world-based events
        CanvasManager.OnRecordingStateChangeReceived += CanvasManager_OnRecordingStateChangeReceived;
        CanvasManager.OnPositionSampleReceived += CanvasManager_OnPositionSampleReceived;
        CanvasManager.OnWorldSpaceSampleReceived += CanvasManager_OnWorldSpaceSampleReceived;

        // Add listeners to Hydra-based events
        FXServer.OnRecordingStateChangeReceived += CanvasManager_OnRecordingStateChangeReceived;
        FXServer.OnPositionSampleReceived += CanvasManager_OnPositionSampleReceived;
        FXServer.OnWorldSpaceSampleReceived += CanvasManager_OnWorldSpaceSampleReceived;

        // Document events
        DocumentModel.OnDocumentOpened += DocumentModel_OnDocumentOpened;
    }

    /// <summary>
    /// States without a case do nothing.
    /// </summary>
    private void CanvasManager_OnRecordingStateChangeReceived(object sender, RecordingStateChange recordingStateChange)
    {
        switch (recordingStateChange.RecordingState)
        {
            case RecordingState.Start:
                {
                    StartRecording(sender);
                    break;
                }

            case RecordingState.Stop:
                {
                    SaveRecording(sender);
                    break;
                }

            case RecordingState.Cancel:
                {
                    KillRecording(sender);
                    break;
                }
        }
    }

    private void CanvasManager_OnPositionSampleReceived(object sender, RecordingPositionSample position2DSample)
    {
        // Any sample whose sender is not the recorder, including one that arrives while no
        // recording is running, is dropped with a warning instead of being buffered.
        if (sender == _sender)
        {
            _positionSampleList.Add(position2DSample);
        }
        else
        {
            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Warning, "More than one device is trying to record at the same time.");
        }
    }

    private void CanvasManager_OnWorldSpaceSampleReceived(object sender, RecordingWorldSpaceSample position3DSample)
    {
        if (sender == _sender)
        {
            _worldSpaceSampleList.Add(position3DSample);
        }
        else
        {
            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Warning, "More than one device is trying to record at the same time.");
        }
    }

    private void DocumentModel_OnDocumentOpened(object sender, EventArgs e)
    {
        // Reads the document from ApplicationManager rather than from the event's sender.
        _currentDocument = SingletonMonoBehaviour<ApplicationManager>.Instance.CurrentDocument;
    }

    /// <summary>
    /// Removes each subscription made in OnEnable, so a disabled manager receives no events.
    /// </summary>
    public void OnDisable()
    {
        // Remove listeners from world-based events
        CanvasManager.OnRecordingStateChangeReceived -= CanvasManager_OnRecordingStateChangeReceived;
        CanvasManager.OnPositionSampleReceived -= CanvasManager_OnPositionSampleReceived;
        CanvasManager.OnWorldSpaceSampleReceived -= CanvasManager_OnWorldSpaceSampleReceived;

        // Remove listeners from Hydra-based events
        FXServer.OnRecordingStateChangeReceived -= CanvasManager_OnRecordingStateChangeReceived;
        FXServer.OnPositionSampleReceived -= CanvasManager_OnPositionSampleReceived;
        FXServer.OnWorldSpaceSampleReceived -= CanvasManager_OnWorldSpaceSampleReceived;

        // Remove listeners from document events
        DocumentModel.OnDocumentOpened -= DocumentModel_OnDocumentOpened;
    }

    #endregion
}
