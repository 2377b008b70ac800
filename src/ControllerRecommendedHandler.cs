/*
 * Runs a two-second splash: the black overlay fades out during the first second, fades back in
 * during the last half second, and then loads the language picker or the main menu, as Options
 * decides. In the editor the timer starts at zero, so the splash is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerRecommendedHandler : MonoBehaviour
{
    public Image blackImage;
    public Text text;
    float timer = TIMER;
    const float TIMER = 2f;
    public Color color = new Color(0, 0, 0, 1);

    void Start()
    {
        color = new Color(0, 0, 0, 1);
        blackImage.color = color;

        text.font = Localization.GetFont();
        text.text = Localization.GetString(Localization.Key.ControllerRecommended).ToUpper();

        if (Application.isEditor)
        {
            timer = 0;
        }

    }
    void Update()
    {
        // Alpha changes by 3 per second, so each fade takes about a third of a second; for
        // example, the overlay is clear by the time the timer drops from 2 to about 1.67.
        if (timer > TIMER - 1)
        {
            color.a -= 3 * Time.deltaTime;
            if (color.a < 0)
                color.a = 0f;

            blackImage.color = color;
        }
        if (timer < TIMER / 4)
        {
            color.a += 3 * Time.deltaTime;
            if (color.a > 1)
                color.a = 1f;

            blackImage.color = color;
        }

        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            if (Options.ShowChooseLanguage())
            {
                Loader.Load("ChooseLanguage");
            }
            else
            {

                Loader.Load("MainMenu");
            }

        }

    }

}
