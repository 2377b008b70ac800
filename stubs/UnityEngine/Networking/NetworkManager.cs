// Stand-in for Unity's UNet NetworkManager (the Multiplayer scene's object that owns the matchmaker; it lives on through scene loads, and a copy in a later load removes itself).
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public NetworkMatch matchMaker;

        private void Awake()
        {
            if (singleton != null)
            {
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public void StartMatchMaker()
        {
            matchMaker = gameObject.AddComponent<NetworkMatch>();
        }
    }
}
