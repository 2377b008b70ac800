/*
 * Builds the end-of-challenge results panel with the score, leaderboard text, medal, upgrade-token
 * gain and four kill statistics, plus Upgrades, Retry and Exit buttons driven by a CursorMenu. One
 * panel sets itself as the static instance in Awake, builds the menu and hides. The static Show
 * fills every label with localized text and numbers, then plays a pop-in scale, a white flash, a
 * title colour fade, looping background glows and confetti. Button input stays off for the first
 * .8f. Leaderboard text can be replaced later through UpdateLeaderboardString.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_Challenge_ProvideSupport_GameOver : MonoBehaviour {

	public static Window_Challenge_ProvideSupport_GameOver instance;

	private CursorMenu cursorMenu;

	private void Awake() {
		// Setup runs only once Overmap init has run; otherwise instance, the menu and the initial
		// hide are all left undone.
		if (Overmap.AlreadyRanInit() == false) {
			return;
		}

		instance = this;
		transform.localPosition = new Vector2(0, 0);

		cursorMenu = new CursorMenu();
		// The two numbers before the callbacks chain the buttons in a row (Upgrades 0, Retry 1,
		// Exit 2): each names its neighbour, with -1 at the ends. Each button also gets one
		// delegate that hides and one that shows its child background.
		cursorMenu.AddCursorAction(0, -1, -1, -1,    1, SetBackgroundVisibility("BtnUpgrades", false), SetBackgroundVisibility("BtnUpgrades", true), Click_Upgrades);
		cursorMenu.AddCursorAction(1, -1, -1,  0,    2, SetBackgroundVisibility("BtnRetry", false),    SetBackgroundVisibility("BtnRetry", true),    Click_Retry);
		cursorMenu.AddCursorAction(2, -1, -1,  1,   -1, SetBackgroundVisibility("BtnExit", false),     SetBackgroundVisibility("BtnExit", true),     Click_Exit);
		cursorMenu.SetupDirections();
		// Retry, the middle button, starts selected.
		cursorMenu.SelectActionIndex(1);

		Hide_Instance();
	}
	
	private void OnChangeInput() {
	}
	private void Start() {
		InputHandler.onChangeInput += OnChangeInput;
	}

	private void OnDestroy() {
		InputHandler.onChangeInput -= OnChangeInput;
	}

	private void Update() {
		// Unity skips Update while the panel is inactive, so menu input is read only while the
		// panel is shown.
		cursorMenu.Update();
	}

	private void Click_Upgrades() {
		ChallengesScene.LoadStraightIntoUpgrades(ChallengesMode.Challenge.ProvideSupport);
	}

	private void Click_Retry() {
		GameMode_Challenge_ProvideSupport.BeginGame();
	}

	private void Click_Exit() {
		Loader.Load("Challenges");
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return MyUtils.SetBackgroundVisibility(transform, transformName, visibility);
	}
	

	private void UpdateLeaderboardString_Instance(string leaderboardString) {
		transform.Find("Leaderboards").GetComponent<Text>().text = leaderboardString;
	}

	private void Show_Instance(int minionScore, bool newPersonalBest, string leaderboardString, Sprite medalSprite, int addUpgradeTokens, int unitsKilled, int shieldCount, int friendlyKills, int comboKills) {
		OnChangeInput();

		gameObject.SetActive(true);

		Sound_Manager.PlaySound(Sound.Open_Map);

		// Fonts and texts are set each time the panel opens, so a language change between shows is
		// picked up.
		transform.Find("TitleText").GetComponent<Text>().font				= Localization.GetFont();
		transform.Find("NewPersonalBest").GetComponent<Text>().font			= Localization.GetFont();
		transform.Find("TotalStats").Find("Label_UnitsKilled").GetComponent<Text>().font	= Localization.GetFont();
		transform.Find("TotalStats").Find("Label_ShieldCount").GetComponent<Text>().font	= Localization.GetFont();
		transform.Find("TotalStats").Find("Label_FriendlyKills").GetComponent<Text>().font	= Localization.GetFont();
		transform.Find("TotalStats").Find("Label_ComboKills").GetComponent<Text>().font		= Localization.GetFont();

		transform.Find("TitleText").GetComponent<Text>().text				= Localization.GetString(Localization.Key.ChallengeComplete).ToUpper();
		transform.Find("NewPersonalBest").GetComponent<Text>().text			= Localization.GetString(Localization.Key.NewPersonalBest).ToUpper();
		transform.Find("TotalStats").Find("Label_UnitsKilled").GetComponent<Text>().text	= Localization.GetString(Localization.Key.UnitsKilled);
		transform.Find("TotalStats").Find("Label_ShieldCount").GetComponent<Text>().text	= Localization.GetString(Localization.Key.ShieldCount);
		transform.Find("TotalStats").Find("Label_FriendlyKills").GetComponent<Text>().text	= Localization.GetString(Localization.Key.FriendlyKills);
		transform.Find("TotalStats").Find("Label_ComboKills").GetComponent<Text>().text		= Localization.GetString(Localization.Key.ComboKills);

		transform.Find("BtnUpgrades").Find("Text").GetComponent<Text>().font = Localization.GetFont();
		transform.Find("BtnRetry").Find("Text").GetComponent<Text>().font    = Localization.GetFont();
		transform.Find("BtnExit").Find("Text").GetComponent<Text>().font     = Localization.GetFont();
		transform.Find("BtnUpgrades").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades).ToUpper();
		transform.Find("BtnRetry").Find("Text").GetComponent<Text>().text    = Localization.GetString(Localization.Key.Retry).ToUpper();
		transform.Find("BtnExit").Find("Text").GetComponent<Text>().text     = Localization.GetString(Localization.Key.Exit).ToUpper();

		if (newPersonalBest) {
			transform.Find("NewPersonalBest").gameObject.SetActive(true);
		} else {
			transform.Find("NewPersonalBest").gameObject.SetActive(false);
		}
		
		// Numbers become text by string concatenation: a score of 1234 shows as "1234", and 5
		// tokens show as "+5" below.
		transform.Find("MinionScore").GetComponent<Text>().text = "" + minionScore;
		UpdateLeaderboardString_Instance(leaderboardString);

		transform.Find("UpgradeTokenText").GetComponent<Text>().text = "+" + addUpgradeTokens;
		transform.Find("Medal").GetComponent<Image>().sprite = medalSprite;
		// A null sprite would draw a white box, so the image is made fully transparent instead.
		// The alpha is restored when a medal is given, since the panel may be reused.
		if (medalSprite == null) {
			transform.Find("Medal").GetComponent<Image>().color = new Color(1, 1, 1, 0);
		} else {
			transform.Find("Medal").GetComponent<Image>().color = new Color(1, 1, 1, 1);
		}

		Transform statsTransform = transform.Find("TotalStats");
		statsTransform.Find("UnitsKilled").GetComponent<Text>().text   = "" + unitsKilled;
		statsTransform.Find("ShieldCount").GetComponent<Text>().text   = "" + shieldCount;
		statsTransform.Find("FriendlyKills").GetComponent<Text>().text = "" + friendlyKills;
		statsTransform.Find("ComboKills").GetComponent<Text>().text    = "" + comboKills;

		Player.StopSoundFootsteps();
		Sound_Manager.PlaySound(Sound.Victory);



		// Title Text color
		{
			Text titleText = transform.Find("TitleText").GetComponent<Text>();
			// The title starts white, then after a 0.5f delay tweens to this blue over 0.5f.
			Color targetColor = MyUtils.GetColor255(  0, 149, 255, 255);
			Color fromColor   = MyUtils.GetColor255(255, 255, 255, 255);
			titleText.color = fromColor;
			LeanTween.textColor(titleText.GetComponent<RectTransform>(), targetColor, 	.5f)
				.setDelay(0.5f);

		}

		// Double scale impact when popping up
		LeanTween.scale(gameObject, new Vector2(1f, 1.3f), 0.03f).setEase(LeanTweenType.linear);
		// The three scale tweens are chained by their delays. The panel is stretched tall from 0
		// to 0.03, wide from 0.03 to 0.06, then returns to 1 by 0.16 with an easeOutQuint settle.
		LeanTween.scale(gameObject, new Vector2(1.3f, 1.15f), 0.03f).setEase(LeanTweenType.linear).setDelay(0.03f);
		LeanTween.scale(gameObject, new Vector2(1f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuint).setDelay(0.06f);

		// White flash
		transform.Find("BackgroundWhite").gameObject.SetActive(true);
		// The flash layer is sized 15 larger than Background on each axis so it shows past its
		// edges. It then fades from opaque to clear over 0.3f, starting after 0.1f.
		transform.Find("BackgroundWhite").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(15, 15);
		{
			Color targetColor = new Color(1, 1, 1, 0);
			Color fromColor   = new Color(1, 1, 1, 1);
			LeanTween.value(gameObject, fromColor, targetColor, 0.3f)
			.setDelay(0.1f)
			.setOnUpdateColor( (Color c) => {
				transform.Find("BackgroundWhite").GetComponent<Image>().color = c;
			});
		}

		SetupBackgroundGlow();
		SpawnConfetti();

		// Disable
		cursorMenu.active = false;
		// Clicks are ignored until the menu is reactivated .8f later, after the pop-in and the
		// flash have finished.
		FunctionTimer.NewFunc(
			delegate () {
				cursorMenu.active = true;
			}, .8f);
	}

	private void SpawnConfetti() {
		Window_Confetti.Show();
	}
	private void SetupBackgroundGlow() {
		transform.Find("BackgroundGlow").gameObject.SetActive(true);
		// The glows sit in a container that is 130 wider and 135 taller than Background.
		transform.Find("BackgroundGlow").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(130, 135);

		// Set up each glow
		SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_1"), 0f, new Vector2( 231,  -96), new Vector2( 305,  -149),  60,  30);
		// Glows come in pairs that share one path and angle range. The second of each pair is
		// passed 1.5f, half of the 3f period, so the two glows of a pair alternate.
		SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_2"), 1.5f, new Vector2( 231,  -96), new Vector2( 305,  -149),  60,  30);
		SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_3"), 0f, new Vector2(-307, -156), new Vector2(-257,   -93), 150, 120);
		SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_4"), 1.5f, new Vector2(-307, -156), new Vector2(-257,   -93), 150, 120);
		SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_5"), 0f, new Vector2( 305,  143), new Vector2( 262,    95), 330, 300);
		SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_6"), 1.5f, new Vector2( 305,  143), new Vector2( 262,    95), 330, 300);
		SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_7"), 0f, new Vector2(-255,   95), new Vector2(-309,  143), 250, 220);
		SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_8"), 1.5f, new Vector2(-255,   95), new Vector2(-309,  143), 250, 220);
	}
	private void SetupBackgroundGlowSingle(Transform glow, float skipTimerTo, Vector2 posStart, Vector2 posEnd, float angleStart, float angleEnd) {
		// The tween callbacks capture euler and col. Only z of the rotation and only the alpha of
		// the colour change, so x and y stay 0 and the image's own tint is kept.
		Vector3 euler = Vector3.zero;
		Color col = glow.GetComponent<Image>().color;
		RectTransform rectTransform = glow.GetComponent<RectTransform>();

		// Each 3f cycle moves the glow from posStart to posEnd and turns it from angleStart to
		// angleEnd over 2f. It also fades the glow in over 0.8f and fades it out from 1.2f to
		// 2.0f, so the glow is invisible for the last 1f of the cycle.
		FunctionPeriodic functionPeriodic = FunctionPeriodic.NewFunc(delegate () {
			LeanTween.value(gameObject, posStart, posEnd, 2f)
				.setOnUpdateVector2( (Vector2 vec) => {
					rectTransform.anchoredPosition = vec;
				});

			LeanTween.value(gameObject, angleStart, angleEnd, 2f)
				.setOnUpdate( (float _f) => {
					euler.z = _f;
					glow.localEulerAngles = euler;
				});

			LeanTween.value(gameObject, 0f, 1f, 0.8f)
				.setOnUpdate( (float _f) => {
					col.a = _f;
					glow.GetComponent<Image>().color = col;
				});
			LeanTween.value(gameObject, 1f, 0f, 0.8f)
				.setDelay(1.2f)
				.setOnUpdate( (float _f) => {
					col.a = _f;
					glow.GetComponent<Image>().color = col;
				});
		}, null, 3f);
		functionPeriodic.SkipTimerTo(skipTimerTo);
	}

	private void Hide_Instance() {
		gameObject.SetActive(false);
	}

	public static void Show(int minionScore, bool newPersonalBest, string leaderboardsString, Sprite medalSprite, int addUpgradeTokens, int unitsKilled, int shieldCount, int friendlyKills, int comboKills) {
		// Throws if Awake never set instance; only UpdateLeaderboardString checks for null.
		instance.Show_Instance(minionScore, newPersonalBest, leaderboardsString, medalSprite, addUpgradeTokens, unitsKilled, shieldCount, friendlyKills, comboKills);
	}

	public static bool IsVisible() {
		return instance.gameObject.activeSelf;
	}

	public static void UpdateLeaderboardString(string leaderboardString) {
		// The null check means leaderboard results that arrive when no panel has been set up are
		// dropped.
		if (instance != null) {
			instance.UpdateLeaderboardString_Instance(leaderboardString);
		}
	}
}
