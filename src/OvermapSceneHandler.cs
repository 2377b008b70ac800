/*
 * Runs the overmap scene. Awake sets up or loads the world, hooks event and controller callbacks
 * and builds walls. Start shows first-run and status windows. Update steps the overmap each frame
 * at a speed taken from the sim state and advances the one building under construction.
 * Region-taken flashes wait in a static queue and are shown one at a time, with each flash's close
 * callback pulling the next.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using MyFogOfWar;
using myNameSpace;
using Pathfinding;
using UnityEngine.SceneManagement;

public class OvermapSceneHandler : MonoBehaviour {
	/// <summary>
	/// Set in Awake only after the main-menu check passes; GetOvermapSimSpeed_Static reads it.
	/// </summary>
	public static OvermapSceneHandler instance = null;

	public enum OvermapSimState {
		Paused,
        Normal,
        Fast,
		Building
    }

	public Window_OvermapFeed window_OvermapFeed;
	public Window_LoadFailed window_LoadFailed;
	public Window_SteamFailed window_SteamFailed;

	public Transform seaBackground;

	public static GameState.GameMode gameMode;
	public static bool load;
	public static bool newGame;

	/// <summary>
	/// Created in Awake only when a new game or a load starts; because it is static, it carries
	/// over when the scene reloads without either flag.
	/// </summary>
	private static List<Region> queueFlashRegionTaken;
	public static Overmap_Building activeBuilding;

	private void Awake() {
		
		// Switches to another scene and returns early, so instance and every later setup step are
		// left undone for this object.
		if (!MainMenuHandler.alreadyInit) {
			Loader.Load("ControllerRecommended");
			return;
		}

		instance = this;

		FunctionUpdater.Init_Static();
		TimeScaleManager.ResetEffects();

		if (newGame || load) {
			FogOfWarRenderTextureSave.Init();
			queueFlashRegionTaken = new List<Region>();
		}

		if (!load) {
			Overmap.Init(gameMode);
		} else {
			// Clearing the flag after loading means a later scene load goes through Overmap.Init
			// unless load is set again.
			SaveLoad.LoadFirst();
			SaveLoad.Load();
			load = false;
		}

		// Resetting before adding keeps listeners from an earlier run of this scene from stacking
		// with this one.
		Event_Speaker.Reset_Listeners();
		Event_Speaker.Add_Listener(Event_Callback, "OvermapSceneHandler");

		Overmap.LoadedOvermap();
		Options.PathfindingUseMultithreading = true;
		OvermapControls.isEnabled = true;
		activeBuilding = null;

		// Show the fog of war
		transform.Find("CameraFogOfWar").gameObject.SetActive(true);

		InputHandler.onControllerDisconnected = OnControllerDisconnected;
		Clock.Init();
		window_OvermapFeed.Init();

		OvermapBuilder.Build_Walls(Overmap.map);

		if (seaBackground != null) {
			seaBackground.gameObject.SetActive(true);
		}
	}

	private void Event_Callback(Event_Trigger trigger, object obj) {
		switch (trigger) {
			case Event_Trigger.Castle_TakenOver:
				// A win means no region reports IsEnemy; an empty regionList also counts as a win.
				bool hasWon = true;
				foreach (Region region in Overmap.regionList) {
					if (region.IsEnemy()) {
						hasWon = false;
						break;
					}
				}
				if (hasWon) {
					// Player took it over
					Steamworks_Stats.TryAchievement("takeAllRegions");

					Window_Victory.Show();
				}
				break;
			case Event_Trigger.Overmap_BuildingDiedInOvermapBattle:
				Overmap_Building building = obj as Overmap_Building;
				// When the destroyed building is the one under construction, construction stops,
				// its info window closes and controls turn back on.
				if(activeBuilding == building) {
					SetActiveBuilding(null);
					Window_BuildingInfo.Hide();
					OvermapControls.isEnabled = true;
				}
				break;
		}
	}
		
	private void Start() {
		if (SteamManager.Initialized) {
			string steamName = SteamManager.GetPersonaName();
			window_SteamFailed.Hide();
		}

		if (newGame) {
			newGame = false;
			// Character Creator
			OvermapControls.isEnabled = false; // Does not enable until it is closed
			Window_CharacterCreator.Show();
		}
		GameState.OvermapScene_Loaded();

		Music_Player.Play(Music_Player.Music.Dominion);

		// A short delay before the first queued flash; after that, each flash's close callback
		// calls the handler again.
		FunctionTimer.NewFunc(HandleQueueFlashRegionTaken, .01f);

		// Same victory check as on Castle_TakenOver, so loading a map with no enemy region left
		// also shows the victory window.
		bool hasWon = true;
		foreach (Region region in Overmap.regionList) {
			if (region.IsEnemy()) {
				hasWon = false;
				break;
			}
		}
		if (hasWon) {
			// Player took it over
			Steamworks_Stats.TryAchievement("takeAllRegions");

			Window_Victory.Show();
		}
		window_LoadFailed.Hide();


		// Shown only when Twitch was used before, is off now, and no battle has run this session.
		if (Options.HasPlayerUsedTwitchBefore() && !TwitchIrc_Single.IsEnabled() && GameState.GetSessionBattleCount() == 0) {
			OvermapWindow_TwitchUsed.Show();
		} else {
			OvermapWindow_TwitchUsed.Hide();
		}
	}

	private void Update() {
		// Frame time is scaled by the sim speed, so when paused the factor is 0 and the overmap
		// gets a zero step.
		Overmap.Update(Time.deltaTime * GetOvermapSimSpeed());
		OvermapControls.Update();

		if(activeBuilding != null) {
			// Uses Overmap.deltaTime, read after this frame's Overmap.Update, times the
			// building-speed upgrade. Once the building is finished, the slot clears and progress
			// stops being added.
			activeBuilding.AddProgress(Overmap.deltaTime * GameState.overmapUpgrades.GetBuildingSpeed());
			if (activeBuilding.IsBuilt()) {
				SetActiveBuilding(null);
			}
		}
	}

	private void OnControllerDisconnected() {
		// The disconnect delegate set in Awake is not cleared in this class, so this scene-name
		// check limits the menu to the Overmap scene.
		if (SceneManager.GetActiveScene().name == "Overmap") {
			Window_OvermapMenu.Show();
			Window_OvermapMenu.ShowControllerDisconnectedMessage();
		}
	}

	public void FlashRegionTaken(Region region, bool win) {
		string flashText;
		Color flashTextColor;
		if (win) {
			// Taken over
			flashText = "Region Taken!";
			flashTextColor = MyUtils.GetColor255(32f, 225f, 0f, 255f);
		} else {
			// Lost
			flashText = "Region Lost!";
			flashTextColor = MyUtils.GetColor255(200f, 0f, 0f, 255f);
		}

		// Controls stay off and the camera follows the region center until the window's 3-second
		// close callback restores both and shows the next queued region.
		OvermapControls.isEnabled = false;
		Vector3 regionCenterPos = Region.GetRegionCenterPosition(region);
		OvermapHandler.GetCameraFollowPosition = () => { return regionCenterPos; };
        Window_FlashRegionTaken.Show(flashText, flashTextColor, regionCenterPos, Camera.main, UICanvas.uiCamera, 3f, () => {
            OvermapControls.isEnabled = true;
			OvermapHandler.GetCameraFollowPosition = null;
			HandleQueueFlashRegionTaken();
        });
	}

	public static void EnqueueFlashRegionTaken(Region region) {
		// Removing first keeps each region in the queue at most once and moves a repeat to the
		// back: [A, B] plus A gives [B, A].
		queueFlashRegionTaken.Remove(region);
		queueFlashRegionTaken.Add(region);
	}

	private void HandleQueueFlashRegionTaken() {
		if(queueFlashRegionTaken.Count > 0) {
			Region region = queueFlashRegionTaken[0];
			queueFlashRegionTaken.RemoveAt(0);

			// Win or loss is decided when the flash is shown, from who holds the region at that
			// moment, not when it was queued.
			FlashRegionTaken(region, !region.IsEnemy());
		}
	}

	public static void SetActiveBuilding(Overmap_Building overmapBuilding) {
		activeBuilding = overmapBuilding;
	}


	/// <summary>
	/// Relies on instance being set by Awake; before that, instance is null.
	/// </summary>
	public static float GetOvermapSimSpeed_Static() {
		return instance.GetOvermapSimSpeed();
	}

	private float GetOvermapSimSpeed() {
		switch (OvermapControls.overmapSimState) {
			case OvermapSimState.Paused:	return 0f;
			// Default shares the Normal case, so an unlisted state runs at 1x; Fast and Building
			// both run at 3x.
			default:
			case OvermapSimState.Normal:	return 1f;
			case OvermapSimState.Fast:		return 3f;
			case OvermapSimState.Building:	return 3f;
		}
	}
}
