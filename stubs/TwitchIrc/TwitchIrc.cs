// Stand-in for the TwitchIrc chat client library: an IRC client over TCP that logs in, joins a channel and hands on its chat messages with their tags.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class TwitchIrc
{
    // The chat server's address, "host:port"; unset, this machine's IRC port.
    public const string SERVER_SETTING = "TWITCH_IRC_SERVER";
    private const string DEFAULT_SERVER = "localhost:6667";

    public class TwitchTags
    {
        public string username;
        public string displayName;
        public bool subscriber;
        public bool mod;
        public bool turbo;

        // The display name when the game's fonts can show it (plain ASCII), else the login name.
        public string GetUseableName()
        {
            if (string.IsNullOrEmpty(displayName)) return username;
            foreach (char c in displayName)
            {
                if (c <= ' ' || c > '~') return username;
            }
            return displayName;
        }

        public bool IsSpecial()
        {
            return subscriber || mod || turbo;
        }
    }

    private readonly string channel;
    private readonly string nick;
    private readonly ConcurrentQueue<Tuple<TwitchTags, string>> received = new ConcurrentQueue<Tuple<TwitchTags, string>>();
    private TcpClient client;
    private StreamWriter writer;
    private volatile bool joined;
    private volatile bool closed;

    public TwitchIrc(string channel)
    {
        this.channel = "#" + channel.ToLowerInvariant();
        // Reading a channel's chat needs no account: an anonymous login.
        nick = "justinfan" + new Random().Next(10000, 99999);
    }

    public bool IsJoined()
    {
        return joined;
    }

    // Connects, logs in and joins on a thread of its own; the game goes on meanwhile.
    public void Connect()
    {
        Thread thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    public void Disconnect()
    {
        closed = true;
        joined = false;
        if (client != null) client.Close();
    }

    // Hands each chat message received since the last call to onMessage, on the caller's thread.
    public void Update(Action<TwitchTags, string> onMessage)
    {
        Tuple<TwitchTags, string> message;
        while (received.TryDequeue(out message)) onMessage(message.Item1, message.Item2);
    }

    private void Run()
    {
        string server = Environment.GetEnvironmentVariable(SERVER_SETTING);
        if (string.IsNullOrEmpty(server)) server = DEFAULT_SERVER;
        int colon = server.LastIndexOf(':');
        try
        {
            client = new TcpClient(server.Substring(0, colon), int.Parse(server.Substring(colon + 1)));
            if (closed) { client.Close(); return; }
            NetworkStream stream = client.GetStream();
            writer = new StreamWriter(stream, new UTF8Encoding(false));
            writer.NewLine = "\r\n";
            writer.AutoFlush = true;
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            Send("CAP REQ :twitch.tv/tags");
            Send("NICK " + nick);
            Send("JOIN " + channel);
            string line;
            while ((line = reader.ReadLine()) != null) Receive(line);
        }
        catch (Exception e)
        {
            if (!closed) UnityEngine.Debug.Log("Twitch chat: " + server + ": " + e.Message);
        }
        joined = false;
    }

    private void Send(string line)
    {
        lock (writer) writer.WriteLine(line);
    }

    // One IRC line: "[@tags] [:prefix] COMMAND params [:trailing]".
    private void Receive(string line)
    {
        string tags = null;
        if (line.StartsWith("@"))
        {
            tags = Word(ref line).Substring(1);
        }
        string prefix = line.StartsWith(":") ? Word(ref line).Substring(1) : string.Empty;
        string command = Word(ref line);
        string sender = prefix.Split('!')[0];
        switch (command)
        {
            case "PING":
                Send("PONG " + line);
                break;
            case "JOIN":
                if (sender == nick && line.TrimStart(':') == channel) joined = true;
                break;
            case "PRIVMSG":
                if (Word(ref line) != channel) break;
                received.Enqueue(Tuple.Create(ReadTags(tags, sender), line.StartsWith(":") ? line.Substring(1) : line));
                break;
        }
    }

    private static string Word(ref string line)
    {
        int space = line.IndexOf(' ');
        string word = space < 0 ? line : line.Substring(0, space);
        line = space < 0 ? string.Empty : line.Substring(space + 1);
        return word;
    }

    private static TwitchTags ReadTags(string tags, string sender)
    {
        TwitchTags twitchTags = new TwitchTags();
        twitchTags.username = sender;
        if (tags == null) return twitchTags;
        foreach (string tag in tags.Split(';'))
        {
            string[] pair = tag.Split(new[] { '=' }, 2);
            string value = pair.Length > 1 ? pair[1] : string.Empty;
            switch (pair[0])
            {
                case "display-name": twitchTags.displayName = value; break;
                case "subscriber": twitchTags.subscriber = value == "1"; break;
                case "mod": twitchTags.mod = value == "1"; break;
                case "turbo": twitchTags.turbo = value == "1"; break;
            }
        }
        return twitchTags;
    }
}
