// The player's entry: options, the input reader thread and the frame loop.
using System;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs the player interactively. It boots in real time, feeds stdin to the queue from a background
/// thread, and executes lines and steps frames on the main thread.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        bool documentTest = false;
        string data = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--document-test") documentTest = true;
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else { Console.Error.WriteLine("usage: Player [--document-test] [--data PATH]"); return 2; }
        }
        // The data folder is taken from --data, then PERSISTENT_DATA_PATH, then
        // ~/.local/share/motion-sequencer.
        data = data ?? Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(data))
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "motion-sequencer");

        Player.RealTime = true;
        Player.Boot(Path.GetFullPath(data), documentTest);

        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) Player.Enqueue(line);
            Player.CompleteInput();
        });
        // As a background thread, a reader blocked in ReadLine does not keep the process alive
        // after Main returns.
        reader.IsBackground = true;
        reader.Start();

        while (!Player.Ended)
        {
            // Queued lines run between frames, and a frame steps whenever no line is waiting. The
            // loop ends at quit, or once stdin has closed and the queue is empty.
            if (Player.TryNextLine(out string line)) Console.Write(Player.Execute(line));
            else if (Player.InputComplete) break;
            else Player.Step();
        }
        Host.Quit();
        Console.Out.Flush();
        return 0;
    }
}
