// Stands in for the grid package's renderers and grid camera: they hold their values; nothing is drawn.
using UnityEngine;

namespace GridFramework.Renderers
{
    public class GridRenderer : MonoBehaviour
    {
        [SerializeField] Color _colorX, _colorY, _colorZ;

        public Color ColorX { get => _colorX; set => _colorX = value; }
        public Color ColorY { get => _colorY; set => _colorY = value; }
        public Color ColorZ { get => _colorZ; set => _colorZ = value; }
    }
}

namespace GridFramework.Renderers.Rectangular
{
    public class Parallelepiped : GridFramework.Renderers.GridRenderer
    {
        [SerializeField] Vector3 _from, _to;

        public Vector3 From { get => _from; set => _from = value; }
        public Vector3 To { get => _to; set => _to = value; }
    }
}

namespace GridFramework.Rendering
{
    public class GridCamera : MonoBehaviour { }
}
