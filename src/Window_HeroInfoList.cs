/*
 * Keeps an in-game list of hero panels, one per added hero, each showing the avatar, four
 * normalized stat bars, icons for its displayed skills and a respawn bar. AddHero builds, stacks
 * and records a panel per hero, and UpdateHeroDead later finds that panel to drive its respawn
 * bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_HeroInfoList : MonoBehaviour {

    public static Window_HeroInfoList instance;

    public Transform pfWindow_HeroInfoList_Single;
    public Transform pfWindow_HeroInfoList_Skill;
    public Transform pfWindow_HeroInfoList_SkillIcon;

    private Transform container;

    /// <summary>
    /// Running vertical offset for the next panel; it grows by each panel's height plus a gap and
    /// nothing in this class lowers it.
    /// </summary>
    private float nextItemYPos;
    /// <summary>
    /// Maps each hero to its panel; adding the same hero twice points the key at the newer panel
    /// while the older one stays in the container.
    /// </summary>
    private Dictionary<Hero_Info, Transform> heroInfoTransformDic;

    private void Awake() {
        instance = this;
        heroInfoTransformDic = new Dictionary<Hero_Info, Transform>();

        container = transform.Find("Container");
        // Clears any panels placed in the scene so the list starts empty.
        MyUtils.DestroyChildren(container);
    }

    private void OnChangeInput() {

    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }

    public static void Show() {
        instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Heroes without a panel are ignored. A timer at or below zero hides the bar; otherwise the
    /// fill is the elapsed share, so 4 left of 10 gives (10 - 4) / 10 = 0.6.
    /// </summary>
    public static void UpdateHeroDead(Hero_Info heroInfo, float respawnTimer, float respawnTimerMax) {
        if (instance.heroInfoTransformDic.ContainsKey(heroInfo)) {
            Transform heroWindow = instance.heroInfoTransformDic[heroInfo];
            if (respawnTimer <= 0f) {
                heroWindow.Find("RespawnBar").gameObject.SetActive(false);
            } else {
                heroWindow.Find("RespawnBar").gameObject.SetActive(true);
                heroWindow.Find("RespawnBar").Find("Bar").Find("BarIn").localScale = new Vector3((respawnTimerMax - respawnTimer) / respawnTimerMax, 1f);
            }
        }
    }

    public static void AddHero(Hero_Info heroInfo) {
        instance.AddHero_Instance(heroInfo);
    }

    private void AddHero_Instance(Hero_Info heroInfo) {
        Transform heroWindow = Instantiate(pfWindow_HeroInfoList_Single);
        instance.heroInfoTransformDic[heroInfo] = heroWindow;
        heroWindow.SetParent(container, false);
        heroWindow.Find("RespawnBar").gameObject.SetActive(false);

        UnitSkeleton skeleton = heroWindow.Find("Avatar").Find("Body").GetComponent<UnitSkeleton>();

        heroWindow.Find("Avatar").Find("Body").GetComponent<MeshRenderer>().material.mainTexture = heroInfo.GetSkeletonSpriteSheetOvermap();
        skeleton.Init(new Sprite_Tiles(), 0f);

        // Each normalized value is the horizontal scale of a bar fill, so 0.5 draws a half-full
        // bar.
        heroWindow.Find("Stats_Health").Find("Bar").Find("BarIn").localScale = new Vector3(heroInfo.GetLevelHealthNorm(), 1f);
        heroWindow.Find("Stats_Speed").Find("Bar").Find("BarIn").localScale = new Vector3(heroInfo.GetLevelSpeedNorm(), 1f);
        heroWindow.Find("Stats_Defense").Find("Bar").Find("BarIn").localScale = new Vector3(heroInfo.GetLevelDefenseNorm(), 1f);
        heroWindow.Find("Stats_Attack").Find("Bar").Find("BarIn").localScale = new Vector3(heroInfo.GetLevelAttackNorm(), 1f);

        // Skills
        Transform skillContainer = heroWindow.Find("SkillContainer");
        MyUtils.DestroyChildren(skillContainer);
        int skillNumber = 0;
        foreach (Hero_ActionInfo actionInfo in heroInfo.actionInfoList) {
            // Skipped types do not advance skillNumber, so the shown icons sit 35 units apart with
            // no gaps.
            if (!Hero_ActionInfo.ShowTypeInGameSceneHeroWindow(actionInfo.type)) continue;

            Transform skillIconTransform = Instantiate(pfWindow_HeroInfoList_SkillIcon);
            skillIconTransform.SetParent(skillContainer, false);

            skillIconTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(35f * skillNumber, 0f);
            skillIconTransform.Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetSprite(actionInfo.type);
            
            skillNumber++;
        }

        float rowHeight = 87f;
        heroWindow.Find("BackgroundLines").GetComponent<RectTransform>().sizeDelta = new Vector2(200f, rowHeight);

        // Each panel sits one row height above the running offset, which then grows by 87 plus a
        // 5-unit gap: panels land at y 87, 179, 271.
        heroWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, nextItemYPos + rowHeight);
        nextItemYPos += rowHeight + 5f;
    }
}
