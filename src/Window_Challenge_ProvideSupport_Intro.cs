/*
 * Shows the challenge intro card with a localized title, name and description, then waits for the
 * player to hold the Dash button. The static Show stores the caller's callback and resets the hold
 * bar. While the panel is active, Update grows the bar as Dash is held and calls the callback once
 * the bar is full. The button icon uses InputHandler's Dash sprite and is refreshed on each
 * onChangeInput event.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Challenge_ProvideSupport_Intro : MonoBehaviour {

	public static Window_Challenge_ProvideSupport_Intro instance;

	public delegate void DelOnHoldComplete();
	public DelOnHoldComplete OnHoldComplete;

	private float holdBarSize;
	private Transform holdBarTransform;

	private void Awake() {
		instance = this;
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		Hide_Instance();
	}

	private void OnChangeInput() {
		transform.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
	}

	private void Start() {
		InputHandler.onChangeInput += OnChangeInput;
		// Awake hides the panel, so Start runs when the panel is first activated and the icon is
		// set before the panel is seen.
		OnChangeInput();
	}

	private void OnDestroy() {
		InputHandler.onChangeInput -= OnChangeInput;
	}

	private void Update() {
		if (InputHandler.GetButton(InputHandler.ButtonAction.Dash)) {
			// The bar fills at 2 per second, so a full hold takes 0.5 seconds, about 30 frames at
			// 60 frames per second. Releasing Dash at any point drops the bar back to 0.
			holdBarSize += Time.deltaTime * 2f;
			if (holdBarSize >= 1f) {
				OnHoldComplete();
			}
		} else {
			holdBarSize = 0f;
		}
		// Update runs only while the panel is active; Show_Instance activates the panel and sets
		// holdBarTransform in the same call. The scale is not clamped, so the bar can draw
		// slightly past full on the frame that completes the hold.
		holdBarTransform.localScale = new Vector3(holdBarSize, 1);
	}

	private void Show_Instance(DelOnHoldComplete OnHoldComplete) {
		gameObject.SetActive(true);

		transform.Find("ChallengeTitle").GetComponent<Text>().font =		Localization.GetFont();
		transform.Find("ChallengeName").GetComponent<Text>().font =			Localization.GetFont();
		transform.Find("ChallengeText").GetComponent<Text>().font =			Localization.GetFont();

		transform.Find("ChallengeTitle").GetComponent<Text>().text =		Localization.GetString(Localization.Key.Challenge).ToUpper();
		transform.Find("ChallengeName").GetComponent<Text>().text =			GameMode_Challenge_ProvideSupport.GetChallengeName().ToUpper();
		transform.Find("ChallengeText").GetComponent<Text>().text =			GameMode_Challenge_ProvideSupport.GetChallengeDescription();

		// The callback is replaced on every show, so only the latest caller is notified.
		this.OnHoldComplete = OnHoldComplete;
		holdBarSize = 0f;
		holdBarTransform = transform.Find("HoldBar").Find("BarIn");
		holdBarTransform.localScale = new Vector3(holdBarSize, 1);
	}

	public static void Hide() {
		instance.Hide_Instance();
	}

	private void Hide_Instance() {
		gameObject.SetActive(false);
	}

	public static void Show(DelOnHoldComplete OnHoldComplete) {
		instance.Show_Instance(OnHoldComplete);
	}

	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}

	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}
