/*
 * Builds, saves and reloads a generated test document at startup. PostStart, scheduled from Start,
 * creates four recordings filled through CommandManager commands and adds two sequences whose
 * tracks reference those recordings. It then saves the document to the desktop and, when enabled,
 * reloads it and compares both versions by their JSON serialization. Next it reopens the file as
 * the current document with its first sequence active, optionally shows a three-button dialog, and
 * imports a CSV from the data folder. The generators return evenly spaced or random samples
 * depending on IsDataLinear, and TimeData supplies the matching timestamps.
 */
using System.Collections.Generic;
using UnityEngine;

public class DocumentTest : MonoBehaviour
{
    /// <summary>
    /// Master switch: when false, PostStart does nothing at all, including the dialog and CSV
    /// steps, which sit inside the same block.
    /// </summary>
    public bool DoBuildTestDocument = true;

    /// <summary>
    /// Lower bound for each recording's sample count. The generators divide by the count, but with
    /// zero their loops never run and they return empty lists.
    /// </summary>
    public int MinFakeSamples = 10;

    public int MaxFakeSamples = 50;

    public bool DoCompareSaveAndLoad = true;

    public bool DoTestDialogManager = true;

    /// <summary>
    /// When true, every generator except TimeData produces evenly spaced values; when false, they
    /// use Random.Range.
    /// </summary>
    public bool IsDataLinear = true;

    private void Start()
    {
        // Invoke finds PostStart by its name, so renaming the method without updating this string
        // stops it from running.
        Invoke("PostStart", 0.1f);
    }

    private void PostStart()
    {
        if (DoBuildTestDocument)
        {
            DocumentModel documentModel = new DocumentModel("TestDocument");
            RecordingValue rvam = documentModel.AddRecordingValueAsset();
            RecordingPosition rpam = documentModel.AddRecordingPositionAsset();
            RecordingWorldSpace rwsm = documentModel.AddRecordingWorldSpace();
            RecordingWorldSpaceCamera rwscm = documentModel.AddRecordingWorldSpaceCamera();
            // The int overload of Random.Range excludes its maximum, so counts run from
            // MinFakeSamples to MaxFakeSamples − 1 (10 to 49 by default). A fresh count is drawn
            // for each recording, and within one command every generator gets the same count so
            // values and times line up.
            int randomSamples = Random.Range(MinFakeSamples, MaxFakeSamples);
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new AddValueSamples(rvam, Value1DData(randomSamples), TimeData(randomSamples)));

            randomSamples = Random.Range(MinFakeSamples, MaxFakeSamples);
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new AddPositionSamples(rpam, Position2DData(randomSamples), TimeData(randomSamples)));

            randomSamples = Random.Range(MinFakeSamples, MaxFakeSamples);
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new AddWorldSpaceSamples(rwsm, Position3DData(randomSamples), Rotation3DData(randomSamples), Scale3DData(randomSamples), TimeData(randomSamples)));

            randomSamples = Random.Range(MinFakeSamples, MaxFakeSamples);
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new AddWorldSpaceCameraSamples(rwscm, Position3DData(randomSamples), Rotation3DData(randomSamples), Scale3DData(randomSamples), FieldOfViewData(randomSamples), TimeData(randomSamples)));



            SequenceModel sequenceModel = documentModel.AddSequenceAsset();
            TrackModel trackModelX = sequenceModel.AddTrack(DestinationDimension.Position, Axis.X);
            TrackModel trackModelY = sequenceModel.AddTrack(DestinationDimension.Position, Axis.Y);

            ItemModel item0TrackX = trackModelX.AddItem(sequenceModel, rwsm, SourceDimension.Position3D, Axis.X);
            // The three extra arguments are all offset by rwsm.Duration + 1, with the last one
            // also adding rpam.Duration; for durations 2 and 3 they are 3, 3 and 6.
            trackModelX.AddItem(sequenceModel, rpam, SourceDimension.Position2D, Axis.X, rwsm.Duration + 1, rwsm.Duration + 1, rwsm.Duration + 1 + rpam.Duration);
            trackModelY.AddItem(sequenceModel, rpam, SourceDimension.Position2D, Axis.Y);

            // The invert modifier is added through a command only when the item reports support
            // for it; the track-level modifier below is guarded the same way.
            if (item0TrackX.IsModifierModelSupported(typeof(InvertModifierModel)))
            {
                SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new AddModifier(sequenceModel, item0TrackX, new InvertModifierModel(0f)));
            }


            if (trackModelY.IsModifierModelSupported(typeof(InvertModifierModel)))
            {
                SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new AddModifier(sequenceModel, trackModelY, new InvertModifierModel(0f)));
            }

            // This second sequence repeats the first one's tracks and items but gets no modifiers,
            // so the two sequences serialize differently.
            SequenceModel sequenceModel2 = documentModel.AddSequenceAsset();
            TrackModel trackModelX2 = sequenceModel2.AddTrack(DestinationDimension.Position, Axis.X);
            TrackModel trackModelY2 = sequenceModel2.AddTrack(DestinationDimension.Position, Axis.Y);

            trackModelX2.AddItem(sequenceModel2, rwsm, SourceDimension.Position3D, Axis.X);
            trackModelX2.AddItem(sequenceModel2, rpam, SourceDimension.Position2D, Axis.X, rwsm.Duration + 1, rwsm.Duration + 1, rwsm.Duration + 1 + rpam.Duration);
            trackModelY2.AddItem(sequenceModel2, rpam, SourceDimension.Position2D, Axis.Y);


            var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

            // The path is joined with a backslash separator instead of Path.Combine.
            var fullPath = path + "\\TestDocument.act";

            SingletonMonoBehaviour<ApplicationManager>.Instance.SaveDocument(documentModel, fullPath);
            Debug.Log("UnitTestManager: TestDocument has been built and saved at " + fullPath);

            if (DoCompareSaveAndLoad)
            {
                // Reopens the saved file and compares it with the in-memory document; passing true
                // also writes both JSON strings to the desktop.
                DocumentModel newDocumentModel = SingletonMonoBehaviour<ApplicationManager>.Instance.OpenDocument(fullPath);
                if (newDocumentModel != null)
                {
                    Debug.Log("UnitTestManager: TestDocument was opened from " + fullPath);
                    if (SerializeComparison(documentModel, newDocumentModel, true))
                    {
                        Debug.Log("UnitTestManager: SUCCESS! Reloaded document is the same as document in memory");
                    }
                    else
                    {
                        Debug.Log("UnitTestManager: FAILURE! Reloaded document is NOT the same as document in memory");
                    }
                }
                else
                {
                    Debug.Log("UnitTestManager: Couldn't open the saved document, it returned null");
                }
            }

            // The file is opened a second time, independently of the comparison, so this step runs
            // even when DoCompareSaveAndLoad is false; a null result skips it.
            DocumentModel newDocument = SingletonMonoBehaviour<ApplicationManager>.Instance.OpenDocument(fullPath);
            if (newDocument != null)
            {
                SingletonMonoBehaviour<ApplicationManager>.Instance.CurrentDocument = newDocument;

                SequenceModel sequenceModel1 = null;
                foreach (AssetModel assetModel in newDocument.AssetModelList)
                {
                    // The exact type check matches only SequenceModel, not subclasses, and the
                    // break keeps the first match in AssetModelList order.
                    if (assetModel.GetType() == typeof(SequenceModel))
                    {
                        sequenceModel1 = (SequenceModel)assetModel;
                        break;
                    }
                }

                // If no sequence was found, ActiveSequence keeps whatever value OpenDocument left
                // it with.
                if (sequenceModel1 != null)
                {
                    newDocument.ActiveSequence = sequenceModel1;
                }
            }

            if (DoTestDialogManager)
            {
                DialogManager dialogManager = DialogManager.Instance;
                if (dialogManager != null)
                {
                    dialogManager.SetTitle("This is a test title");
                    dialogManager.SetMessage("But I must explain to you how all this mistaken idea of denouncing pleasure and praising pain was born and I will give you a complete account of the system, and expound the actual teachings of the great explorer of the truth, the master-builder of human happiness.");
                    dialogManager.SetPriority(DialogPriority.Information);
                    // All three buttons share MessageBoxCallback, which tells them apart only by
                    // the ButtonRole it receives.
                    dialogManager.AddLeftButton("Escape", MessageBoxCallback, ButtonRole.Escape);
                    dialogManager.AddMiddleButton("None", MessageBoxCallback, ButtonRole.None);
                    dialogManager.AddRightButton("Execute", MessageBoxCallback, ButtonRole.Execute);
                    dialogManager.Show();
                }
            }


            // Application.dataPath is the project's Assets folder in the editor and the data
            // folder in a player build.
            string CSVpath = Application.dataPath + "/test.csv";
            RecordingModel recording = SingletonMonoBehaviour<CSVImportManager>.Instance.ImportCsvToRecordingModel(CSVpath);
            if (recording != null)
            {
                Debug.Log("RecordingModel was created from CSV successfully");
            }
            else
            {
                Debug.Log("Could not create RecordingModel from CSV");
            }

        }

    }

    /// <summary>
    /// Logs the role of whichever dialog button was pressed.
    /// </summary>
    public void MessageBoxCallback(ButtonRole buttonRole)
    {
        Debug.Log(buttonRole);
    }

    private void Update()
    {

    }

    /// <summary>
    /// Compares two objects by serializing both with the same Json.NET settings and testing the
    /// strings for exact equality. Any difference in member values, collection order or number
    /// formatting therefore counts as a mismatch.
    /// </summary>
    public bool SerializeComparison(object obj1, object obj2, bool saveSerialized)
    {
        // PreserveReferencesHandling.Objects writes $id/$ref markers numbered in traversal order,
        // so equal graphs receive equal ids. TypeNameHandling.Auto adds $type wherever the runtime
        // type differs from the declared one, which makes subtype differences show up in the
        // comparison.
        Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            PreserveReferencesHandling = Newtonsoft.Json.PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto
        };

        Newtonsoft.Json.Formatting preferredFormat = Newtonsoft.Json.Formatting.None;
        var serObj1 = Newtonsoft.Json.JsonConvert.SerializeObject(obj1, preferredFormat, settings);
        var serObj2 = Newtonsoft.Json.JsonConvert.SerializeObject(obj2, preferredFormat, settings);

        var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

        // File.CreateText replaces any existing file. Both files are written before the
        // comparison, whatever its outcome.
        if (saveSerialized)
        {
            System.IO.StreamWriter writer1 = System.IO.File.CreateText(path + "\\seralized1.act");
            writer1.Write(serObj1);
            writer1.Close();

            System.IO.StreamWriter writer2 = System.IO.File.CreateText(path + "\\seralized2.act");
            writer2.Write(serObj2);
            writer2.Close();
        }

        // String == compares content, not references.
        if (serObj1 == serObj2)
        {
            return true;
        }

        return false;

    }

    /// <summary>
    /// In linear mode values start at −5 and rise by 10/n, stopping one step short of 5; n = 10
    /// gives −5, −4, …, 4. Random mode uses the float overload of Random.Range, which includes both
    /// ends.
    /// </summary>
    public List<float> Value1DData(int numberOfSamples)
    {
        List<float> retVals = new List<float>();
        if (IsDataLinear)
        {
            float incrementSize = 10f / numberOfSamples;
            float initialValue = -5f;
            for (int i = 0; i < numberOfSamples; i++)
            {
                float data = (initialValue + (incrementSize * i));
                retVals.Add(data);
            }
        }
        else
        {
            for (int i = 0; i < numberOfSamples; i++)
            {
                float data = Random.Range(-5f, 5f);
                retVals.Add(data);
            }
        }

        return retVals;
    }

    /// <summary>
    /// In linear mode both components get the same value, so the points lie on the diagonal x = y.
    /// </summary>
    public List<Vector2> Position2DData(int numberOfSamples)
    {
        List<Vector2> retVals = new List<Vector2>();
        if (IsDataLinear)
        {
            float incrementSize = 10f / numberOfSamples;
            float initialValue = -5f;

            for (int i = 0; i < numberOfSamples; i++)
            {
                float data1 = (initialValue + (incrementSize * i));
                float data2 = (initialValue + (incrementSize * i));
                retVals.Add(new Vector2(data1, data2));
            }
        }
        else
        {
            for (int i = 0; i < numberOfSamples; i++)
            {
                float data1 = Random.Range(-5f, 5f);
                float data2 = Random.Range(-5f, 5f);
                retVals.Add(new Vector2(data1, data2));
            }
        }

        return retVals;
    }

    /// <summary>
    /// Same scheme as Position2DData in three components; linear points lie on x = y = z.
    /// </summary>
    public List<Vector3> Position3DData(int numberOfSamples)
    {
        List<Vector3> retVals = new List<Vector3>();
        if (IsDataLinear)
        {
            float incrementSize = 10f / numberOfSamples;
            float initialValue = -5f;

            for (int i = 0; i < numberOfSamples; i++)
            {
                float data1 = (initialValue + (incrementSize * i));
                float data2 = (initialValue + (incrementSize * i));
                float data3 = (initialValue + (incrementSize * i));
                retVals.Add(new Vector3(data1, data2, data3));
            }

        }
        else
        {
            for (int i = 0; i < numberOfSamples; i++)
            {
                float data1 = Random.Range(-5f, 5f);
                float data2 = Random.Range(-5f, 5f);
                float data3 = Random.Range(-5f, 5f);
                retVals.Add(new Vector3(data1, data2, data3));
            }
        }

        return retVals;
    }

    /// <summary>
    /// Linear mode starts at −1 with step 1/n, so values stay below 0; n = 4 gives −1, −0.75, −0.5,
    /// −0.25 for all four components. The components are passed as generated, without normalising.
    /// </summary>
    public List<SerializableQuaternion> Rotation3DData(int numberOfSamples)
    {
        List<SerializableQuaternion> retVals = new List<SerializableQuaternion>();
        if (IsDataLinear)
        {
            float incrementSize = 1f / numberOfSamples;
            float initialValue = -1f;

            for (int i = 0; i < numberOfSamples; i++)
            {
                float data1 = (initialValue + (incrementSize * i));
                float data2 = (initialValue + (incrementSize * i));
                float data3 = (initialValue + (incrementSize * i));
                float data4 = (initialValue + (incrementSize * i));
                retVals.Add(new SerializableQuaternion(data1, data2, data3, data4));
            }
        }
        else
        {
            for (int i = 0; i < numberOfSamples; i++)
            {
                float data1 = Random.Range(-1f, 1f);
                float data2 = Random.Range(-1f, 1f);
                float data3 = Random.Range(-1f, 1f);
                float data4 = Random.Range(-1f, 1f);
                retVals.Add(new SerializableQuaternion(data1, data2, data3, data4));
            }
        }

        return retVals;
    }

    /// <summary>
    /// Same values as Position3DData, so scales include negative numbers and pass through or near 0
    /// midway.
    /// </summary>
    public List<Vector3> Scale3DData(int numberOfSamples)
    {
        List<Vector3> retVals = new List<Vector3>();
        if (IsDataLinear)
        {
            float incrementSize = 10f / numberOfSamples;
            float initialValue = -5f;

            for (int i = 0; i < numberOfSamples; i++)
            {
                float data1 = (initialValue + (incrementSize * i));
                float data2 = (initialValue + (incrementSize * i));
                float data3 = (initialValue + (incrementSize * i));
                retVals.Add(new Vector3(data1, data2, data3));
            }
        }
        else
        {
            for (int i = 0; i < numberOfSamples; i++)
            {
                float data1 = Random.Range(-5f, 5f);
                float data2 = Random.Range(-5f, 5f);
                float data3 = Random.Range(-5f, 5f);
                retVals.Add(new Vector3(data1, data2, data3));
            }
        }

        return retVals;
    }

    /// <summary>
    /// Linear values are 10 + 180·i/n, reaching 10 + 180·(n − 1)/n. That tops 180 once n is 19 or
    /// more, whereas the random branch stays within [10, 180].
    /// </summary>
    public List<float> FieldOfViewData(int numberOfSamples)
    {
        List<float> retVals = new List<float>();
        if (IsDataLinear)
        {
            float incrementSize = 180f / numberOfSamples;
            float initialValue = 10f;
            for (int i = 0; i < numberOfSamples; i++)
            {
                float data = (initialValue + (incrementSize * i));
                retVals.Add(data);
            }
        }
        else
        {
            for (int i = 0; i < numberOfSamples; i++)
            {
                float data = Random.Range(10f, 180f);
                retVals.Add(data);
            }
        }

        return retVals;
    }

    /// <summary>
    /// Timestamps start at 0 with a fixed step of 1/60 whatever IsDataLinear says; n = 10 ends at
    /// 9/60 = 0.15.
    /// </summary>
    public List<float> TimeData(int numberOfSamples)
    {
        List<float> retVals = new List<float>();
        for (int i = 0; i < numberOfSamples; i++)
        {
            retVals.Add(i / 60f);
        }

        return retVals;
    }
}
