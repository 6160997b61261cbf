/*
 * Builds a tube mesh that follows a stream of points. Each accepted point adds rings of
 * edgeSegments vertices with triangles joining each ring to the one before, then repositions the
 * newest rings around that point. The tip ring always has zero radius and the first ring is
 * collapsed too, so both ends are closed. Each ring's orientation comes from a normal carried over
 * from the previous segment, so consecutive rings stay aligned. The mesh and renderer are created
 * in Awake, which must run before ClearLine or UpdateLine.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SolidLineRenderer : MonoBehaviour
{
    private Mesh _mesh;

    public bool DoesNeedsCollider;

    private List<Vector3> _verticesList = new List<Vector3>();
    private List<int> _trisList = new List<int>();
    private List<Vector2> _uvList = new List<Vector2>();
    private List<Color> _colorList = new List<Color>();

    private float _lineSize = 0.01f;
    /// <summary>
    /// Counts accepted points since the last ClearLine. The first point adds extra rings, and the
    /// second fixes the initial normal.
    /// </summary>
    private int _ringCounter = 0;
    private Color _drawColor = Color.white;

    private Vector3 _previousNormal0 = Vector3.zero;
    private Vector3 _previousRing0 = Vector3.zero;
    private Vector3 _previousRing1 = Vector3.zero;

    private int edgeSegments = 8;
    private MeshRenderer _meshRenderer;

    public float LineSize
    {
        get { return _lineSize; }
        set { _lineSize = value; }
    }

    private Material _material;
    public Material Material
    {
        get { return _material; }
        set {
            if (_material != value)
            {
                _material = value;
            }
            if (_meshRenderer != null)
            {
                _meshRenderer.sharedMaterial = _material;
            }
        }
    }

    /// <summary>
    /// Resetting the transform to the origin, identity rotation and unit scale lets the world
    /// positions passed to UpdateLine serve directly as vertex positions.
    /// </summary>
    void Awake()
    {
        _mesh = new Mesh();
        _mesh.MarkDynamic();

        ClearLine();

        // Assemble the Line GameObject
        gameObject.transform.position = Vector3.zero;
        gameObject.transform.rotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;
        gameObject.AddComponent<MeshFilter>().mesh = _mesh;
        _meshRenderer = gameObject.AddComponent<MeshRenderer>();
    }

    public void ClearLine()
    {
        _ringCounter = 0;
        _verticesList.Clear();
        _trisList.Clear();
        _uvList.Clear();
        _colorList.Clear();
        _mesh.Clear();
    }

    /// <summary>
    /// The first point is always accepted. Later points must be at least twice LineSize from the
    /// last accepted one, so with the default 0.01 anything closer than 0.02 is ignored.
    /// </summary>
    public void UpdateLine(Vector3 position)
    {
        bool shouldUpdate = false;
        shouldUpdate |= _verticesList.Count == 0;
        shouldUpdate |= Vector3.Distance(_previousRing0, position) >= LineSize * 2f;

        if (shouldUpdate)
        {
            AddRing(position);

            UpdateMesh();
        }
    }

    void UpdateMesh()
    {
        _mesh.SetVertices(_verticesList);
        _mesh.SetColors(_colorList);
        _mesh.SetUVs(0, _uvList);
        _mesh.SetIndices(_trisList.ToArray(), MeshTopology.Triangles, 0);
        _mesh.RecalculateBounds();
        _mesh.RecalculateNormals();
    }

    /// <summary>
    /// The first call adds three rings of zero vectors and two segments; each later call adds one
    /// ring and one segment. From the second call on, the newest ring is placed at the new point
    /// with radius 0, and the ring before it at the same point with full radius. The ring before
    /// that is re-placed at the previous point with full radius, facing along the span from the
    /// point before that to the new one.
    /// </summary>
    void AddRing(Vector3 ringPosition)
    {
        _ringCounter++;

        // First two rings are copies to make the vertices unique
        if (_ringCounter == 1)
        {
            AddVertexRing();
            AddVertexRing();
            AddTriSegment();
        }

        AddVertexRing();
        AddTriSegment();

        // Calculate Normal
        Vector3 normal = Vector3.zero;
        if (_ringCounter == 2) // assuming only previous point is valid, cannot calculate a quaternion frame, pick one
        {
            Vector3 direction = ringPosition - _previousRing0;
            float upAngle = Vector3.Angle(direction, Vector3.up);
            // Near vertical, crossing with up gives an almost zero vector, so right is used
            // instead.
            if (upAngle < 10 || upAngle > 170)
            {
                normal = Vector3.Cross(direction, Vector3.right);
            }
            else
            {
                normal = Vector3.Cross(direction, Vector3.up);
            }
            normal = normal.normalized;
            _previousNormal0 = normal;

        }
        else if (_ringCounter > 2) // if there are 3 previous points
        {
            // Keeps the new normal perpendicular to the new segment while staying close to the
            // previous normal.
            Vector3 binormal = Vector3.Cross(_previousRing0 - _previousRing1, _previousNormal0);
            normal = Vector3.Cross(binormal, ringPosition - _previousRing0);
            normal = normal.normalized;
        }

        // Sanity Check
        if (normal == Vector3.zero)
        {
            normal = new Vector3(0, 0, 1);
        }

        // Update previous vertex rings first
        if (_ringCounter == 2)
        {
            // Collapses the very first ring onto the first point, closing the start of the tube.
            UpdateRingVertices(0, _previousRing0, ringPosition - _previousRing1, normal, 0f);
        }

        if (_ringCounter >= 2)
        {
            UpdateRingVertices(_verticesList.Count - edgeSegments, ringPosition, ringPosition - _previousRing0, normal, 0f);
            UpdateRingVertices(_verticesList.Count - edgeSegments * 2, ringPosition, ringPosition - _previousRing0, normal, 1f);
            UpdateRingVertices(_verticesList.Count - edgeSegments * 3, _previousRing0, ringPosition - _previousRing1, normal, 1f);
        }

        _previousRing1 = _previousRing0;
        _previousRing0 = ringPosition;
        _previousNormal0 = normal;
    }

    void AddVertexRing()
    {
        for (int i = 0; i < edgeSegments; i++)
        {
            _verticesList.Add(Vector3.zero);
            // U runs from 0 to 1 around the ring, for example 0, 1/7 and so on up to 1 with eight
            // segments; V is always 0.
            _uvList.Add(new Vector2((float)i / (edgeSegments - 1), 0f));
            _colorList.Add(_drawColor);
        }
    }

    void AddTriSegment()
    {
        for (int i = 0; i < edgeSegments; i++)
        {
            // Counts back from the newest vertex. Subtracting edgeSegments gives the matching
            // vertex on the previous ring, and the modulo wraps the last quad back to the first
            // vertex.
            var index0 = _verticesList.Count - 1 - i;
            var index1 = _verticesList.Count - 1 - (i + 1) % (edgeSegments);

            _trisList.Add(index0);
            _trisList.Add(index1 - edgeSegments);
            _trisList.Add(index0 - edgeSegments);

            _trisList.Add(index0);
            _trisList.Add(index1);
            _trisList.Add(index1 - edgeSegments);
        }
    }

    void UpdateRingVertices(int offset, Vector3 ringPosition, Vector3 direction, Vector3 normal, float radiusScale)
    {
        direction = direction.normalized;
        normal = normal.normalized;

        for (int i = 0; i < edgeSegments; i++)
        {
            // Each vertex is the normal rotated about the direction by its index times
            // 360/edgeSegments degrees, 45 degrees apart with eight segments, then scaled by
            // LineSize and radiusScale. A radiusScale of 0 puts every vertex on the ring centre.
            var angle = 360f * ((float)i / edgeSegments);
            Quaternion q = Quaternion.AngleAxis(angle, direction);

            Vector3 finalPosition = q * normal * LineSize * radiusScale;
            _verticesList[offset + i] = ringPosition + finalPosition;
        }
    }

    public void FinishLine()
    {
        AddMeshCollider();
    }

    public void AddMeshCollider()
    {
        // Adds a collider only when DoesNeedsCollider is set, and it uses the mesh as it stands at
        // that moment.
        if (DoesNeedsCollider)
        {
            gameObject.AddComponent<MeshCollider>();
            gameObject.transform.GetComponent<MeshCollider>().sharedMesh = _mesh;
        }
    }
}
