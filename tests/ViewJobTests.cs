/*
 * Drives the running player through one scripted session on the 3D view. A circle recording is
 * dropped on the Position X track. The test then checks the path mesh, the gizmo's position as
 * time slides, and camera control on the Free and Top presets. Camera state is read both from the
 * Main Camera dump and from the document's active camera model, so most steps check that the view
 * and the model agree. Steps depend on their order: the Free pose changed early is checked again
 * after the Top preset.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 14: the 3D view (path, gizmo, preset cameras, orbit, pan, zoom, reset).</summary>
public class ViewJobTests
{
    const string View = "Canvas/Upper/ViewManager/View";
    const string Cameras = "\"Canvas/Upper/ViewManager/Camera - Dropdown\"";

    static string CameraLine() { return Player.Run("dump Main Camera").Trim(); }

    /// <summary>
    /// Compares by distance with a 0.001 tolerance, since camera values come from float arithmetic.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual); }

    [Fact]
    public void PathGizmoCameraPresetsOrbitPanZoomAndReset()
    {
        TestScene.OpenNewSequence();
        // A circle of radius 2 over 10 s dropped at time 0 on the Position X track: x = 2 cos(36 t degrees).
        Player.Run("choose \"Canvas/Upper/Asset Panel/Asset Toolbar/New Shape - Dropdown\" Circle\n" +
            "drag \"" + TestScene.AssetsContent + "RecordingAsset(Clone)\" 1700 1000 \"" + TestScene.TracksContent + "Track#1\" 245 286\nframes 30");
        DocumentModel document = TestScene.Document;
        // The drop lands a few pixels past the timeline's start and is expected to start at time
        // 0.
        Assert.Equal(0f, document.ActiveSequence.TrackModelList[0].ItemModelList.Single().EditStartTime);

        MeshFilter path = Player.Resolve("SolidLineRenderer").GetComponent<MeshFilter>();
        Assert.Matches(@"SolidLineRenderer \[path \d{3,} vertices\]", Player.Run("dump SolidLineRenderer"));
        Vector3[] vertices = path.mesh.vertices;
        Assert.Equal(-2f, vertices.Min(v => v.x), 1);
        Assert.Equal(2f, vertices.Max(v => v.x), 1);
        // The circle lies in the x axis alone, because it sits on the Position X track only; y and
        // z stay near zero.
        Assert.True(vertices.All(v => Mathf.Abs(v.y) < 0.1f && Mathf.Abs(v.z) < 0.1f));

        Transform gizmo = Player.Resolve("Gizmo").transform;
        Assert.Equal(2f, gizmo.position.x, 2);
        // With x = 2 cos(36 t), x is 2 at t 0, 0 at 2.5 s and -2 at 5 s; slider values 2500 and
        // 5000 are expected to land on those times.
        Player.Run("slide \"Canvas/Lower/Timeline/TemporalManager/Time - Slider\" 2500");
        Assert.Equal(0f, gizmo.position.x, 2);
        Player.Run("slide \"Canvas/Lower/Timeline/TemporalManager/Time - Slider\" 5000");
        Assert.Equal(-2f, gizmo.position.x, 2);

        // Free camera: a right drag moves it against the pointer, with Ctrl it orbits, scroll moves it forward.
        Assert.Equal("Main Camera [camera at (0, 0.8, -10) rotation (0, 0, 0) fov 60]", CameraLine());
        Player.Run("drag " + View + " 1000 700 1100 750 right");
        Assert.Equal("Main Camera [camera at (-0.344, 0.547, -10) rotation (0, 0, 0) fov 60]", CameraLine());
        // A 100 px right and 50 px down drag gives 100 / 872 × 3 ≈ 0.344 and 0.8 − 50 / 592 × 3 ≈
        // 0.547, matching the dump above.
        Near(new Vector3(100 / 872f, 50 / 592f, 0) * 3, new Vector3(0, 0.8f, -10) - Camera.main.transform.position);
        Player.Run("hold ctrl\ndrag " + View + " 1000 700 1100 750 right\nrelease ctrl");
        // Ctrl turns the same drag into rotation: x = 360 − 2500 / 592 ≈ 355.78°, y = 5000 / 872 ≈
        // 5.73°.
        Near(new Vector3(360 - 50 * 50 / 592f, 50 * 100 / 872f, 0), Camera.main.transform.eulerAngles);
        Near(Camera.main.transform.eulerAngles, document.ActiveCamera.Rotation);
        Vector3 before = Camera.main.transform.position;
        Player.Run("scroll " + View + " 2");
        // Two scroll steps move the camera one unit along its forward vector.
        Near(before + Camera.main.transform.forward, document.ActiveCamera.Position);
        Player.Run("drag " + View + " 1000 700 1100 750\ndrag " + View + " 1000 700 1100 750 middle");
        // Left and middle drags leave the Free camera where it was.
        Near(before + Camera.main.transform.forward, Camera.main.transform.position);
        CameraModel free = document.ActiveCamera;

        // Top preset: orthographic, a right drag pans so the scene follows the pointer, scroll zooms within the limits.
        Player.Run("choose " + Cameras + " Top");
        Assert.Equal(CameraOrientation.Top, document.ActiveCamera.CameraOrientation);
        Assert.Equal("Main Camera [camera at (0, 10, 0) rotation (90, 0, 0) orthographic 10]", CameraLine());
        Player.Run("drag " + View + " 1000 700 1100 750 right\nscroll " + View + " 3");
        // The pan gives −2000 / 592 ≈ −3.378 and −1000 / 592 ≈ −1.689; three scroll steps take the
        // size from 10 to 7.
        Assert.Equal("Main Camera [camera at (-3.378, 10, -1.689) rotation (90, 0, 0) orthographic 7]", CameraLine());
        Near(new Vector3(-2000 / 592f, 10, -1000 / 592f), document.ActiveCamera.Position);
        Assert.Equal(7f, document.ActiveCamera.OrthographicSize);
        Player.Run("scroll " + View + " 10");
        // From 7, ten steps in stop at the lower limit of 1, and thirty steps out stop at the
        // upper limit of 20.
        Assert.Equal(1f, Camera.main.orthographicSize);
        Player.Run("scroll " + View + " -30");
        Assert.Equal(20f, Camera.main.orthographicSize);

        Player.Run("click \"Canvas/Upper/ViewManager/Reset Camera - Button\"");
        Assert.Equal("Main Camera [camera at (0, 10, 0) rotation (90, 0, 0) orthographic 10]", CameraLine());
        Assert.Equal(10f, document.ActiveCamera.OrthographicSize);

        // Back to Free: its moved pose was kept; reset restores the preset.
        Player.Run("choose " + Cameras + " Free");
        // Switching back reuses the same Free camera model, so the earlier moves survive the
        // switch to Top.
        Assert.Same(free, document.ActiveCamera);
        Near(free.Position, Camera.main.transform.position);
        Assert.NotEqual(new Vector3(0, 0.8f, -10), free.Position);
        Player.Run("click \"Canvas/Upper/ViewManager/Reset Camera - Button\"");
        Assert.Equal("Main Camera [camera at (0, 0.8, -10) rotation (0, 0, 0) fov 60]", CameraLine());

        // A new document has no active sequence: the old path is cleared.
        Assert.Contains("SolidLineRenderer [path 0 vertices]", Player.Run("key ctrl+n\nframes 2\ndump SolidLineRenderer"));
    }
}
