// Stand-in for Steamworks.NET's Callback<T> and CallResult<T>: with no Steam client running, none ever fires.
namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private Callback()
        {
        }

        // Nothing dispatches to the handler, so it is not kept.
        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>();
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private CallResult()
        {
        }

        // No result ever comes, so the handler is not kept.
        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>();
        }

        // No result ever comes for the call.
        public void Set(SteamAPICall_t hAPICall)
        {
        }
    }
}
