/*
 * Loads and saves two JSON settings files under Application.persistentDataPath, one for
 * application options and one for the sizes of four interface splitters. Start reads each file on
 * its own and falls back to a new object stamped with the application's version when the file is
 * missing, empty, malformed or older than version 1.0. After a 0.1 second delay PostStart applies
 * any saved splitter sizes. Saving the interface settings first copies the current splitter sizes
 * in, and each successful open or save posts a message through MessageManager after clearing
 * earlier ones.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.IO;

public class PreferencesManager : SingletonMonoBehaviour<PreferencesManager>
{
    /// <summary>
    /// Set in Start, so they are null until Start has run.
    /// </summary>
    public InterfaceSettings InterfaceSettings;
    public ApplicationSettings ApplicationSettings;


    /// <summary>
    /// Splitters whose sizes PostStart restores and SaveInterfaceSettings records.
    /// </summary>
    [SerializeField] private FXUISplitter _canvasAssetSplitter;
    [SerializeField] private FXUISplitter _assetPropertiesSplitter;
    [SerializeField] private FXUISplitter _verticalSplitter;
    
    [SerializeField] private FXUISplitter _sequenceSplitter;

    private void Start()
    {
        string documentPath = Application.persistentDataPath + "/InterfaceSettings.json";

        // Each file falls back to defaults independently, so a missing interface file does not
        // discard saved application settings.
        InterfaceSettings = OpenInterfaceSettings(documentPath);
        if (InterfaceSettings == null)
        {
            InterfaceSettings = new InterfaceSettings(ApplicationManager.Instance.Version);

        }
        Debug.Log("Loading InterfaceSettings: " + documentPath);

        documentPath = Application.persistentDataPath + "/ApplicationSettings.json";

        ApplicationSettings = OpenApplicationSettings(documentPath);
        if (ApplicationSettings == null)
        {
            ApplicationSettings = new ApplicationSettings(ApplicationManager.Instance.Version);
           
        }
        Debug.Log("Loading ApplicationSettings: " + documentPath);

        // PostStart is called by name after 0.1 seconds rather than in this frame; the string has
        // to match the method name.
        Invoke("PostStart", 0.1f);
    }

    private void PostStart()
    {
        if (InterfaceSettings != null)
        {
            // -1 is the field default and marks a size never saved, so that splitter keeps its
            // scene size; a fresh InterfaceSettings has all four at -1 and changes nothing.
            if (InterfaceSettings.CanvasAssetSplitterSize != -1)
            {
                _canvasAssetSplitter.SetSize(InterfaceSettings.CanvasAssetSplitterSize);
            }
            if (InterfaceSettings.AssetPropertiesSplitterSize != -1)
            {
                _assetPropertiesSplitter.SetSize(InterfaceSettings.AssetPropertiesSplitterSize);
            }
            if (InterfaceSettings.VerticalSplitterSize != -1)
            {
                _verticalSplitter.SetSize(InterfaceSettings.VerticalSplitterSize);
            }
            if (InterfaceSettings.SequenceSplitterSize != -1)
            {
                _sequenceSplitter.SetSize(InterfaceSettings.SequenceSplitterSize);
            }
        }
    }

    public ApplicationSettings OpenApplicationSettings(string documentPath)
    {
        if (File.Exists(documentPath))
        {
            StreamReader streamReader = File.OpenText(documentPath);
            string jsonString = streamReader.ReadToEnd();
            streamReader.Close();

            // Reference ids and $type names are read back the way SaveApplicationSettings writes
            // them, since both use these two options.
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                TypeNameHandling = TypeNameHandling.Auto
            };
            // DeserializeObject returns null for empty text, which the caller treats as no saved
            // file; malformed JSON is treated the same way.
            ApplicationSettings preferences;
            try
            {
                preferences = JsonConvert.DeserializeObject<ApplicationSettings>(jsonString, jsonSerializerSettings);
            }
            catch (JsonException)
            {
                return null;
            }

            // Settings saved below version 1.0 are dropped so Start builds fresh ones: a file with
            // Version 0.9 is rejected and one with 1.0 loads; the current version appears only in
            // the log line.
            if (preferences != null && preferences.Version < 1.0f)
            {
                Debug.Log("Failure to load ApplicationSettings: Current version " + ApplicationManager.Instance.Version + " | Loaded version " + preferences.Version);
                return null;
            }

            // Hack to avoid error message on document open
            MessageManager.Instance.ClearPreviousMessages();
            MessageManager.Instance.New(MessagePriority.Open, "Opened ApplicationSettings \"" + documentPath + "\"");

            return preferences;
        }

        return null;
    }

    /// <summary>
    /// Always writes to the same fixed path that Start reads from.
    /// </summary>
    public void SaveApplicationSettings()
    {
        string documentPath = Application.persistentDataPath + "/ApplicationSettings.json";
        SaveApplicationSettings(ApplicationSettings, documentPath);
        Debug.Log("Saving ApplicationSettings: " + documentPath);
    }

    /// <summary>
    /// ReferenceLoopHandling.Ignore skips a reference leading back to an object already being
    /// written, and File.CreateText replaces any existing file at the path.
    /// </summary>
    public void SaveApplicationSettings(ApplicationSettings preferences, string documentPath)
    {
        JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto
        };

        string jsonString = JsonConvert.SerializeObject(preferences, Formatting.None, jsonSerializerSettings);

        StreamWriter streamWriter = File.CreateText(documentPath);
        streamWriter.Write(jsonString);
        streamWriter.Close();

        // Hack to avoid error message on document save
        MessageManager.Instance.ClearPreviousMessages();
        MessageManager.Instance.New(MessagePriority.Save, "Saved ApplicationSettings \"" + documentPath + "\"");
    }


    /// <summary>
    /// Same steps and checks as OpenApplicationSettings, for the interface settings type.
    /// </summary>
    public InterfaceSettings OpenInterfaceSettings(string documentPath)
    {
        if (File.Exists(documentPath))
        {
            StreamReader streamReader = File.OpenText(documentPath);
            string jsonString = streamReader.ReadToEnd();
            streamReader.Close();

            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                TypeNameHandling = TypeNameHandling.Auto
            };
            InterfaceSettings preferences;
            try
            {
                preferences = JsonConvert.DeserializeObject<InterfaceSettings>(jsonString, jsonSerializerSettings);
            }
            catch (JsonException)
            {
                return null;
            }

            // The same 1.0 cutoff applies, so an older interface file is replaced by default
            // sizes.
            if (preferences != null && preferences.Version < 1.0f)
            {
                Debug.Log("Failure to load InterfaceSettings: Current version " + ApplicationManager.Instance.Version + " | Loaded version " + preferences.Version);
                return null;
            }

            // Hack to avoid error message on document open
            MessageManager.Instance.ClearPreviousMessages();
            MessageManager.Instance.New(MessagePriority.Open, "Opened InterfaceSettings \"" + documentPath + "\"");

            return preferences;
        }

        return null;
    }

    /// <summary>
    /// Current splitter sizes overwrite the loaded ones before writing, so the file holds the
    /// layout as it is now; this needs Start to have set InterfaceSettings first.
    /// </summary>
    public void SaveInterfaceSettings()
    {
        this.InterfaceSettings.CanvasAssetSplitterSize = _canvasAssetSplitter.GetSize();
        this.InterfaceSettings.AssetPropertiesSplitterSize = _assetPropertiesSplitter.GetSize();
        this.InterfaceSettings.VerticalSplitterSize = _verticalSplitter.GetSize();
        this.InterfaceSettings.SequenceSplitterSize = _sequenceSplitter.GetSize();

        string documentPath = Application.persistentDataPath + "/InterfaceSettings.json";
        SaveInterfaceSettings(InterfaceSettings, documentPath);
        Debug.Log("Saving InterfaceSettings: " + documentPath);
    }

    public void SaveInterfaceSettings(InterfaceSettings preferences, string documentPath)
    {
        JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto
        };

        string jsonString = JsonConvert.SerializeObject(preferences, Formatting.None, jsonSerializerSettings);

        StreamWriter streamWriter = File.CreateText(documentPath);
        streamWriter.Write(jsonString);
        streamWriter.Close();

        // Hack to avoid error message on document save
        MessageManager.Instance.ClearPreviousMessages();
        MessageManager.Instance.New(MessagePriority.Save, "Saved InterfaceSettings \"" + documentPath + "\"");
    }
}

/// <summary>
/// Enum fields are written as member names through StringEnumConverter, so saved files keep their
/// meaning if the enum values are renumbered.
/// </summary>
[Serializable]
public class ApplicationSettings : ICloneable<ApplicationSettings>
{
    public float Version { get; set; }
    public float DefaultDuration = 10;
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] public Format DefaultFormat = Format.NTSC;

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] public Resolution ExportResolution = Resolution.HD;
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] public Rigging ExportHitFilmRigging = Rigging.SingleObject;
    public float ExportScale = 1;
    public bool DoOnlyExportAnimatedData = true;

    /// <summary>
    /// Constructor used by Json.NET, which leaves Version at 0 unless the file sets it, so a file
    /// without Version fails the 1.0 check.
    /// </summary>
    [JsonConstructor] public ApplicationSettings() { }
    public ApplicationSettings(float version)
    {
        Version = version;
    }

    /// <summary>
    /// Copies every field into a new object, Version included; all of them are value types, so the
    /// copy shares nothing with the original.
    /// </summary>
    public ApplicationSettings Clone()
    {
        return new ApplicationSettings(Version)
        {
            DefaultDuration = DefaultDuration,
            DefaultFormat = DefaultFormat,
            ExportResolution = ExportResolution,
            ExportHitFilmRigging = ExportHitFilmRigging,
            ExportScale = ExportScale,
            DoOnlyExportAnimatedData = DoOnlyExportAnimatedData
        };
    }
}

[Serializable]
public class InterfaceSettings
{
    public float Version { get; set; }

    /// <summary>
    /// -1 means the size was never saved, and PostStart skips such splitters.
    /// </summary>
    public float CanvasAssetSplitterSize = -1;
    public float AssetPropertiesSplitterSize = -1;
    public float VerticalSplitterSize = -1;
    public float SequenceSplitterSize = -1;

    /// <summary>
    /// Private, and [JsonConstructor] lets Json.NET use it despite that, so other code must pass a
    /// version.
    /// </summary>
    [JsonConstructor] private InterfaceSettings() { }
    public InterfaceSettings(float version)
    {
        Version = version;
    }
}
