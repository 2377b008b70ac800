using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Knights. From the start (boot, main menu, Play, New Game, campaign, Use defaults,
// the character creator) on the host's map (OvermapMap), with regions 1, 5 and 6 the player's.
// The castle of region 5, up the road from the start, offers three knights, as each castle of the
// map does: level 1, no stat bonus, 20 soldiers, at a cost modifier of .5 (40 gold each).
// A knight's way through a save and Continue is in SaveLoadTests (its Continue test).
public class KnightTests : GameTest
{
    // Keys: Space select, Z back, PageDown next, C action 1, arrows move, F runs the map's time,
    // Backspace the upgrades (the knights' orders one tab on).

    private const int KNIGHT_COST = 40;

    private void StartCampaign()
    {
        ListenForExceptions();
        OvermapMap.PlayerRegions.UnionWith(new int[] { 1, 5, 6 });
        BootToMainMenu();
        NewCampaignWithDefaults();
        CloseCharacterCreator();
    }

    private static OvermapNode Castle { get { return Overmap.regionList[5].castle; } }

    // From the castle's side: its node window, then the next tab, the knights it offers.
    private void OpenRecruitWindow()
    {
        Press("Space");
        Assert.True(Find("Window_NodeInfo").activeSelf);
        Press("PageDown");
        Assert.False(Find("Window_NodeInfo").activeSelf);
        Assert.True(Find("Window_RecruitHero").activeSelf);
    }

    private List<Overmap_Hero> Knights()
    {
        return Overmap.heroList.FindAll(hero => !hero.IsPlayer() && !hero.IsEnemy());
    }

    private float FlashAlpha(string path)
    {
        return Find(path).GetComponent<Image>().color.a;
    }

    [Fact]
    public void KnightIsRecruitedAtACastleOrderedToARegionAndGoesThere()
    {
        if (RunFresh()) return;
        StartCampaign();
        WalkTo((Vector2)Castle.GetPosition() + new Vector2(10f, 0f));
        RunTimeUntil(() => GameState.GetGold() >= KNIGHT_COST, 900);

        OpenRecruitWindow();
        Assert.Equal(3, Castle.heroRecruitInfoList.Count);
        Hero_Recruit_Info recruit = Castle.heroRecruitInfoList[0];
        Assert.Equal(KNIGHT_COST, recruit.cost);
        Assert.True(Shows("Window_RecruitHero/Label_FriendlyKnights: KNIGHTAMOUNT: 0/2"));
        Assert.True(Shows("Name: " + recruit.heroInfo.GetName()));
        // Its skills: the angle attack every knight has and, at level 1, one more of those a
        // friendly knight can have that early.
        Assert.Equal(2, recruit.heroInfo.actionInfoList.Count);
        Hero_ActionInfo.Type skill = recruit.heroInfo.actionInfoList[1].type;
        Assert.Contains(skill, new[] { Hero_ActionInfo.Type.Healing, Hero_ActionInfo.Type.Mortars, Hero_ActionInfo.Type.Passive_ArrowDeflect });
        Assert.True(Shows("Text: FOVATTACK"));
        Assert.True(Shows("Text: " + Hero_ActionInfo.GetName(skill).ToUpper()));

        int gold = GameState.GetGold();
        Press("Space");
        Assert.False(Find("Window_RecruitHero").activeSelf);
        Assert.True(OvermapControls.isEnabled);
        Assert.Equal(gold - KNIGHT_COST, GameState.GetGold());
        Overmap_Hero knight = Assert.Single(Knights());
        Assert.Same(recruit.heroInfo, knight.heroInfo);
        Assert.Equal(Castle.GetPosition(), knight.GetPosition());
        Assert.Same(Overmap.regionList[5], knight.GetRegion());
        Assert.Equal(20, knight.GetArmy().soldierAmount);
        Assert.DoesNotContain(recruit, Castle.heroRecruitInfoList);
        // A level (170 experience from level 1) brings a skill and room for 5 more soldiers.
        knight.heroInfo.AddExperience(270);
        Assert.Equal(2, knight.heroInfo.level);
        Assert.Equal(25, knight.GetMaxSoldierAmount());
        Assert.Equal(3, new HashSet<Hero_ActionInfo.Type>(knight.heroInfo.actionInfoList.ConvertAll(actionInfo => actionInfo.type)).Count);

        // The orders, one tab on from the upgrades: the knight, then the region it is sent to,
        // picked with the map cursor (250 units a second), here the friendly region 6 next door.
        Press("Backspace");
        Press("PageDown");
        Assert.True(Find("Window_HeroOrders").activeSelf);
        Assert.True(Shows("Window_HeroOrders/HeroContainer_Mask/HeroContainer/"));
        Assert.True(Shows("Name: " + knight.GetName()));
        Press("Space");
        Command("hold RightArrow 18");
        Press("Space");
        Assert.Same(Overmap.regionList[6], knight.GetRegion());
        Assert.True(Shows("Window_HeroOrders/OrderText: KNIGHTSETTO\nKNIGHTSETTODEFEND"));
        Press("Z");
        Assert.False(Find("Window_HeroOrders").activeSelf);
        Assert.True(OvermapControls.isEnabled);

        // As time runs, the knight walks over to roam its new region.
        RunTimeUntil(() => Region.GetRegionWithPosition(knight.GetPosition()) == Overmap.regionList[6], 300);
        NoExceptions();
    }

    [Fact]
    public void RecruitingIsRefusedShortOfGoldAndWithTheKnightCapFull()
    {
        if (RunFresh()) return;
        StartCampaign();
        WalkTo((Vector2)Castle.GetPosition() + new Vector2(10f, 0f));

        // Short of the 40 gold: the gold flashes and no one joins.
        int gold = GameState.GetGold();
        Assert.True(gold < KNIGHT_COST);
        OpenRecruitWindow();
        Press("Space");
        Assert.True(FlashAlpha("OvermapWindow_Info/GoldFlash") > 0f);
        Assert.True(Find("Window_RecruitHero").activeSelf);
        Assert.Empty(Knights());
        Assert.Equal(3, Castle.heroRecruitInfoList.Count);
        Assert.Equal(gold, GameState.GetGold());
        Press("Z");
        Assert.True(OvermapControls.isEnabled);

        // With the gold for all three, two join: the cap before its upgrades is two knights.
        RunTimeUntil(() => GameState.GetGold() >= 3 * KNIGHT_COST, 1800);
        OpenRecruitWindow();
        Press("Space");
        OpenRecruitWindow();
        Press("Space");
        Assert.Equal(2, Knights().Count);
        OpenRecruitWindow();
        Assert.True(Shows("Window_RecruitHero/Label_FriendlyKnights: KNIGHTAMOUNT: 2/2"));
        gold = GameState.GetGold();
        Press("Space");
        Assert.True(FlashAlpha("Window_RecruitHero/FlashingFriendlyKnights") > 0f);
        Assert.True(FlashAlpha("OvermapWindow_Info/GoldFlash") <= 0f);
        Assert.Equal(2, Knights().Count);
        Assert.Single(Castle.heroRecruitInfoList);
        Assert.Equal(gold, GameState.GetGold());
        Assert.True(Find("Window_RecruitHero").activeSelf);
        NoExceptions();
    }

    [Fact]
    public void KnightOrderedToFollowThePlayerRoamsWhereThePlayerGoes()
    {
        if (RunFresh()) return;
        StartCampaign();
        WalkTo((Vector2)Castle.GetPosition() + new Vector2(10f, 0f));
        RunTimeUntil(() => GameState.GetGold() >= KNIGHT_COST, 900);
        OpenRecruitWindow();
        Press("Space");
        Overmap_Hero knight = Assert.Single(Knights());

        // The knight, then the follow order instead of a region.
        Press("Backspace");
        Press("PageDown");
        Press("Space");
        Press("C");
        Assert.True(knight.IsFollowingPlayer());
        Assert.Same(Overmap.regionList[5], knight.GetRegion());
        Assert.True(Shows("Window_HeroOrders/OrderText: KNIGHTSETTO\nKNIGHTSETTOFOLLOWPLAYER"));
        Press("Z");

        // The player walks over into region 6, and the knight comes along.
        WalkTo(new Vector2(820f, 275f));
        RunTimeUntil(() => Region.GetRegionWithPosition(knight.GetPosition()) == Overmap.regionList[6], 300);
        Assert.Same(Overmap.regionList[6], knight.GetRegion());
        NoExceptions();
    }

    [Fact]
    public void MultiSelectedKnightsAllTakeTheOrder()
    {
        if (RunFresh()) return;
        StartCampaign();
        WalkTo((Vector2)Castle.GetPosition() + new Vector2(10f, 0f));
        RunTimeUntil(() => GameState.GetGold() >= 2 * KNIGHT_COST, 1200);
        OpenRecruitWindow();
        Press("Space");
        OpenRecruitWindow();
        Press("Space");
        List<Overmap_Hero> knights = Knights();
        Assert.Equal(2, knights.Count);

        // The first knight marked (C), the second picked, and the map cursor over region 6.
        Press("Backspace");
        Press("PageDown");
        Press("C");
        Press("DownArrow");
        Press("Space");
        Command("hold RightArrow 18");
        Press("Space");
        Assert.Same(Overmap.regionList[6], knights[0].GetRegion());
        Assert.Same(Overmap.regionList[6], knights[1].GetRegion());

        // The marks go with the order: the next one, back to region 5 where the cursor starts (on
        // the knight, who has not left yet), is the second knight's alone.
        Press("Space");
        Press("Space");
        Assert.Same(Overmap.regionList[6], knights[0].GetRegion());
        Assert.Same(Overmap.regionList[5], knights[1].GetRegion());
        NoExceptions();
    }
}
