/*
 * Fills a dropdown with one entry per Shape value at Start and, when an entry is picked, generates
 * a parametric path and adds it to the current document as a new position recording. Each
 * generator samples its curve at 60 samples per second, pairing every position with a time that
 * grows by 1/60 s, and submits adding the recording and adding its samples as one MultiCommand
 * through CommandManager. With no current document, picking a shape does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class ShapeCreationManager : SingletonMonoBehaviour<ShapeCreationManager>
{
    [SerializeField]
    FXUIDropdown _newShapeDropdown;

    private void Start()
    {
        BuildNewShapeMenu();
    }

    private void BuildNewShapeMenu()
    {
        _newShapeDropdown.Reset();
        Shape[] shapes = (Shape[])System.Enum.GetValues(typeof(Shape));
        foreach (var shape in shapes)
        {
            // The enum member name is the key handed back to the callback; callbackName is only
            // the visible label, and any Shape member not listed below gets an empty label.
            string callbackKey = System.Enum.GetName(typeof(Shape), shape);

            string callbackName = string.Empty;
            switch (shape)
            {
                case Shape.Circle:
                    callbackName = "Circle";
                    break;
                case Shape.SinCurve:
                    callbackName = "Sin Curve";
                    break;
                case Shape.ArchimedeanSpiral:
                    callbackName = "Archimedean Spiral";
                    break;
                default:
                    break;
            }

            _newShapeDropdown.AddDropdownOption(callbackName, callbackKey);
        }

        _newShapeDropdown.SetCallback((callbackString) =>
        {
            NewShapeDropdownCallback(callbackString);
        });
    }

    public void NewShapeDropdownCallback(string callbackString)
    {
        // Matching is by substring of the key: SinCurve contains Curve and ArchimedeanSpiral
        // contains Spiral. The checks are independent ifs, so a key containing several of the
        // words would create several assets.
        if (callbackString.Contains("Circle"))
        {
            CreateCircleAsset(2, 10);
        }

        if (callbackString.Contains("Curve"))
        {
            CreateSinCurveAsset(4.0f, 0.5f, 2.0f, 10);
        }

        if (callbackString.Contains("Spiral"))
        {
            CreateArchimedeanSpiralAsset(3.0f, 10.0f);
        }
    }

    void CreateCircleAsset(float radius, float lengthInSeconds)
    {
        DocumentModel document = ApplicationManager.Instance.CurrentDocument;
        float framerate = 60.0f;
        if (document != null)
        {
            List<Vector2> positions = new List<Vector2>();
            List<float> times = new List<float>();

            // Degrees per sample so one full turn spans lengthInSeconds: 360 / 10 / 60 = 0.6,
            // giving about 600 samples for the 10-second circle.
            float degreeStep = (360.0f / lengthInSeconds) / framerate;

            float time = 0.0f;
            for (float deg = 0.0f; deg < 360.0f; deg += degreeStep)
            {
                float theta = deg * Mathf.PI / 180.0f;
                float x = radius * (float)System.Math.Cos(theta);
                float y = radius * (float)System.Math.Sin(theta);

                positions.Add(new Vector2(x, y));
                times.Add(time);

                // Time advances by one sample per loop pass, so the last time is just under
                // lengthInSeconds.
                time += 1 / framerate;
            }

            List<Command> commandList = new List<Command>();

            RecordingPosition recording = new RecordingPosition("Circle");
            Command addRecordingCommand = new AddRecording(document, recording);
            commandList.Add(addRecordingCommand);
            Command addSamplesCommand = new AddPositionSamples(recording, positions, times);
            commandList.Add(addSamplesCommand);

            CommandManager.Instance.ExecuteCommand(new MultiCommand(commandList));
        }
    }

    void CreateSinCurveAsset(float wavelength, float amplitude, float repeats, float lengthInSeconds)
    {
        DocumentModel document = ApplicationManager.Instance.CurrentDocument;
        float framerate = 60.0f;
        if (document != null)
        {
            List<Vector2> positions = new List<Vector2>();
            List<float> times = new List<float>();

            float maxDeg = 360.0f * repeats;
            // For the call from the dropdown, repeats 2 gives maxDeg 720 and a step of 720 / 10 /
            // 60 = 1.2 degrees, so theta covers two full sine periods in about 600 samples.
            float degreeStep = (maxDeg / lengthInSeconds) / framerate;

            float time = 0.0f;
            float offset = (wavelength * repeats) / 2;
            for (float deg = 0.0f; deg < maxDeg; deg += degreeStep)
            {
                float theta = deg * Mathf.PI / 180.0f;
                // x rises linearly from 0 to just under wavelength * 2, then shifts by offset;
                // with wavelength 4 and repeats 2, x runs from -4 to almost 4, each period spans 4
                // units, and y swings between -0.5 and 0.5.
                float x = (deg / maxDeg) * (wavelength*2);
                x -= offset;
                float y = (float)System.Math.Sin(theta) * amplitude;

                positions.Add(new Vector2(x, y));
                times.Add(time);

                time += 1 / framerate;
            }

            List<Command> commandList = new List<Command>();

            RecordingPosition recording = new RecordingPosition("Sin Curve");
            Command addRecordingCommand = new AddRecording(document, recording);
            commandList.Add(addRecordingCommand);
            Command addSamplesCommand = new AddPositionSamples(recording, positions, times);
            commandList.Add(addSamplesCommand);

            CommandManager.Instance.ExecuteCommand(new MultiCommand(commandList));
        }
    }


    private void CreateArchimedeanSpiralAsset(float numberOfSpirals, float lengthInSeconds)
    {
        DocumentModel document = ApplicationManager.Instance.CurrentDocument;
        float framerate = 60.0f;
        if (document != null)
        {
            List<Vector2> positions = new List<Vector2>();
            List<float> times = new List<float>();

            // Radians added per sample: 2π * 3 / 600 ≈ 0.031; over 600 samples theta reaches about
            // 18.8 rad, which is 3 turns.
            float radialRoot = (Mathf.PI * 2 * numberOfSpirals) / (lengthInSeconds * framerate);
            // The sample count is fixed as an integer, 600 here, rather than found by stepping a
            // float angle as the other shapes do.
            int count = (int)(lengthInSeconds * framerate);

            // Radius is a + b * theta: it starts at 0.1 and grows by 0.2 per radian, ending near
            // 0.1 + 0.2 * 18.8 ≈ 3.9 after three turns; the zero offsets keep the centre at the
            // origin.
            float a = 0.1f;
            float b = 0.2f;
            float xOffset = 0.0f;
            float yOffset = 0.0f;

            float time = 0.0f;

            for (int i = 0; i < count; i++)
            {
                float theta = radialRoot * i;
                float radial = a + b * theta;
                float x = (radial * (float)System.Math.Cos(theta) + xOffset);
                float y = (radial * (float)System.Math.Sin(theta) + yOffset);

                positions.Add(new Vector2(x, y));
                times.Add(time);

                time += (1/framerate);
            }
            

            List<Command> commandList = new List<Command>();

            RecordingPosition recording = new RecordingPosition("Archimedean Spiral");
            Command addRecordingCommand = new AddRecording(document, recording);
            commandList.Add(addRecordingCommand);
            Command addSamplesCommand = new AddPositionSamples(recording, positions, times);
            commandList.Add(addSamplesCommand);

            CommandManager.Instance.ExecuteCommand(new MultiCommand(commandList));
        }
    }

    /// <summary>
    /// Converts a polar radius and an angle in radians to x and y.
    /// </summary>
    private void PolarToCartesian(float r, float theta, out float x, out float y)
    {
        x = (float)(r * System.Math.Cos(theta));
        y = (float)(r * System.Math.Sin(theta));
    }
}
