/*
 * Platform file dialogs for opening files or folders and saving a file, with extension filters and
 * multiselect where they apply.
 */
using System;

namespace SFB
{
	public interface IStandaloneFileBrowser
	{
		string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect);
		string[] OpenFolderPanel(string title, string directory, bool multiselect);
		string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions);

		/// <summary>
		/// Each async variant passes its result to cb instead of returning it.
		/// </summary>
		void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb);
		void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb);
		void SaveFilePanelAsync(string title, string directory, string defaultName, ExtensionFilter[] extensions, Action<string> cb);
	}
}
