// Stand-in for the TwitchIrc chat client library: the tags that come with a chat message.
public class TwitchIrc
{
    public class TwitchTags
    {
        public string username;
        public bool subscriber;
        public bool mod;
        public bool turbo;

        public string GetUseableName()
        {
            throw new System.NotImplementedException();
        }

        public bool IsSpecial()
        {
            throw new System.NotImplementedException();
        }
    }
}
