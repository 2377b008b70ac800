/*
 * Builds a status panel for a multiplayer defense mode that covers every upgrade at least one
 * player owns. Each listed upgrade gets its text, then a block of small bars per player, filled in
 * that player's color up to their level. If the upgrade is a combo the local player owns, icons
 * for the combo's buttons follow. The single window is reached through the static Show, Hide and
 * IsVisible_Static, which use the instance set in Awake. Each Show rebuilds the container and the
 * icon-refresh delegate, which InputHandler.onChangeInput triggers so icons follow the current
 * input scheme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_Multiplayer_Defense_Upgrades : MonoBehaviour {

	public static Window_Multiplayer_Defense_Upgrades instance;

	/// <summary>
	/// Collects one closure per drawn combo icon. It is reset on each Show before new icons are
	/// added, so it only holds closures for the images of the latest build.
	/// </summary>
	private MyUtils.DelVoid onChangeInput_ComboButtons;

	private void Awake() {
		instance = this;
		// Zeroes the position and size offsets so the window sits exactly on its anchors.
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		Hide_Instance();
	}

	private void OnChangeInput() {
		if (onChangeInput_ComboButtons != null) onChangeInput_ComboButtons();
	}
	private void Start() {
		// Awake deactivates the object, and Unity runs Start only once an object is active. So
		// this subscription happens only when the window is first shown.
		InputHandler.onChangeInput += OnChangeInput;
	}

	private void OnDestroy() {
		InputHandler.onChangeInput -= OnChangeInput;
	}

	private void Show_Instance() {
		OnChangeInput();
		
		gameObject.SetActive(true);

		Transform container = transform.Find("Container");

		MyUtils.DestroyChildren(container);

		int upgradeIndex = 0;

		onChangeInput_ComboButtons = null;
		
		// Holds one color per player index, 0 to 3, used to fill that player's upgrade bars.
		Color[] playerColorArr = new Color[]{ MyUtils.GetColorFromString("008BFF"), MyUtils.GetColorFromString("26D82F"), MyUtils.GetColorFromString("2ACBD2"), MyUtils.GetColorFromString("A9D826") };
		List<Dictionary<GameHandlerLogic_Multiplayer_Defense.Upgrade, int>> playerUpgradesList = GameHandlerLogic_Multiplayer_Defense.playerUpgrades;

		foreach( GameHandlerLogic_Multiplayer_Defense.Upgrade upgrade in GameHandlerLogic_Multiplayer_Defense.upgradeArr ) {
			bool hasAtLeastOneUpgrade = false;
			// Reading through the indexer requires every player dictionary to contain every
			// upgrade in upgradeArr, or a KeyNotFoundException is thrown.
			foreach( Dictionary<GameHandlerLogic_Multiplayer_Defense.Upgrade, int> playerUpgrades in playerUpgradesList ) {
				if( playerUpgrades[upgrade] > 0 ) {
					hasAtLeastOneUpgrade = true;
					break;
				}
			}

			if( hasAtLeastOneUpgrade ) {
				// Rows sit 20 units apart using upgradeIndex, which counts only listed rows, so
				// skipped upgrades leave no gaps; the third listed row is at y = 40.
				Text upgradeText = MyUtils.DrawText( GameHandlerLogic_Multiplayer_Defense.GetUpgradeText(upgrade), container, new Vector2( 10f, 20*upgradeIndex ), 12, Localization.GetFont() );
				upgradeText.gameObject.AddComponent<Outline>();
				upgradeText.alignment = TextAnchor.MiddleLeft;

				float posXOffset = 0f;

				// Each player gets a 30-unit block with bar i at x = 130 + posXOffset + 6*i. For
				// player 1 and bar 2 that is 130 + 30 + 12 = 172. Bars above the player's level
				// are drawn white at 20% alpha.
				for( int playerIndex = 0; playerIndex < playerUpgradesList.Count; playerIndex++ ) {
					Dictionary<GameHandlerLogic_Multiplayer_Defense.Upgrade, int> playerUpgrades = playerUpgradesList[playerIndex];

					for( int i = 1; i <= GameHandlerLogic_Multiplayer_Defense.GetUpgradeMax(upgrade); i++ ) {
						Color color;
						if( playerUpgrades[upgrade] >= i ) { color = playerColorArr[playerIndex]; } else { color = new Color( 1f,1f,1f, .2f ); }

						MyUtils.DrawSprite( color, container, new Vector2( 130 + posXOffset + 6*i, 20*upgradeIndex ), new Vector2( 4, 13 ) );
					}

					// After the loop posXOffset equals 30 times the player count, so combo icons
					// start just past the last player's block.
					posXOffset += 30f;
				}

				// Combo icons are drawn only for the local player's own upgrade, looked up by
				// GetPlayerIndexMe.
				if( GameHandlerLogic_Multiplayer_Defense.IsCombo(upgrade) && playerUpgradesList[Multiplayer_Match.GetPlayerIndexMe()][upgrade] > 0 ) {
					Player.Combo combo = GameHandlerLogic_Multiplayer_Defense.GetCombo(upgrade);
					Player.GamepadButton[] gamepadButtonArr = ComboInfo.GetComboButtons(combo);
					Vector2 imageSize = new Vector2(13f,13f);

					// Icons are spaced 15 units apart: x = 130 + posXOffset + 15*i.
					for( int i = 0; i < gamepadButtonArr.Length; i++ ) {
						switch( gamepadButtonArr[i] ) {
							// Default shares the X case, so any button not listed here shows the
							// Attack_X icon.
							default:
							case Player.GamepadButton.X: {
								// Each case keeps its own action in a local, so its closure
								// fetches that action's sprite again when the input changes.
								InputHandler.ButtonAction xInputButton = InputHandler.ButtonAction.Attack_X;

								RectTransform imageRectTransform = MyUtils.DrawSprite( InputHandler.GetSprite(xInputButton), container, new Vector2( 130 + posXOffset + 15*i, 20*upgradeIndex ), imageSize );
								onChangeInput_ComboButtons += delegate() {
									imageRectTransform.GetComponent<Image>().sprite = InputHandler.GetSprite(xInputButton);
								};
							}
							break;
							case Player.GamepadButton.Y: {
								InputHandler.ButtonAction yInputButton = InputHandler.ButtonAction.Attack_Y;

								RectTransform imageRectTransform = MyUtils.DrawSprite( InputHandler.GetSprite(yInputButton), container, new Vector2( 130 + posXOffset + 15*i, 20*upgradeIndex ), imageSize );
								onChangeInput_ComboButtons += delegate() {
									imageRectTransform.GetComponent<Image>().sprite = InputHandler.GetSprite(yInputButton);
								};
							}
							break;
							case Player.GamepadButton.A: {
								InputHandler.ButtonAction dashInputButton = InputHandler.ButtonAction.Dash;

								RectTransform imageRectTransform = MyUtils.DrawSprite( InputHandler.GetSprite(dashInputButton), container, new Vector2( 130 + posXOffset + 15*i, 20*upgradeIndex ), imageSize );
								onChangeInput_ComboButtons += delegate() {
									imageRectTransform.GetComponent<Image>().sprite = InputHandler.GetSprite(dashInputButton);
								};
							}
							break;
							case Player.GamepadButton.B: {
								InputHandler.ButtonAction counterInputButton = InputHandler.ButtonAction.Counter;

								RectTransform imageRectTransform = MyUtils.DrawSprite( InputHandler.GetSprite(counterInputButton), container, new Vector2( 130 + posXOffset + 15*i, 20*upgradeIndex ), imageSize );
								onChangeInput_ComboButtons += delegate() {
									imageRectTransform.GetComponent<Image>().sprite = InputHandler.GetSprite(counterInputButton);
								};
							}
							break;
						}
					}
				}

				upgradeIndex++;
			}
		}
	}
	public static void Hide() {
		// The static methods require Awake to have set instance; before that they throw a
		// NullReferenceException.
		instance.Hide_Instance();
	}
	private void Hide_Instance() {
		gameObject.SetActive(false);
	}
	public static void Show() {
		instance.Show_Instance();
	}

	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}
	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}
