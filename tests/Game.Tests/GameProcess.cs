using System;
using System.Diagnostics;
using System.IO;

// Starts the built game as its own process, the way a player does, feeding typed commands.
public static class GameProcess
{
    public static string Run(string dataFolder, string scene, params string[] commands)
    {
        string game = Path.Combine(AppContext.BaseDirectory, "Game.dll");
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + game + "\"" + (scene != null ? " " + scene : ""));
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        info.UseShellExecute = false;
        info.WorkingDirectory = dataFolder;
        info.Environment["GAME_DATA"] = dataFolder;
        using (Process process = Process.Start(info))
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
}
