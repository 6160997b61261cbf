// Stands in for the UI extensions' UILineRenderer: the line holds its points; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : Graphic
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];

        public Vector2[] Points { get => m_points; set => m_points = value; }
    }
}
