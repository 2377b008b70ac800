/*
 * Shows the startup language picker. Start builds one choice per language, each pairing a
 * localized label with a callback, and hands them to Window_MultipleChoice. Picking any entry
 * stores that language and loads the main menu scene. The child "Button" image is kept in step
 * with InputHandler's sprite for the menu-select action through the static onChangeInput event,
 * which is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChooseLanguageScene : MonoBehaviour
{
    private void Start()
    {
        // The order of the Add calls below is the order of the array handed to the window, and
        // each entry needs a matching Localization.Language value.
        List<Window_MultipleChoice.Choice> list = new List<Window_MultipleChoice.Choice>();


        //language key list
        {
            // Each lambda captures a fixed enum constant, so no callback shares a loop variable
            // with another, and its label comes from GetLanguageString for that same constant.
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.English),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.English);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.French),
                                                         () =>
                                                         {
                                                             SetLanguage(Localization.Language.French);
                                                         }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Italian),
                                                         () =>
                                                         {
                                                             SetLanguage(Localization.Language.Italian);
                                                         }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.German),
                                                         () =>
                                                         {
                                                             SetLanguage(Localization.Language.German);
                                                         }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Spanish),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Spanish);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Polish),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Polish);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Portuguese_Brazil),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Portuguese_Brazil);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Portuguese),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Portuguese);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Russian),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Russian);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Chinese_Simplified),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Chinese_Simplified);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Chinese_Traditional),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Chinese_Traditional);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Japanese),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Japanese);
                                                        }));
            list.Add(new Window_MultipleChoice.Choice(Localization.GetLanguageString(Localization.Language.Korean),
                                                        () =>
                                                        {
                                                            SetLanguage(Localization.Language.Korean);
                                                        }));

        }

        // Show takes an array, so the list is converted only after every choice has been added,
        // and the first argument is passed as an empty string.
        Window_MultipleChoice.Show("", list.ToArray());

        // Subscribing makes later input changes refresh the icon, and the direct call sets it once
        // now, since the event may not fire until the input actually changes.
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    void OnChangeInput()
    {
        // The child is looked up by the name "Button" on every call, so if it is renamed or
        // removed, Find returns null and this line throws.
        transform.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }
    private void OnDestroy()
    {
        // The event is static, so without this removal it would go on calling OnChangeInput after
        // the scene is gone, and reading transform on the destroyed component would throw.
        InputHandler.onChangeInput -= OnChangeInput;
    }

    void SetLanguage(Localization.Language language)
    {
        // The choice is saved before leaving, and Loader.Load then moves to the main menu, so
        // every entry ends this scene.
        Options.SetLanguage(language);
        Loader.Load("MainMenu");
    }

}
