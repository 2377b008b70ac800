// Stand-in for Unity's matchmaking service, which is not here: the open matches, one file each in a folder that every game on this machine reads ($GAME_MATCHES, by default Matches beside the data folder).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    internal class MatchRecord
    {
        public NetworkID networkId;
        public string name;
        public string password;
        public uint size;
        public int players;
        public bool advertise;
        public int domain;
        // Where the match's host takes connections; port 0 until the host has connected.
        public string address = "127.0.0.1";
        public int port;
        // The game that hosts it: a match whose game has ended is gone.
        public int hostProcess;
    }

    internal static class Matchmaker
    {
        public static string Folder()
        {
            string path = Environment.GetEnvironmentVariable("GAME_MATCHES");
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetDirectoryName(Application.DataFolder()), "Matches");
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            return path;
        }

        private static string FileOf(NetworkID networkId)
        {
            return Path.Combine(Folder(), (ulong)networkId + ".match");
        }

        public static MatchRecord Create(string name, uint size, bool advertise, string password, int domain)
        {
            MatchRecord match = new MatchRecord { name = name, password = password, size = size, players = 1, advertise = advertise, domain = domain, hostProcess = Process.GetCurrentProcess().Id };
            // Ids grow with time, so a list is in the order the matches were made; a move that finds the id taken tries
            // the next one.
            for (ulong id = (ulong)DateTime.UtcNow.Ticks; ; id++)
            {
                match.networkId = (NetworkID)id;
                try
                {
                    Save(match, false);
                    return match;
                }
                catch (IOException) when (File.Exists(FileOf(match.networkId)))
                {
                }
            }
        }

        private static void Write(StreamWriter writer, MatchRecord match)
        {
            foreach (object value in new object[] { match.name, match.password, match.size, match.players, match.advertise, match.domain, match.address, match.port, match.hostProcess }) writer.WriteLine(value);
        }

        private static void Save(MatchRecord match, bool overwrite)
        {
            // Written aside and moved in, so another game never reads half a match.
            string temporary = FileOf(match.networkId) + "." + match.hostProcess;
            using (StreamWriter writer = new StreamWriter(temporary)) Write(writer, match);
            try
            {
                File.Move(temporary, FileOf(match.networkId), overwrite);
            }
            finally
            {
                File.Delete(temporary);
            }
        }

        // The match, or null when there is none or its game has ended.
        public static MatchRecord Find(NetworkID networkId)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(FileOf(networkId));
            }
            catch (IOException)
            {
                return null;
            }
            MatchRecord match = new MatchRecord { networkId = networkId, name = lines[0], password = lines[1], size = uint.Parse(lines[2]), players = int.Parse(lines[3]), advertise = bool.Parse(lines[4]), domain = int.Parse(lines[5]), address = lines[6], port = int.Parse(lines[7]), hostProcess = int.Parse(lines[8]) };
            try
            {
                Process.GetProcessById(match.hostProcess).Dispose();
            }
            catch (ArgumentException)
            {
                Remove(networkId);
                return null;
            }
            return match;
        }

        public static List<MatchRecord> List()
        {
            List<ulong> ids = new List<ulong>();
            foreach (string file in Directory.GetFiles(Folder(), "*.match")) ids.Add(ulong.Parse(Path.GetFileNameWithoutExtension(file)));
            ids.Sort();
            List<MatchRecord> matches = new List<MatchRecord>();
            foreach (ulong id in ids)
            {
                MatchRecord match = Find((NetworkID)id);
                if (match != null) matches.Add(match);
            }
            return matches;
        }

        public static void SetHost(NetworkID networkId, int port)
        {
            MatchRecord match = Find(networkId);
            if (match == null) return;
            match.port = port;
            Save(match, true);
        }

        public static void SetPlayers(NetworkID networkId, int players)
        {
            MatchRecord match = Find(networkId);
            if (match == null) return;
            match.players = players;
            Save(match, true);
        }

        public static void Remove(NetworkID networkId)
        {
            File.Delete(FileOf(networkId));
        }
    }
}
