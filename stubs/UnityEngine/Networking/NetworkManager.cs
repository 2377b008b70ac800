// Stand-in for Unity's UNet NetworkManager (the scene object that owns the matchmaker).
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public NetworkMatch matchMaker;

        public void StartMatchMaker()
        {
            throw new System.NotImplementedException();
        }
    }
}
