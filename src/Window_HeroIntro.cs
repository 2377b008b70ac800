/*
 * Shows a hero introduction window with the hero's name and a row per skill, each with icon,
 * localized name and description, plus a continue prompt whose icon follows the current input
 * device. The window hides itself in Awake, and each Show destroys the previous skill rows before
 * building new ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_HeroIntro : MonoBehaviour {

    public static Window_HeroIntro instance;

    public Transform pfWindow_HeroIntro_SkillItem;

    /// <summary>
    /// Kept so OnDestroy removes the same delegate instance that Awake added to the language event.
    /// </summary>
    private MyUtils.DelVoid setFontsHandler;

    private void Awake() {
        instance = this;

        transform.localPosition = Vector3.zero;
        
        MyUtils.DelVoid SetFonts = () => {
            transform.Find("SkipIntro").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("SkipIntro").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Continue).ToUpper();
        };
        SetFonts();
        Localization.onChangeLanguage += SetFonts;
        setFontsHandler = SetFonts;

        Hide_Instance();
    }

    private void OnChangeInput() {
        transform.Find("SkipIntro").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
    }

    private void Start() {
        // Later input changes refresh the prompt icon; Show also calls OnChangeInput, so the icon
        // is current each time the window opens.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= setFontsHandler;
        InputHandler.onChangeInput -= OnChangeInput;
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(Hero hero) {
        instance.Show_Instance(hero);
    }

    private void Show_Instance(Hero hero) {
        gameObject.SetActive(true);
        OnChangeInput();

        transform.Find("Name").Find("Text").GetComponent<Text>().text = hero.heroInfo.GetName();

        Hero_Info heroInfo = hero.heroInfo;
        Transform skillContainer = transform.Find("SkillContainer");
        MyUtils.DestroyChildren(skillContainer);
        int skillNumber = 0;
        for (int i = 0; i < heroInfo.actionInfoList.Count; i++) {
            Hero_ActionInfo actionInfo = heroInfo.actionInfoList[i];
            // None slots are skipped and skillNumber counts only real skills, so rows stack 94
            // units apart without gaps; the third shown skill sits at y -188.
            if (actionInfo.type == Hero_ActionInfo.Type.None) continue;

            Transform skillTransform = Instantiate(pfWindow_HeroIntro_SkillItem);
            skillTransform.SetParent(skillContainer, false);

            skillTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -94f * skillNumber);
            skillTransform.Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetSprite(actionInfo.type);

            // Text
            skillTransform.Find("Name").GetComponent<Text>().font = Localization.GetFont();
            skillTransform.Find("Name").GetComponent<Text>().text = Hero_ActionInfo.GetName(actionInfo.type);
            skillTransform.Find("Description").GetComponent<Text>().font = Localization.GetFont();
            skillTransform.Find("Description").GetComponent<Text>().text = Hero_ActionInfo.GetDescription(actionInfo.type);

            skillNumber++;
        }
    }
}
