// Stands in for the system file dialog: prints the dialog to standard output and takes the next input line as the chosen path; an empty line cancels.
using System;
using UnityEngine;

namespace SFB
{
    public struct ExtensionFilter
    {
        public ExtensionFilter(string filterName, params string[] filterExtensions) { }
    }

    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            string path = Ask("open file dialog: " + title);
            return path.Length == 0 ? new string[0] : new[] { path };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions) =>
            Ask("save file dialog: " + title + " (default name: " + defaultName + ")");

        static string Ask(string prompt)
        {
            Console.WriteLine(prompt);
            return (Host.ReadLine?.Invoke() ?? "").Trim();
        }
    }
}
