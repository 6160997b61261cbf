/*
 * Paging operations for scroll-snap components: change, query and animate pages.
 */
namespace UnityEngine.UI.Extensions
{
	internal interface IScrollSnap
	{
		void ChangePage(int page);
		void SetLerp(bool value);
		int CurrentPage();
		void StartScreenChange();
	}
}
