using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

// Starts the built game as its own process, the way a player does, feeding typed commands.
public static class GameProcess
{
    private static ProcessStartInfo StartInfo(string dataFolder, string scene)
    {
        string game = Path.Combine(AppContext.BaseDirectory, "Game.dll");
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + game + "\"" + (scene != null ? " " + scene : ""));
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        info.UseShellExecute = false;
        info.WorkingDirectory = dataFolder;
        info.Environment["GAME_DATA"] = dataFolder;
        return info;
    }

    public static string Run(string dataFolder, string scene, params string[] commands)
    {
        using (Process process = Process.Start(StartInfo(dataFolder, scene)))
        {
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
            try
            {
                foreach (string command in commands) process.StandardInput.WriteLine(command);
                process.StandardInput.Close();
            }
            catch (IOException)
            {
                // The game quit before reading every command.
            }
            string output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120000)) process.Kill();
            return output;
        }
    }

    // A game that keeps running while a test drives it, as a second player at the same machine does: each Send types
    // commands and answers what they printed, up to the scene the game is in at the end.
    public class Live : IDisposable
    {
        private static readonly string[] scenes = { "Intro", "ControllerRecommended", "ChooseLanguage", "MainMenu", "NewGameSettings", "EditGameSettings", "Overmap", "GameScene", "Challenges", "Multiplayer", "Workshop" };
        private readonly Process process;
        private readonly BlockingCollection<string> output = new BlockingCollection<string>();

        public Live(string dataFolder, string scene)
        {
            process = Process.Start(StartInfo(dataFolder, scene));
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) output.Add(e.Data); };
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public List<string> Send(params string[] commands)
        {
            foreach (string command in commands) process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("scene");
            List<string> lines = new List<string>();
            string line;
            while (output.TryTake(out line, 60000))
            {
                lines.Add(line);
                if (Array.IndexOf(scenes, line) >= 0) return lines;
            }
            throw new TimeoutException("The game answered nothing to: " + string.Join(", ", commands));
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }
}
