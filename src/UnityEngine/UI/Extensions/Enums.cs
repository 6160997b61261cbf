/*
 * Option sets for autocomplete search, gradients, navigation, line resolution and colour picking.
 */
namespace UnityEngine.UI.Extensions
{
	public enum AutoCompleteSearchType
	{
		ArraySort = 0,
		Linq = 1,
	}

	public enum GradientDir
	{
		Vertical = 0,
		Horizontal = 1,
		DiagonalLeftToRight = 2,
		DiagonalRightToLeft = 3,
	}

	public enum GradientMode
	{
		Global = 0,
		Local = 1,
	}

	public enum NavigationMode
	{
		Auto = 0,
		Manual = 1,
	}

	public enum ResolutionMode
	{
		None = 0,
		PerSegment = 1,
		PerLine = 2,
	}
}

namespace UnityEngine.UI.Extensions.ColorPicker
{
	/// <summary>
	/// Four RGBA channels, then hue, saturation and value.
	/// </summary>
	public enum ColorValues
	{
		R = 0,
		G = 1,
		B = 2,
		A = 3,
		Hue = 4,
		Saturation = 5,
		Value = 6,
	}
}
