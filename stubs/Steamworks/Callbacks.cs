// Stand-in for Steamworks.NET's Callback<T> and CallResult<T>: with no Steam client running, none ever fires.
namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate m_Func;

        private Callback(DispatchDelegate func)
        {
            m_Func = func;
        }

        // Only stores the handler; nothing dispatches to it.
        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;
        private SteamAPICall_t m_hAPICall;

        private CallResult(APIDispatchDelegate func)
        {
            m_Func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>(func);
        }

        // Only stores the call it waits for; no result ever comes.
        public void Set(SteamAPICall_t hAPICall)
        {
            m_hAPICall = hAPICall;
        }
    }
}
