/// <summary>
/// Turns frame time into periodic broadcasts through Event_Speaker. Init resets the static counters
/// and creates a GameObject carrying this component. Its LateUpdate adds each frame's delta to one
/// accumulator per rate and drains it in fixed steps, broadcasting once per step. The 0.2 s tick
/// and the 30-per-second events use scaled time; the rest use unscaled time, so they keep running
/// when the time scale is zero. All counters are static, so Init_Static must run again to restart
/// them.
/// </summary>
public class Clock : UnityEngine.MonoBehaviour {
	//// Private
	static int tick;
	static ushort tickMultiplayer;
	public static float currentTime;
	static float currentTime30fps;
	const float _30fps = 0.033333f;
	static float currentTime10fpsUnscaled;
	const float _10fps = .1f;
	static float currentTime5fpsUnscaled;
	/// <summary>
	/// Interval in seconds, not a rate: 0.2s, so the "5fps" events fire 5 times per second.
	/// </summary>
	const float _5fps = 0.2f;
	static float currentTime1fpsUnscaled;
	static float currentTime60fpsUnscaled;
	const float _60fps = 0.0166666f;
	static float currentTime50msUnscaled;
	const float _50ms = 0.05f;



	//// Properties
	public static Clock instance = null;



	//// Methods

	// Static

	public static void Init_Static() {
		currentTime = 0f;
		tick = 0;
		tickMultiplayer = 0;
		currentTime30fps = 0f;
		currentTime5fpsUnscaled = 0f;
		currentTime10fpsUnscaled = 0f;
		currentTime60fpsUnscaled = 0f;
		currentTime1fpsUnscaled = 0f;
		currentTime50msUnscaled = 0f;
	}

	public static void Init() {
		Init_Static();
		//
		// init gameobject
		UnityEngine.GameObject galaxy = new UnityEngine.GameObject();
		galaxy.name = "Clock";
		instance = galaxy.AddComponent<Clock>();
	}



	// Unity

	private void LateUpdate() {

		// Each accumulator keeps its remainder, so a long frame fires several steps at once; the
		// loop counter stops after 11 steps per frame and leaves any surplus for later frames.
		// Example: a 0.5 s frame adds 0.5, fires two ticks and keeps 0.1.
		int loop = 0;
		currentTime += UnityEngine.Time.deltaTime;
		while (currentTime > 0.2f) {
			currentTime -= 0.2f;
			AddTick();
			loop++; if (loop > 10) { break; }
		}


		loop = 0;
		currentTime30fps += UnityEngine.Time.deltaTime;
		while (currentTime30fps > _30fps) {
			currentTime30fps -= _30fps;
			//
			// 30fps events
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_30FPS);
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_30FPS_Late);
			loop++; if (loop > 10) { break; }
		}

		loop = 0;
		currentTime10fpsUnscaled += UnityEngine.Time.unscaledDeltaTime;
		while (currentTime10fpsUnscaled > _10fps) {
			currentTime10fpsUnscaled -= _10fps;
			//
			// 10fps unscaled events
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_10FPS_Unscaled);
			loop++; if (loop > 10) { break; }
		}

		loop = 0;
		currentTime5fpsUnscaled += UnityEngine.Time.unscaledDeltaTime;
		while (currentTime5fpsUnscaled > _5fps) {
			currentTime5fpsUnscaled -= _5fps;
			//
			// 5fps unscaled events
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_5FPS_Unscaled);
			loop++; if (loop > 10) { break; }
		}

		loop = 0;
		currentTime60fpsUnscaled += UnityEngine.Time.unscaledDeltaTime;
		// tickMultiplayer counts these 60-per-second steps as a ushort, wrapping to 0 after 65535,
		// which is about 18 minutes of unscaled time.
		while (currentTime60fpsUnscaled > _60fps) {
			currentTime60fpsUnscaled -= _60fps;
			//
			tickMultiplayer++;
			//
			// 60fps unscaled events
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_60FPS_Unscaled);
			loop++; if (loop > 10) { break; }
		}

		loop = 0;
		currentTime1fpsUnscaled += UnityEngine.Time.unscaledDeltaTime;
		while (currentTime1fpsUnscaled > 1f) {
			currentTime1fpsUnscaled -= 1f;
			//
			// 1fps unscaled events
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_1FPS_Unscaled);
			loop++; if (loop > 10) { break; }
		}

		loop = 0;
		currentTime50msUnscaled += UnityEngine.Time.unscaledDeltaTime;
		while (currentTime50msUnscaled > 0.05f) {
			currentTime50msUnscaled -= 0.05f;
			//
			// 50ms unscaled events
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_50ms_Unscaled);
			loop++; if (loop > 10) { break; }
		}
	}


	/// <summary>
	/// Runs every 0.2 s of scaled time, so Time_Tick_2 fires every 0.4 s, Time_Tick_5 every second
	/// and Time_Tick_10 every 2 s; each event is broadcast right before its _Late partner.
	/// </summary>
	private void AddTick() {
		tick += 1;
		//
		Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick);
		Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_Late);
		//
		if (tick % 2 == 0) {
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_2);
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_2_Late);
		}
		if (tick % 5 == 0) {
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_5);
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_5_Late);
		}
		if (tick % 10 == 0) {
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_10);
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_10_Late);
		}
	}



	// Other

	public int GetTick() {
		return tick;
	}

	public static ushort GetMultiplayerTick() {
		return tickMultiplayer;
	}

	public static float GetSecondsAgoMultiplayerTick(ushort testTick) {
		// Subtraction is taken modulo 2^16 as a signed short, so a wrapped counter still gives the
		// small elapsed difference.
		int difference = (short)(tickMultiplayer - testTick);
		// Example: tickMultiplayer 5 and testTick 65530 give 11 after the short cast, about 0.18
		// s; a testTick ahead of the counter gives a negative result.
		return difference / 60f;
	}

	public int GetMapMaxTicks() {
		// 3000 ticks of 0.2 s is 600 s, which TicksToString shows as 10:00.
		return 3000;
	}

	public static string TicksToString(int tickAmount) {
		// Example: 1503 ticks give 300.6 s, rounded to 301, which yields 5 minutes and 1 second,
		// printed "05:01"; minutes above 99 simply print more digits.
		int totalSeconds = UnityEngine.Mathf.RoundToInt(tickAmount * 0.2f);

		int minutes = (int)UnityEngine.Mathf.Floor(totalSeconds / 60f);
		int seconds = totalSeconds - (minutes * 60);

		string strSeconds;
		string strMinutes;

		if (minutes >= 10) {
			strMinutes = string.Empty + minutes;
		}
		else {
			strMinutes = "0" + minutes;
		}

		if (seconds >= 10) {
			strSeconds = string.Empty + seconds;
		}
		else {
			strSeconds = "0" + seconds;
		}

		return strMinutes + ":" + strSeconds;
	}
}
