/*
 * Shows the challenge info panel during play: the player's personal best, the live score and three
 * medal thresholds. One panel sets itself as the static instance in Awake and hides. The static
 * Show fills the labels and resets the score to 0, UpdateScore changes the live count, and
 * ReachedMedal marks a medal as earned.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Challenge_ProvideSupport_Info : MonoBehaviour {

	public static Window_Challenge_ProvideSupport_Info instance;
	
	private void Awake() {
		instance = this;
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		Hide_Instance();
	}

	private void Show_Instance(int personalBestScore, bool showSilverTimer, bool showGoldTimer) {
		gameObject.SetActive(true);

		// A best score of 0 or less counts as none, and the label is hidden.
		if (personalBestScore > 0) {
			transform.Find("PersonalBest").gameObject.SetActive(true);
			transform.Find("PersonalBest").GetComponent<Text>().text = Localization.GetString(Localization.Key.PersonalBest, new string[] { "" + personalBestScore });
		} else {
			// Hidden until a later show has a best score.
			transform.Find("PersonalBest").gameObject.SetActive(false);
		}

		UpdateScore(0);

		transform.Find("Bronze").Find("KillCount").GetComponent<Text>().text = "" + 800;
		transform.Find("Silver").Find("KillCount").GetComponent<Text>().text = "" + 1000;
		transform.Find("Gold").Find("KillCount").GetComponent<Text>().text = "" + 1200;

		// Only Silver and Gold are toggled here; Bronze keeps whatever state it already has.
		transform.Find("Silver").gameObject.SetActive(showSilverTimer);
		transform.Find("Gold").gameObject.SetActive(showGoldTimer);
	}

	public static void UpdateScore(int minionScore) {
		instance.transform.Find("KillCount").GetComponent<Text>().text = "" + minionScore;
	}

	public static void ReachedMedal(string medal) {
		// medal must name a direct child such as Bronze, Silver or Gold. Every Text and Image
		// directly under that child turns opaque white, and Show_Instance never restores the
		// earlier colours.
		foreach (Transform child in instance.transform.Find(medal)) {
			if (child.GetComponent<Text>() != null) {
				child.GetComponent<Text>().color = new Color(1, 1, 1);
			}
			if (child.GetComponent<Image>() != null) {
				child.GetComponent<Image>().color = new Color(1, 1, 1);
			}
		}
	}

	public static void Hide() {
		instance.Hide_Instance();
	}

	private void Hide_Instance() {
		gameObject.SetActive(false);
	}

	public static void Show(int personalBestScore, bool showSilverTimer, bool showGoldTimer) {
		instance.Show_Instance(personalBestScore, showSilverTimer, showGoldTimer);
	}

	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}

	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}	
