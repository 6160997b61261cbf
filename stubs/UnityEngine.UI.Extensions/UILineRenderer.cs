// Stands in for the UI extensions' UIPrimitiveBase and UILineRenderer: the line holds its points; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public abstract class UIPrimitiveBase : MaskableGraphic { }

    public class UILineRenderer : UIPrimitiveBase
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];
        [SerializeField] float lineThickness = 2;

        public Vector2[] Points { get => m_points; set => m_points = value; }
        public float LineThickness { get => lineThickness; set => lineThickness = value; }
    }
}
