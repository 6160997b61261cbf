// Stand-in for Unity's built-in components and assets (Camera, Canvas, renderers, meshes, materials, textures, sprites, fonts) and enums, written from the project's callers; there is no renderer, they hold what they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        Rect? _pixelRect;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect pixelRect { get => _pixelRect ?? new Rect(0, 0, Screen.width, Screen.height); set => _pixelRect = value; }

        /// <summary>
        /// The first enabled camera on an active object is main here; Unity picks the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Host.cameras) if (!c.destroyed && c._enabled && c._go.activeInHierarchy) return c;
                return null;
            }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Rect r = pixelRect;
            float half = orthographic ? orthographicSize : position.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            var local = new Vector3((2 * v.x - 1) * half * r.width / r.height, (2 * v.y - 1) * half, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public bool pixelPerfect { get; set; }
    }

    public sealed class MeshRenderer : Component { public Material sharedMaterial { get; set; } }
    public sealed class MeshCollider : Component { public Mesh sharedMesh { get; set; } }
    public sealed class MeshFilter : Component { public Mesh mesh { get; set; } }

    public enum MeshTopology { Triangles = 0 }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Only vertices are kept: colours, UVs and indices are dropped, and bounds and normals are
        /// not computed, unlike Unity's Mesh.
        /// </summary>
        List<Vector3> _vertices = new List<Vector3>();
        public Vector3[] vertices => _vertices.ToArray();
        public void Clear() => _vertices.Clear();
        public void MarkDynamic() { }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void SetVertices(List<Vector3> inVertices) => _vertices = new List<Vector3>(inVertices);
        public void SetColors(List<Color> inColors) { }
        public void SetUVs(int channel, List<Vector2> uvs) { }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { }
    }

    public sealed class Shader : Object
    {
        Shader() { }
    }

    public sealed class Material : Object
    {
        public Material(Shader shader) { }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Texture2D : Object { }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Rect rect { get; }
    }

    public sealed class Font : Object { }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum TextAnchor { UpperLeft = 0, MiddleLeft = 3 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Home = 278,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand
    }
}
