/*
 * Types a randomly chosen looping code snippet into a TextMesh one character at a time with key
 * sounds, then spawns CalneVel copies across the screen, then fades in a growing logo and loads
 * the next scene. Awake sizes the view, hides the three faded renderers and picks the snippet;
 * Update drives every phase from timers. Escape, A or Start sets timeScale to 5, speeding all of
 * them.
 */
using UnityEngine;

public class CalneVelIntro : MonoBehaviour {

	public Transform CalneVel;
	public AudioClip[] keySounds;

	float height;
	float width;
	float widthHalf;



	TextMesh txtMesh;

	string textToWrite;
	float keyTimer;
	float keyTimerBase = 0.05f;

	int txtIndex = 0;

	float blinkTimer = 0f;
	float blinkTimerBase = 0.5f;

	float initialTimer = 2f;

	int spamAmt = 0;

	float spamTimer = 99999f;

	Transform fade;
	Transform fade2;
	Transform logo;
	bool showLogo = false;
	bool faded2 = false;
	float loadTimer = 0f;

	// Use this for initialization
	void Awake () {
		// Orthographic size is half the view height; e.g. size 5 at 16:9 gives height 10, width
		// about 17.8, widthHalf about 8.9.
		height = 2f * Camera.main.orthographicSize;
		width = height * Camera.main.aspect;
		widthHalf = width / 2f;

		fade = transform.Find("Fade");
		fade.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);

		fade2 = transform.Find("Fade2");
		fade2.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);

		logo = transform.Find("Logo");
		logo.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);


		txtMesh = transform.Find("Text").GetComponent<TextMesh>();

		txtMesh.text = string.Empty;

		string printStr = "print(CalneVelStudios_Logo);";
		string[] strArr = new string[] {
			"while (true) {\n\t\t\t\tprint(CalneVelStudios_Logo);\n}",
			"while (1 == 1) {\n\t\t\t\tprint(CalneVelStudios_Logo);\n}",
			"for (int i=0; i<1; i--) {\n\t\t\t\t" + printStr + "\n}",
			"for (int i=0; i<1; i++) {\n\t\t\t\t" + printStr + "\n\t\t\t\tif (i == 0) i--;\n}",
			"do {\n\t\t\t\t" + printStr + "\n} while (true);",
			"int count = 0;\ndo {\n\t\t\t\t" + printStr + "\n\t\t\t\tcount++;\n} while (count > 0);"
		};

		textToWrite = strArr[Random.Range(0, strArr.Length)];

		// Restores normal speed, since timeScale is global and the skip input below raises it to
		// 5.
		Time.timeScale = 1;
	}
	
	// Update is called once per frame
	void Update () {
		initialTimer -= Time.deltaTime;


		string additionalTxt = string.Empty;
		// txtIndex is clamped to textToWrite.Length below, keeping this Substring in range.
		string substr = textToWrite.Substring(0, txtIndex);
		additionalTxt += substr;


		if (initialTimer <= 0) {
			keyTimer -= Time.deltaTime;

			// keyTimer starts at 0, so typing begins the first frame after the two-second delay;
			// adding the base rather than assigning keeps the rhythm from drifting.
			if (keyTimer <= 0) {
				keyTimer += keyTimerBase;
				// Tabs are typed without a sound.
				if (textToWrite.Substring(txtIndex, 1) != "\t")
					PlayClip (keySounds[Random.Range (0, keySounds.Length)]);

				txtIndex ++;

				if (txtIndex >= textToWrite.Length) {
					// Parking keyTimer far above 10 marks typing as finished for the cursor check
					// below, and spawning starts two seconds later.
					keyTimer = 9999999f;
					txtIndex = textToWrite.Length;
					spamTimer = 2f;
				}
			}
		}


		// Before and after typing the cursor blinks, hidden while blinkTimer counts down from 0.5
		// and shown until it reaches -0.5; while typing it stays visible.
		if (initialTimer > 0f || keyTimer > 10f) {
			blinkTimer -= Time.deltaTime;

			if (blinkTimer <= 0f) {
				additionalTxt += "|";

				if (blinkTimer <= -blinkTimerBase) {
					blinkTimer = blinkTimerBase;
				}
			}
		} else {
			additionalTxt += "|";
		}

		txtMesh.text = additionalTxt;

		spamTimer -= Time.deltaTime;
		// One copy every 0.02 s, so 80 are reached in about 1.6 s; spawning continues afterwards.
		if (spamTimer <= 0f) {
			spamTimer += 0.02f;

			Transform t = (Transform)Instantiate (CalneVel);
			t.parent = transform;
			t.localPosition = GetRandomPos ();

			spamAmt ++;
		}

		if (spamAmt >= 80) {
			if (!showLogo) {
				showLogo = true;

				fade.GetComponent<Simple_Fade> ().reset ();
				logo.GetComponent<Simple_Fade> ().reset ();
			}

			// x and z grow by 1% of their current size per second, compounding.
			logo.localScale = new Vector3 (logo.localScale.x + logo.localScale.x * 0.01f * Time.deltaTime, 1, logo.localScale.z + logo.localScale.z * 0.01f * Time.deltaTime);
			loadTimer += Time.deltaTime;

			// loadTimer runs from the logo start: second fade at 4 s, menu load from 5.5 s.
			if (loadTimer >= 4f && !faded2) {
				faded2 = true;

				fade2.GetComponent<Simple_Fade> ().reset ();
			}

			if (loadTimer >= 5.5f) {
				LoadMenu ();
			}
		}

		string buttonStr;

		// Prefix for input button names: macOS M_, Linux L_, otherwise none, e.g. "M_AButton".
		switch (Application.platform) {
		case RuntimePlatform.OSXEditor:
			buttonStr = "M_";
			break;
		case RuntimePlatform.OSXPlayer:
			buttonStr = "M_";
			break;
		case RuntimePlatform.OSXDashboardPlayer:
			buttonStr = "M_";
			break;
		case RuntimePlatform.LinuxPlayer:
			buttonStr = "L_";
			break;
		case RuntimePlatform.WindowsEditor:
			buttonStr = "";
			break;
		case RuntimePlatform.WindowsPlayer:
			buttonStr = "";
			break;
		default:
			buttonStr = "";
			break;
		}

		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetButtonDown (buttonStr + "AButton") || Input.GetButtonDown (buttonStr + "StartButton")) {
			Time.timeScale = 5f;
		}
	}

	void LoadMenu () {
		Loader.Load ("ControllerRecommended");
	}

	Vector3 GetRandomPos () {
		// x stays 3.2 units inside each screen edge.
		return new Vector3 (Random.Range (-widthHalf + 3.2f, widthHalf - 3.2f), 1, Random.Range (-7.9f, 8.4f));
	}




	//AUDIO STUFF
	static AudioSource PlayClip(AudioClip clip)
	{
		// Overrides the 0.5 blend set below, making key sounds fully 2D.
		AudioSource audioSource = PlayClipAtPoint(clip, Vector3.zero);
		audioSource.spatialBlend = 0;
		return audioSource;
	}

	static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 pos)
	{
		return PlayClipAtPoint(clip, pos, 128);
	}

	/// <summary>
	/// Plays a clip of audio from a point
	/// </summary>
	/// <param name="clip">The clip of audio to play</param>
	/// <param name="pos">The position to play the audio from</param>
	/// <param name="priority">0 (most important) to 256 (least important)</param>
	/// <returns>AudioSource</returns>
	static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 pos, int priority)
	{
		return PlayClipAtPoint(clip, pos, priority, Options.GetAudio(Options.AudioType.Sound));
	}

	static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 pos, int priority, float vol)
	{
		GameObject tempAudio = new GameObject("TempAudio");
		tempAudio.transform.position = pos;

		AudioSource aSource = tempAudio.AddComponent<AudioSource>() as AudioSource;
		aSource.clip = clip;
		aSource.priority = priority;
		aSource.spatialBlend = 0.5f;
		aSource.volume = vol;
		aSource.Play();

		// The returned source is valid only until the clip's length has passed.
		Destroy(tempAudio, clip.length);
		return aSource;
	}
}
