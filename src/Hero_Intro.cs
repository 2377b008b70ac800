/*
 * Runs one knight introduction at a time. The constructor stores itself in static fields, turns
 * off player controls, applies a Hero_Intro time-scale effect, zooms the camera onto the hero,
 * spawns a random localized intro line and shows the intro window. Update only counts down a 0.2
 * second guard, after which TryCancel and Continue are allowed. Continue calls EndIntro, which
 * undoes each setup step and shows the hero list again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * Fancy introduction of the Hero
 * */
public class Hero_Intro {

    /// <summary>
    /// Only the latest intro is reachable from the static methods; a new one replaces it.
    /// </summary>
    private static Hero_Intro instance; // This is one way to make a singleton! (Outside class)
    private static bool b_IsActive;

    private Hero hero;
    private float timer;
    private float timerToCancel;
    private Effect_Text effectText;

    /// <summary>
    /// The setup steps here are undone in EndIntro, so a new step added here needs a matching step
    /// there.
    /// </summary>
    public Hero_Intro(Hero hero) {
        instance = this;
        b_IsActive = true;
        this.hero = hero;

        // Setup
        hero.HideHeroName();
        GameHandler.activeControls = false;
        GameHandler.forceActiveCamera = true;
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Hero_Intro, setTimeScale: true);

        timer = 2.8f;
        timerToCancel = 0.2f;

        effectText = Transform.Instantiate(SpriteHolder.instance.t_pfEffect_Text, hero.GetPosition() + new Vector3(10f, 5f), Quaternion.identity).gameObject.GetComponent<Effect_Text>();
        // Range(0, 6) picks one of the six lines; the text is then revealed using 0.07 and the
        // localized font.
        effectText.Setup(new string[] {
            Localization.GetString(Localization.Key.KnightIntro_1),
            Localization.GetString(Localization.Key.KnightIntro_2),
            Localization.GetString(Localization.Key.KnightIntro_3),
            Localization.GetString(Localization.Key.KnightIntro_4),
            Localization.GetString(Localization.Key.KnightIntro_5),
            Localization.GetString(Localization.Key.KnightIntro_6),
        }[UnityEngine.Random.Range(0, 6)], 0.07f, Localization.GetFont());

        // Engage Actions
        hero.CancelActiveHeroAction();
        hero.PlayAnimHeroIntro();

        GameHandler.SetCameraMoveSpeedModifier(3f);
        GameHandler.SetZoom(50f);
        GameHandler.GetCameraFollowPosition = () => {
            return hero.GetPosition() + new Vector3(0, 8 + 2);
        };
        GameHandler.EffectsCamera_Enable(0.3f, 0.4f);
        hero.SetHealthButtonsVisible(false);
        hero.ChangeLayerToEffectsCamera(true);

        FunctionUpdater.NewFunc(Update, "Hero_Intro");

        Window_Map.Hide();
        Window_HeroInfoList.Hide();
        Window_HeroIntro.Show(hero);
    }

    public static void Init() {
        b_IsActive = false;
    }

    public static bool IsActive() {
        return b_IsActive;
    }

    private bool Update() {
        // Uses the Hero_Intro time channel, so the guard runs at the pace set for that effect.
        timerToCancel -= TimeScaleManager.GetDeltaTime(TimeScaleManager.TimeType.Hero_Intro);
        if (timerToCancel <= 0f) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reverses the constructor: camera speed and zoom, text, follow target, time scale, controls,
    /// effects camera, layer, windows and the hero name are all put back.
    /// </summary>
    private void EndIntro() {
        // Cleanup
        GameHandler.SetCameraMoveSpeedModifier(1f);
        GameHandler.SetZoomReset();
        effectText.DestroySelf();
        GameHandler.GetCameraFollowPosition = null;
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Hero_Intro);
        GameHandler.activeControls = true;
        GameHandler.forceActiveCamera = false;
        GameHandler.EffectsCamera_Disable(0.3f);
        hero.SetHealthButtonsVisible(true);
        hero.ChangeLayerToEffectsCamera(false);
        b_IsActive = false;

        Window_HeroIntro.Hide();

        hero.StopAnimHeroIntro();

        Window_HeroInfoList.Show();

        hero.ShowHeroName();
    }

    private void Cancel_Instance() {
        // Cancel intro, for test purposes
        timer = 0f;
    }

    public static void Cancel() {
        if (IsActive() && instance != null) {
            instance.Cancel_Instance();
        }
    }

    /// <summary>
    /// Has effect only once the 0.2 second guard has run out.
    /// </summary>
    public static void TryCancel() {
        if (IsActive() && instance != null && instance.timerToCancel <= 0f) {
            instance.Cancel_Instance();
        }
    }

    /// <summary>
    /// The only path to EndIntro; before the guard runs out, calls are ignored.
    /// </summary>
    public static void Continue() {
        if (IsActive() && instance != null && instance.timerToCancel <= 0f) {
            instance.EndIntro();
        }
    }
}
