using UnityEngine;

/// <summary>
/// The player's second chance in battle (see Window_SecondChance), ticked by GameHandler: once a
/// battle, at death, the player fights for its life with five right sword presses before the bar
/// runs out; all five revive it, a wrong press or the end of the bar is the death.
/// </summary>
public class SecondChance {

    private const int PRESS_AMOUNT = 5;
    private const float TIME = 4f;

    private static bool active;
    private static bool available;
    private static float timer;
    private static int correct;
    private static Player.GamepadButton button;

    public static void Init_Static() {
        active = false;
        available = true;
    }

    /// <summary>
    /// False when this battle's second chance is used up.
    /// </summary>
    public static bool TryTrigger() {
        if (!available) return false;
        available = false;
        active = true;
        timer = TIME;
        correct = 0;
        Window_SecondChance.Show();
        Window_SecondChance.SetCorrect(0);
        Window_SecondChance.RefreshBar(1f);
        NextButton();
        return true;
    }

    // The button to press shows as its key, or its gamepad letter
    private static void NextButton() {
        button = Random.Range(0, 2) == 0 ? Player.GamepadButton.X : Player.GamepadButton.Y;
        string key = button == Player.GamepadButton.X ? string.Empty + Options.K_Attack_X : string.Empty + Options.K_Attack_Y;
        Window_SecondChance.SetMessage(InputHandler.IsActiveInput_Gamepad() ? button.ToString() : key, Color.white);
    }

    public static void Update_Static() {
        if (!active) return;
        // Real time: the world around is slowed
        timer -= Time.unscaledDeltaTime;
        Window_SecondChance.RefreshBar(Mathf.Max(0f, timer / TIME));
        bool pressedX = InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X);
        bool pressedY = InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y);
        if (pressedX || pressedY) {
            if ((pressedX ? Player.GamepadButton.X : Player.GamepadButton.Y) != button) {
                Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Wrong, Player.instance.GetPosition());
                End(false);
                return;
            }
            correct++;
            Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Hit, Player.instance.GetPosition());
            Window_SecondChance.SetCorrect(correct);
            if (correct >= PRESS_AMOUNT) {
                End(true);
                return;
            }
            NextButton();
        }
        if (timer <= 0f) End(false);
    }

    private static void End(bool success) {
        active = false;
        if (success) {
            Window_SecondChance.SecondChance_Completed();
            FunctionTimer.NewTimer(Window_SecondChance.Hide, 1.5f, true);
        } else {
            Window_SecondChance.Hide();
        }
        Player.instance.SecondChance_End(success);
    }
}
