/*
 * Imports a CSV file into the open document as one recording, choosing the recording kind from
 * which columns the header row names. The header is scanned for column indices, and a fixed
 * priority picks camera, world-space, 2D position or single-value data. GetValuesFromIndex reads
 * each needed column into a float list. The matching Add method then wraps "add recording" and
 * "add samples" in one MultiCommand run through the CommandManager. The target document is cached
 * from the document-opened event, so a document must have been opened while this component was
 * enabled; otherwise the commands receive a null document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class CSVImportManager : SingletonMonoBehaviour<CSVImportManager>
{
    /// <summary>
    /// Set only by DocumentModel_OnDocumentOpened; stays null until a document-opened event arrives
    /// after OnEnable.
    /// </summary>
    private DocumentModel _currentDocument;

    /// <summary>
    /// Returns the created recording, or null after posting a Critical message when the file has no
    /// data rows, no time column, or no usable column set. Read and parse failures are not caught:
    /// a missing file throws from File.ReadAllText, and a non-numeric cell throws FormatException
    /// from GetValuesFromIndex. Both happen before any command runs, so nothing is added to the
    /// document then.
    /// </summary>
    public RecordingModel ImportCsvToRecordingModel(string documentPath)
    {
        // Load txt file
        string csvData = File.ReadAllText(documentPath);

        // Load name from path
        string nameFromPath = Path.GetFileName(documentPath);

        // Convert txt to StringArrayList
        QuickAndDirtyCsvParser rows = new QuickAndDirtyCsvParser(csvData, ",");

        // Make sure there is something to parse
        if (rows.Count > 1)
        {
            // Get index values of columns
            int timeIndex = -1;

            // -1 means no header matched; otherwise each index holds the last column whose header
            // matched, since later columns overwrite earlier ones.
            int positionXIndex = -1;
            int positionYIndex = -1;

            int positionZIndex = -1;

            int rotationXIndex = -1;
            int rotationYIndex = -1;

            int rotationZIndex = -1;

            int scaleXIndex = -1;
            int scaleYIndex = -1;

            int scaleZIndex = -1;

            int fovIndex = -1;
            int valueIndex = -1;

            // These flags are derived from the indices only after the header scan; hasPosition2d
            // is set only when position X and Y exist but Z does not.
            bool hasPosition2d = false;
            bool hasPosition3d = false;

            bool hasRotation3d = false;
            bool hasScale3d = false;

            bool hasFieldOfView = false;

            bool hasValue = false;

            // Row 0 is always treated as the header, and every later row as one sample.
            string[] headerRow = rows[0];

            for (int i = 0; i < headerRow.Length; i++)
            {
                string header = headerRow[i];
                // Matching is a case-insensitive substring search, so "Time", "time_s" and
                // "Timestamp" all count as the time column.
                if (header.ToUpper().Contains("time".ToUpper()))
                {
                    timeIndex = i;
                }

                string valueToCheck = "position";

                // A header counts for an axis when it contains both the group word and the axis
                // letter anywhere, and each header is tested against every group and axis. One
                // column can therefore fill several indices: "PositionXY" sets both positionXIndex
                // and positionYIndex.
                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("x".ToUpper()))
                {
                    positionXIndex = i;
                }
                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("y".ToUpper()))
                {
                    positionYIndex = i;
                }
                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("z".ToUpper()))
                {
                    positionZIndex = i;
                }

                valueToCheck = "rotation";

                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("x".ToUpper()))
                {
                    rotationXIndex = i;
                }
                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("y".ToUpper()))
                {
                    rotationYIndex = i;
                }
                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("z".ToUpper()))
                {
                    rotationZIndex = i;
                }

                valueToCheck = "scale";

                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("x".ToUpper()))
                {
                    scaleXIndex = i;
                }
                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("y".ToUpper()))
                {
                    scaleYIndex = i;
                }
                if (header.ToUpper().Contains(valueToCheck.ToUpper()) && header.ToUpper().Contains("z".ToUpper()))
                {
                    scaleZIndex = i;
                }

                // Either "fov" or both "field" and "view" select the field-of-view column, and the
                // later matching column is kept.
                if (header.ToUpper().Contains("fov".ToUpper()))
                {
                    fovIndex = i;
                }

                if (header.ToUpper().Contains("field".ToUpper()) && header.ToUpper().Contains("view".ToUpper()))
                {
                    fovIndex = i;
                }

                // Any header containing "value" counts, for example "Value" or "ValueA".
                if (header.ToUpper().Contains("value".ToUpper()))
                {
                    valueIndex = i;
                }
            }

            // Without a time column nothing is imported, because every recording kind below needs
            // the time list.
            if (timeIndex != -1)
            {
                // Holds one entry per data row, that is rows.Count - 1 values.
                List<float> timeList = GetValuesFromIndex(rows, timeIndex);

                // A 3D position takes precedence over 2D, so a file with X, Y and Z position
                // columns never takes the 2D branch, even when rotation or scale is incomplete.
                if (positionXIndex != -1 && positionYIndex != -1 && positionZIndex != -1)
                {
                    hasPosition3d = true;
                }
                else if (positionXIndex != -1 && positionYIndex != -1)
                {
                    hasPosition2d = true;
                }

                if (rotationXIndex != -1 && rotationYIndex != -1 && rotationZIndex != -1)
                {
                    hasRotation3d = true;
                }

                if (scaleXIndex != -1 && scaleYIndex != -1 && scaleZIndex != -1)
                {
                    hasScale3d = true;
                }

                if (fovIndex != -1)
                {
                    hasFieldOfView = true;
                }

                if (valueIndex != -1)
                {
                    hasValue = true;
                }

                // Kinds are tried from richest to poorest. Example: headers Time, PositionX,
                // PositionY, PositionZ, Value have a 3D position but no rotation, so neither
                // world-space branch applies. hasPosition2d is false, and the file imports as a
                // value recording of the Value column.
                if (hasPosition3d && hasRotation3d && hasScale3d && hasFieldOfView)
                {
                    List<float> positionXList = GetValuesFromIndex(rows, positionXIndex);
                    List<float> positionYList = GetValuesFromIndex(rows, positionYIndex);
                    List<float> positionZList = GetValuesFromIndex(rows, positionZIndex);
                    List<Vector3> positionList = new List<Vector3>();

                    // All column lists are read from the same rows, so they share the length of
                    // positionXList, and index i in each refers to the same CSV row.
                    for (int i = 0; i < positionXList.Count; i++)
                    {
                        positionList.Add(new Vector3(positionXList[i], positionYList[i], positionZList[i]));
                    }

                    List<float> rotationXList = GetValuesFromIndex(rows, rotationXIndex);
                    List<float> rotationYList = GetValuesFromIndex(rows, rotationYIndex);
                    List<float> rotationZList = GetValuesFromIndex(rows, rotationZIndex);
                    List<SerializableQuaternion> rotationList = new List<SerializableQuaternion>();

                    for (int i = 0; i < rotationXList.Count; i++)
                    {
                        // The three columns are Euler angles in degrees for Quaternion.Euler. Each
                        // result is stored through the conversion from Quaternion to
                        // SerializableQuaternion that adding to this list requires.
                        rotationList.Add(Quaternion.Euler(rotationXList[i], rotationYList[i], rotationZList[i]));
                    }

                    List<float> scaleXList = GetValuesFromIndex(rows, scaleXIndex);
                    List<float> scaleYList = GetValuesFromIndex(rows, scaleYIndex);
                    List<float> scaleZList = GetValuesFromIndex(rows, scaleZIndex);
                    List<Vector3> scaleList = new List<Vector3>();

                    for (int i = 0; i < scaleXList.Count; i++)
                    {
                        scaleList.Add(new Vector3(scaleXList[i], scaleYList[i], scaleZList[i]));
                    }

                    // Field of view stays a plain float per row and is passed on unchanged.
                    List<float> fieldOfViewList = GetValuesFromIndex(rows, fovIndex);

                    return AddRecordingWorldSpaceCamera(nameFromPath, positionList, rotationList, scaleList, fieldOfViewList, timeList);
                }
                else if (hasPosition3d && hasRotation3d && hasScale3d)
                {
                    List<float> positionXList = GetValuesFromIndex(rows, positionXIndex);
                    List<float> positionYList = GetValuesFromIndex(rows, positionYIndex);
                    List<float> positionZList = GetValuesFromIndex(rows, positionZIndex);
                    List<Vector3> positionList = new List<Vector3>();

                    for (int i = 0; i < positionXList.Count; i++)
                    {
                        positionList.Add(new Vector3(positionXList[i], positionYList[i], positionZList[i]));
                    }

                    List<float> rotationXList = GetValuesFromIndex(rows, rotationXIndex);
                    List<float> rotationYList = GetValuesFromIndex(rows, rotationYIndex);
                    List<float> rotationZList = GetValuesFromIndex(rows, rotationZIndex);
                    List<SerializableQuaternion> rotationList = new List<SerializableQuaternion>();

                    for (int i = 0; i < rotationXList.Count; i++)
                    {
                        rotationList.Add(Quaternion.Euler(rotationXList[i], rotationYList[i], rotationZList[i]));
                    }

                    List<float> scaleXList = GetValuesFromIndex(rows, scaleXIndex);
                    List<float> scaleYList = GetValuesFromIndex(rows, scaleYIndex);
                    List<float> scaleZList = GetValuesFromIndex(rows, scaleZIndex);
                    List<Vector3> scaleList = new List<Vector3>();

                    for (int i = 0; i < scaleXList.Count; i++)
                    {
                        scaleList.Add(new Vector3(scaleXList[i], scaleYList[i], scaleZList[i]));
                    }

                    return AddRecordingWorldSpace(nameFromPath, positionList, rotationList, scaleList, timeList);
                }
                else if (hasPosition2d)
                {
                    // Only X and Y are read here, since this branch is reached only when no Z
                    // position column was found.
                    List<float> positionXList = GetValuesFromIndex(rows, positionXIndex);
                    List<float> positionYList = GetValuesFromIndex(rows, positionYIndex);
                    List<Vector2> positionList = new List<Vector2>();

                    for (int i = 0; i < positionXList.Count; i++)
                    {
                        positionList.Add(new Vector2(positionXList[i], positionYList[i]));
                    }

                    return AddRecordingPositionAsset(nameFromPath, positionList, timeList);
                }
                else if (hasValue)
                {
                    // Only the value and time columns are used; any other columns in the file are
                    // ignored.
                    List<float> valueList = GetValuesFromIndex(rows, valueIndex);

                    return AddRecordingValueAsset(nameFromPath, valueList, timeList);
                }
                else
                {
                    // Reached when a time column exists but no kind's column set is complete, for
                    // example position X without Y and no value column.
                    SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Critical, nameFromPath + " could not be imported as there was not a valid set of header values within the first row.");
                }
            }
            else
            {
                SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Critical, nameFromPath + " could not be imported as there was no 'Time' column.");
            }
        }
        else
        {
            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Critical, nameFromPath + " could not be imported as there were no rows to parse.");
        }

        return null;
    }

    /// <summary>
    /// AddRecording is queued before the sample command, so the recording is in the document before
    /// its samples are added. Wrapping both in a MultiCommand hands the whole import to the
    /// CommandManager as one command.
    /// </summary>
    private RecordingValue AddRecordingValueAsset(string name, List<float> valueList, List<float> timeList)
    {
        List<Command> CommandList = new List<Command>();

        // Add Recording
        RecordingValue recordingValue = new RecordingValue(name);
        // _currentDocument is passed as it stands, including null when no document has been opened
        // since OnEnable.
        Command addRecording = new AddRecording(_currentDocument, recordingValue);
        CommandList.Add(addRecording);

        // Add Value Samples
        Command addRecordingValueSamples = new AddValueSamples(recordingValue, valueList, timeList);
        CommandList.Add(addRecordingValueSamples);

        //Execute Multi Command
        SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new MultiCommand(CommandList));

        // The returned object is the same instance the queued commands reference.
        return recordingValue;
    }

    /// <summary>
    /// Same two-step pattern as AddRecordingValueAsset, with 2D position samples.
    /// </summary>
    private RecordingPosition AddRecordingPositionAsset(string name, List<Vector2> positionList, List<float> timeList)
    {
        List<Command> CommandList = new List<Command>();

        // Add Recording
        RecordingPosition recordingPosition = new RecordingPosition(name);
        Command addRecording = new AddRecording(_currentDocument, recordingPosition);
        CommandList.Add(addRecording);

        // Add Position Samples
        Command addRecordingPositionSamples = new AddPositionSamples(recordingPosition, positionList, timeList);
        CommandList.Add(addRecordingPositionSamples);

        //Execute Multi Command
        SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new MultiCommand(CommandList));

        return recordingPosition;
    }

    /// <summary>
    /// Same two-step pattern, with position, rotation and scale samples that share the time list.
    /// </summary>
    private RecordingWorldSpace AddRecordingWorldSpace(string name, List<Vector3> positionList, List<SerializableQuaternion> rotationList, List<Vector3> scaleList, List<float> timeList)
    {
        List<Command> CommandList = new List<Command>();

        // Add Recording
        RecordingWorldSpace recordingWorldSpace = new RecordingWorldSpace(name);
        Command addRecording = new AddRecording(_currentDocument, recordingWorldSpace);
        CommandList.Add(addRecording);

        // Add World Space Samples
        Command addRecordingPositionSamples = new AddWorldSpaceSamples(recordingWorldSpace, positionList, rotationList, scaleList, timeList);
        CommandList.Add(addRecordingPositionSamples);

        //Execute Multi Command
        SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new MultiCommand(CommandList));

        return recordingWorldSpace;
    }

    /// <summary>
    /// Same two-step pattern, adding field of view to the world-space samples.
    /// </summary>
    private RecordingWorldSpaceCamera AddRecordingWorldSpaceCamera(string name, List<Vector3> positionList, List<SerializableQuaternion> rotationList, List<Vector3> scaleList, List<float> fieldOfViewList, List<float> timeList)
    {
        List<Command> CommandList = new List<Command>();

        // Add Recording
        RecordingWorldSpaceCamera recordingWorldSpaceCamera = new RecordingWorldSpaceCamera(name);
        Command addRecording = new AddRecording(_currentDocument, recordingWorldSpaceCamera);
        CommandList.Add(addRecording);

        // Add World Space Camera Samples
        Command addRecordingWorldSpaceCameraSamples = new AddWorldSpaceCameraSamples(recordingWorldSpaceCamera, positionList, rotationList, scaleList, fieldOfViewList, timeList);
        CommandList.Add(addRecordingWorldSpaceCameraSamples);

        //Execute Multi Command
        SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new MultiCommand(CommandList));

        return recordingWorldSpaceCamera;
    }

    /// <summary>
    /// Parses column index of every row after the header with the invariant culture, so "0.25"
    /// gives 0.25f whatever the machine's locale. An empty or non-numeric cell throws
    /// FormatException, and a row with fewer than index + 1 fields throws IndexOutOfRangeException.
    /// The result has Count - 1 entries.
    /// </summary>
    private List<float> GetValuesFromIndex(QuickAndDirtyCsvParser stringArrayList, int index)
    {
        List<float> tempFloatList = new List<float>();

        for (int i = 1; i < stringArrayList.Count; i++)
        {
            string[] stringArray = stringArrayList[i];
            string stringValue = stringArray[index];
            float floatValue = float.Parse(stringValue, CultureInfo.InvariantCulture);
            tempFloatList.Add(floatValue);
        }

        return tempFloatList;
    }

    private void OnEnable()
    {
        // The event is static, so it can notify this instance only while subscribed here.
        DocumentModel.OnDocumentOpened += DocumentModel_OnDocumentOpened;
    }

    private void DocumentModel_OnDocumentOpened(object sender, EventArgs e)
    {
        // The document is read from the ApplicationManager rather than from the sender.
        _currentDocument = SingletonMonoBehaviour<ApplicationManager>.Instance.CurrentDocument;
    }

    private void OnDisable()
    {
        // Unsubscribing keeps the static event from calling a disabled instance.
        DocumentModel.OnDocumentOpened -= DocumentModel_OnDocumentOpened;
    }
}
