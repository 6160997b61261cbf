/*
 * Lets box selection track the selected and preselected flags and the transform.
 */
namespace UnityEngine.UI.Extensions
{
	public interface IBoxSelectable
	{
		bool selected { get; set; }

		bool preSelected { get; set; }

		Transform transform { get; }
	}
}
