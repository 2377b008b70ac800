/*
 * Models one map region: a castle node, the nodes it holds, its area and fog-of-war textures, and
 * six per-region upgrades. Static helpers map world positions, texture colours and list indices
 * onto Overmap.regionList, and that list's order serves as the region index for the adjacency
 * table, the colour table, the centre and environment lookups, and save data. Init_Static and
 * Init_RegionColors must run before connection or colour lookups. While game time advances, Update
 * pulls roamers from same-team neighbours to a thinly guarded castle. CastleTakenOver flips every
 * node's team and resets upgrades. Save and Load store nodes as indices into Overmap.nodeList and
 * relink them later through SaveLoad.LinkReferences.
 */
using System.Collections.Generic;
using UnityEngine;

public class Region
{

    /// <summary>
    /// Shared by all regions and filled by Init_RegionColors; entry i is matched against texture
    /// pixels to find region i in Overmap.regionList.
    /// </summary>
    public static List<Color> regionColors; // the value read from the COLOR map, basically just a UID for each region

    /// <summary>
    /// Read in GetRegionWithPosition, where any pixel with a red channel above zero counts as
    /// inside this region.
    /// </summary>
    public Texture2D regionArea; // area the node has control over
    public Texture2D regionLines; // fog of war overlay for this node and surrounding area

    /// <summary>
    /// Pixel offset of regionArea within the whole map; it is subtracted from a position's pixel
    /// coordinates before sampling regionArea.
    /// </summary>
    public Vector2 regionAreaPixelsOrigin;

    public Sprite regionLinesSprite; // 2d fog of war area
    public Sprite regionLinesSpriteBlue;
    public Sprite regionLinesSpriteRed;

    public Color regionColor;

    public OvermapNode castle; // the main node of this region
    /// <summary>
    /// Holds both permanent nodes (AddNode) and temporary ones (attack nodes, roamers), so
    /// node-wide upgrade effects and team changes reach temporary entries too.
    /// </summary>
    public List<OvermapNode> nodeList; // all the nodes within this region
    public List<Vector3> roamerAreas;
    /// <summary>
    /// Roamers already sent to reinforce this castle; they count toward the reinforcement limit of
    /// two and are pruned in Update once they stop heading here.
    /// </summary>
    List<Overmap_Roamer> incomingRoamerList;

    /// <summary>
    /// Entry i lists the indices of regions adjacent to region i; GetRegionConnections resolves
    /// those indices through Overmap.regionList, so the table and the list must agree in length and
    /// order.
    /// </summary>
    static List<int[]> RegionConnectionsList; // hardcoded at the go, ie which regions are connected to each other

    #region Upgrades
    private Upgrade uGarrisonSize;
    private Upgrade uRoamerSize;
    private Upgrade uRoamerAmount;
    private Upgrade uRecruitSpeed;
    private Upgrade uGoldGenerateSpeed;
    private Upgrade uUnitDecaySpeed;
    #endregion

    /// <summary>
    /// Upgrades start at level 0 because the int level field defaults to zero; Reset is not needed
    /// here.
    /// </summary>
    public Region()
    {
        nodeList = new List<OvermapNode>();
        incomingRoamerList = new List<Overmap_Roamer>();

        SetupUpgrades();
    }

    /// <summary>
    /// The switch's default branch applies to every map value other than Alpha and Empty, whatever
    /// its position in the source. It builds 33 entries, Alpha builds 9, and Empty builds one
    /// region with no neighbours.
    /// </summary>
    public static void Init_Static(Overmap.Map overmapMap)
    {
        switch (overmapMap)
        {
            default:
                RegionConnectionsList = new List<int[]>();
                RegionConnectionsList.Add(new int[] { 1 }); //0
                RegionConnectionsList.Add(new int[] { 0, 2, 3 }); //1
                RegionConnectionsList.Add(new int[] { 1, 3, 6, 7, 8 }); //2
                RegionConnectionsList.Add(new int[] { 1, 2, 6, 5 }); //3
                RegionConnectionsList.Add(new int[] { 5 }); //4
                RegionConnectionsList.Add(new int[] { 3, 4, 6, 20 }); //5
                RegionConnectionsList.Add(new int[] { 2, 3, 5, 7, 9 }); //6
                RegionConnectionsList.Add(new int[] { 2, 6, 8, 26 }); //7
                RegionConnectionsList.Add(new int[] { 2, 7, 26 }); //8
                RegionConnectionsList.Add(new int[] { 6, 10, 19 }); //9
                RegionConnectionsList.Add(new int[] { 9, 11, 12, 19 }); //10
                RegionConnectionsList.Add(new int[] { 10, 12, 13, 14, 29 }); //11
                RegionConnectionsList.Add(new int[] { 10, 11, 19, 13 }); //12
                RegionConnectionsList.Add(new int[] { 11, 12, 14 }); //13
                RegionConnectionsList.Add(new int[] { 11, 13, 29 }); //14
                RegionConnectionsList.Add(new int[] { 14, 16 }); //15
                RegionConnectionsList.Add(new int[] { 14, 15, 17 }); //16
                RegionConnectionsList.Add(new int[] { 16, 18 }); //17
                RegionConnectionsList.Add(new int[] { 17 }); //18
                RegionConnectionsList.Add(new int[] { 9, 10, 12, 20, 21 }); //19
                RegionConnectionsList.Add(new int[] { 5, 19, 21, 22 }); //20
                RegionConnectionsList.Add(new int[] { 19, 20, 22, 23 }); //21
                RegionConnectionsList.Add(new int[] { 20, 21, 23 }); //22
                RegionConnectionsList.Add(new int[] { 22, 21, 24 }); //23
                RegionConnectionsList.Add(new int[] { 23, 25 }); //24
                RegionConnectionsList.Add(new int[] { 24 }); //25
                RegionConnectionsList.Add(new int[] { 7, 8, 27 }); //26
                RegionConnectionsList.Add(new int[] { 26, 28 }); //27
                RegionConnectionsList.Add(new int[] { 27, 29, 30 }); //28
                RegionConnectionsList.Add(new int[] { 11, 14, 28 }); //29
                RegionConnectionsList.Add(new int[] { 28, 31 }); //30
                RegionConnectionsList.Add(new int[] { 30, 32 }); //31
                RegionConnectionsList.Add(new int[] { 31 }); //32
                break;
            case Overmap.Map.Alpha:
                RegionConnectionsList = new List<int[]>();
                RegionConnectionsList.Add(new int[] { 1 }); //0
                RegionConnectionsList.Add(new int[] { 0, 2, 3 }); //1
                RegionConnectionsList.Add(new int[] { 1, 3, 6, 7, 8 }); //2
                RegionConnectionsList.Add(new int[] { 1, 2, 6, 5 }); //3
                RegionConnectionsList.Add(new int[] { 5 }); //4
                RegionConnectionsList.Add(new int[] { 3, 4, 6 }); //5
                RegionConnectionsList.Add(new int[] { 2, 3, 5, 7 }); //6
                RegionConnectionsList.Add(new int[] { 2, 6, 8 }); //7
                RegionConnectionsList.Add(new int[] { 2, 7 }); //8
                break;
            case Overmap.Map.Empty:
                RegionConnectionsList = new List<int[]>();
                RegionConnectionsList.Add(new int[] { }); //0
                break;
        }
    }

    /// <summary>
    /// Builds 48 colours, in four hue groups of 12 steps each (20, 40, … 240 out of 255). For
    /// example, red 20/255 is index 0 and green 20/255 is index 12.
    /// </summary>
    public static void Init_RegionColors()
    {
        regionColors = new List<Color>();

        // red
        for (int r = 20; r < 250; r += 20)
        {
            regionColors.Add(new Color((float)r / 255.0f, 0.0f, 0.0f));
        }
        // green
        for (int g = 20; g < 250; g += 20)
        {
            regionColors.Add(new Color(0.0f, (float)g / 255.0f, 0.0f));
        }
        // blue
        for (int b = 20; b < 250; b += 20)
        {
            regionColors.Add(new Color(0.0f, 0.0f, (float)b / 255.0f));
        }
        // yellow
        for (int y = 20; y < 250; y += 20)
        {
            regionColors.Add(new Color((float)y / 255.0f, (float)y / 255.0f, 0.0f));
        }
    }


    /// <summary>
    /// A zero Overmap.deltaTime skips all work, so neither reinforcements nor the pruning of
    /// incoming roamers happen while time is stopped.
    /// </summary>
    public void Update()
    {
        if (Overmap.deltaTime == 0.0f) return;

        // reinforcement code
        if (!IsEnemy()) // enemy castle does not care about outside threats
        {
            // Region index 0 is excluded, and GetRegionConnections also returns nothing for it.
            if (castle != null && !castle.IsDead() && Overmap.regionList.IndexOf(this) != 0) // nightmare castle also doesnt care
            {
                // Reinforcement starts only when live roamers plus those already en route total at
                // most 2. With 1 live and 1 incoming roamer (2), it runs; with 2 live and 1
                // incoming (3), it does not.
                if(castle.GetNumberOfLiveRoamers() + incomingRoamerList.Count <= 2)
                {
                    // Neighbours of the other team are skipped below, so only same-team regions
                    // give up roamers.
                    List<Region> connectedRegions = GetRegionConnections(this);

                    foreach (Region r in connectedRegions)
                    {
                        //the adjacent region must be controlled by the same team as the castle
                        if (IsEnemy() != r.IsEnemy()) continue;

                        // This is the neighbour castle's own roamerList rather than a copy, so the
                        // swap sort below reorders that castle's list in place.
                        List<Overmap_Roamer> roamerList = r.GetRoamerList();

                        // sort based on distance to castle
                        if (roamerList.Count > 2) // needs atleast 3
                        {
                            // Exchange sort by distance to this castle: after pass i, slot i holds
                            // the nearest of the roamers not yet placed, so the list ends in
                            // ascending distance.
                            for (int i = 0; i < roamerList.Count; i++)
                            {
                                for (int j = i + 1; j < roamerList.Count; j++)
                                {
                                    if (Vector3.Distance(castle.GetPosition(), roamerList[j].GetPosition()) < Vector3.Distance(castle.GetPosition(), roamerList[i].GetPosition()))
                                    {
                                        Overmap_Roamer tempSwap = roamerList[i];
                                        roamerList[i] = roamerList[j];
                                        roamerList[j] = tempSwap;
                                    }
                                }
                            }

                            // then go to the node, closest
                            for (int i = 0; i < roamerList.Count; i++)
                            {
                                Overmap_Roamer roamer = roamerList[i];

                                if (roamer.CanReinforceNode(castle))
                                {
                                    roamer.GoToReinforceNode(castle);
                                    // Recording the roamer here keeps it in the count of the next
                                    // Update's limit check, even before it arrives.
                                    incomingRoamerList.Add(roamer);
                                    break;
                                }
                            }
                        }

                        // Stops polling further neighbours once the castle's current roamer count
                        // plus incoming roamers exceeds 2; otherwise the next neighbour may send
                        // one more.
                        if (GetRoamerList().Count + incomingRoamerList.Count > 2)
                            break;
                    }
                }
            }

            //check if the roamer is still heading here
            for (int i = 0; i < incomingRoamerList.Count; i++)
            {
                // An entry is dropped when it is null, no longer targets this castle, or has left
                // Overmap.roamerList. After RemoveAt, i-- makes the next pass re-check the element
                // that slid into slot i.
                if(incomingRoamerList[i] == null || !incomingRoamerList[i].IsGoingToReinforce(castle) || Overmap.roamerList.IndexOf(incomingRoamerList[i]) == -1)
                {
                    incomingRoamerList.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Returns the castle's live list, not a copy, so callers that reorder or edit it change the
    /// castle's own list.
    /// </summary>
    public List<Overmap_Roamer> GetRoamerList()
    {
        // we should not have to re-create a list every time we need roamers in a area, we can just ask the node for its roamers instead
        return castle.roamerList;
    }

    // for barracks
    public void AddNode(OvermapNode node)
    {
        // List.Add does not check for duplicates, so adding a node twice stores it twice.
        nodeList.Add(node);
    }

    public void SetCastle(OvermapNode castle)
    {
        this.castle = castle;
    }

    public bool IsEnemy()
    {
        // The region's team is always its castle's team, so castle must be set before this or any
        // team-based helper is used.
        return castle.IsEnemy();
    }

    public bool IsNodeInRegion(OvermapNode node)
    {
        // Linear search through nodeList, which covers temporary nodes as well.
        return (nodeList.IndexOf(node) == -1) ? false : true;
    }

    // both for attack node and roamer entering a new region
    public void AddTemporaryNode(OvermapNode node)
    {
        nodeList.Add(node);
    }

    // for when a roamer exits this region
    public void RemoveTemporaryNode(OvermapNode node)
    {
        // Removes only the first occurrence, so a node added twice stays listed once.
        nodeList.Remove(node);
    }

    /// <summary>
    /// The RegionLost stat is recorded only when newTeamIsEnemy is false.
    /// </summary>
    public void CastleTakenOver(bool newTeamIsEnemy)
    {
        if (!newTeamIsEnemy)
            GameState_Stats.AddStats(GameState_Stats.Type.RegionLost);

        // change all nodes in this area
        foreach (OvermapNode node in nodeList)
        {
            // Each node is rebuilt before its team flag changes.
            node.Rebuild();
            node.ChangeTeamIsEnemy(newTeamIsEnemy);
        }

        // change castle node
        castle.ChangeTeamIsEnemy(newTeamIsEnemy);

        // Runs after the team change so that the level-0 upgrade values are pushed to the castle
        // and nodes under their new owner.
        ResetUpgrades();

        // Overmap is notified last, after nodes, castle and upgrades are already updated.
        Overmap.RegionTakenOver(this);
    }

    public OvermapNode GetCastle()
    {
        return castle;
    }

    public void SetRoamerAreas(List<Vector3> roamerAreas)
    {
        this.roamerAreas = roamerAreas;
    }


    // i dont remember why this getter is a static function
    public static Region GetRegionWithCastle(OvermapNode castle)
    {
        // Linear scan in list order; returns null when no region owns the given castle.
        foreach (Region r in Overmap.regionList)
        {
            if (r.castle == castle)
            {
                return r;
            }
        }
        return null;
    }

    public static Region GetRegionWithNode(OvermapNode node)
    {
        foreach (Region r in Overmap.regionList)
        {
            // Returns the first region in list order whose nodeList contains the node, or null
            // when none does.
            if (r.nodeList.IndexOf(node) != -1)
            {
                return r;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects, in list order, every region whose castle team matches teamIsEnemy; the result may
    /// be empty.
    /// </summary>
    public static List<Region> GetControlledRegions(bool teamIsEnemy)
    {
        List<Region> returnList = new List<Region>();

        foreach (Region r in Overmap.regionList)
        {
            if (r.IsEnemy() == teamIsEnemy)
            {
                returnList.Add(r);
            }
        }

        return returnList;
    }

    public static Region GetRegionWithPosition(Vector3 pos)
    {
        // master constant, if the image gets scaled up, index does not
        float imageRelativeSize = 70.0f; // this is the image relative size
        float imgToPixels = 100.0f; // this is hard-written
        // Converts world units to region-texture pixels by multiplying by 100/70. For example,
        // pos.x = 35 gives 50 pixels and pos.x = 70 gives 100.
        Vector2 posAsPixels = new Vector2((pos.x / imageRelativeSize) * imgToPixels, (pos.y / imageRelativeSize) * imgToPixels); // relative

        // first level of screening - is the pixel position inside of the region's map
        for (int i = 0; i < Overmap.regionList.Count; i++)
        {
            Region r = Overmap.regionList[i];

            Texture2D map = r.regionArea;

            Vector2 origin = r.regionAreaPixelsOrigin;

            // The (int) casts truncate toward zero before the origin is subtracted. For example,
            // 50.9 pixels with origin 20 gives xP = 30.
            int xP = (int)posAsPixels.x - (int)origin.x;
            int yP = (int)posAsPixels.y - (int)origin.y;

            // Only positions inside this region's texture bounds are sampled, so an out-of-bounds
            // offset moves on to the next region instead.
            if (xP >= 0 && yP >= 0 && xP <= map.width && yP <= map.height)
            {
                if (map.GetPixel(xP, yP).r > 0.0f)
                {
                    return r;
                }
            }
        }

        // default to error fallback
        return null;
    }

    public static Vector3 GetRegionCenterPosition(Region region)
    {
        // Looks the region up by its index in Overmap.regionList; a region not in the list
        // (IndexOf gives -1) falls to the default label, which shares case 0's position.
        switch (Overmap.regionList.IndexOf(region))
        {
            case 0: default: return new Vector3(756.0f, 108.0f);
            case 1: return new Vector3(746.0f, 228.0f);
            case 2: return new Vector3(850.0f, 330.0f);
            case 3: return new Vector3(676.0f, 324.0f);
            case 4: return new Vector3(454.0f, 370.0f);
            case 5: return new Vector3(575.0f, 393.0f);
            case 6: return new Vector3(770.0f, 431.0f);
            case 7: return new Vector3(928.0f, 424.0f);
            case 8: return new Vector3(992.0f, 376.0f);
            case 9: return new Vector3(805.0f, 560.0f);
            case 10: return new Vector3(823.0f, 674.0f);
            case 11: return new Vector3(861.0f, 769.0f);
            case 12: return new Vector3(771.0f, 764.0f);
            case 13: return new Vector3(789.0f, 847.0f);
            case 14: return new Vector3(851.0f, 928.0f);
            case 15: return new Vector3(873.0f, 1003.0f);
            case 16: return new Vector3(816.0f, 1051.0f);
            case 17: return new Vector3(840.0f, 1116.0f);
            case 18: return new Vector3(837.0f, 1203.0f);
            case 19: return new Vector3(678.0f, 621.0f);
            case 20: return new Vector3(542.0f, 498.0f);
            case 21: return new Vector3(559.0f, 618.0f);
            case 22: return new Vector3(502.0f, 606.0f);
            case 23: return new Vector3(510.0f, 720.0f);
            case 24: return new Vector3(460.0f, 835.0f);
            case 25: return new Vector3(346.0f, 871.0f);
            case 26: return new Vector3(1055.0f, 494.0f);
            case 27: return new Vector3(1102.0f, 624.0f);
            case 28: return new Vector3(1020.0f, 735.0f);
            case 29: return new Vector3(958.0f, 809.0f);
            case 30: return new Vector3(1122.0f, 865.0f);
            case 31: return new Vector3(1209.0f, 909.0f);
            case 32: return new Vector3(1297.0f, 937.0f);
        }
    }

    public static OvermapNode.Environment GetRegionEnvironment(Vector3 pos)
    {
        return GetRegionEnvironment(GetRegionWithPosition(pos));
    }

    /// <summary>
    /// Indices 0–8 give Grass, 9–13 Desert and 14–18 Volcano, and the listed later indices give
    /// Desert. Index 20, index 26, any other index and a null region (IndexOf gives -1) reach the
    /// Grass return at the end.
    /// </summary>
    public static OvermapNode.Environment GetRegionEnvironment(Region region)
    {
        switch (Overmap.regionList.IndexOf(region))
        {
            case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8:
                return OvermapNode.Environment.Grass;
            case 9: case 10: case 11: case 12: case 13:
                return OvermapNode.Environment.Desert;
            case 14: case 15: case 16: case 17: case 18:
                return OvermapNode.Environment.Volcano;
            case 19: case 21: case 22: case 23: case 24: case 25: case 27: case 28: case 29: case 30: case 31: case 32:
                return OvermapNode.Environment.Desert;
        }

        return OvermapNode.Environment.Grass; //default
    }

    public static Region GetRegionFromTexturePos(int x, int y)
    {
        Texture2D tex;
        // Large uses its own colour texture; Alpha and every other map value use the base texture.
        switch (Overmap.map)
        {
            case Overmap.Map.Alpha:
            default:
                tex = SpriteHolder.instance.tex_RegionsColorAreas;
                break;
            case Overmap.Map.Large:
                tex = SpriteHolder.instance.tex_RegionsColorAreas_Large;
                break;
        }

        Color c = tex.GetPixel(x, y);

        // Requires Init_RegionColors to have run. Colours are tried in table order with a
        // similarity tolerance argument of 5, and the first match decides the result.
        for (int i = 0; i < regionColors.Count; i++)
        {
            //allowed medium difference
            if (MyUtils.IsColorSimilar255(c, regionColors[i], 5))
            {
                // A matching colour whose index exceeds the number of regions in use yields null
                // rather than a different region.
                if (i < Overmap.regionList.Count)
                {
                    return Overmap.regionList[i];
                }
                else
                {
                    return null;
                }
            }
        }

        return null; // check the image for undefined 'legacy' regions that overlap - it could be the colored pixel is matching against one of their colors if there are two similar
    }

    public static List<Region> GetRegionConnections(Region region)
    {
        List<Region> tRegions = new List<Region>();

        // A region not in the list gives IndexOf -1, and index 0 is excluded too, so both return
        // an empty list. For example, region 4 returns only region 5.
        int index = Overmap.regionList.IndexOf(region);
        if (index > 0)// isnt the nightmare node
        {
            foreach (int i in RegionConnectionsList[index])
            {
                tRegions.Add(Overmap.regionList[i]); // just enough barebones to check if its enemy or not
            }
        }

        return tRegions;
    }

    /// <summary>
    /// Returns true as soon as one neighbour's team matches teamIsEnemy. Region 0, or any region
    /// without listed neighbours, always returns false.
    /// </summary>
    public static bool HasConnectionToTeam(Region region, bool teamIsEnemy)
    {
        List<Region> tRegions = GetRegionConnections(region);

        foreach (Region r in tRegions)
        {
            // need to make sure the adjacent regions are also controlled by the player
            if (r.IsEnemy() == teamIsEnemy)
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsPositionDeepInEnemyTerritory(Vector3 pos)
    {
        // GetRegionWithPosition can return null. A null region has no connections, so
        // HasConnectionToTeam returns false and the position counts as deep in enemy territory.
        Region region = GetRegionWithPosition(pos);

        if (region == Overmap.regionList[0]) // if the position is in the nightmare castle, it is not in enemy area
            return false;

        // True when no adjacent region is held by the non-enemy team, whatever team holds the
        // region itself.
        return (!HasConnectionToTeam(region, false)); //if a position has no connection to a non-enemy held position
    }

    /// <summary>
    /// Saves regions in Overmap.regionList order; LoadAll depends on that order to pair saved entry
    /// i with region i.
    /// </summary>
    public static string SaveAll()
    {
        return MyUtils.Save_List<Region>(Overmap.regionList, Save_Static, "#REGIONLIST#");
    }

    public static void LoadAll(string save)
    {
        // Needs at least as many saved entries as there are regions in Overmap.regionList at load
        // time.
        string[] regionStrList = MyUtils.SplitString(save, "#REGIONLIST#");

        for (int i = 0; i < Overmap.regionList.Count; i++)
        {
            Overmap.regionList[i].Load(regionStrList[i]);
        }
    }

    public static string Save_Static(Region single)
    {
        return single.Save();
    }

    public string Save()
    {
        // Part 0 is the castle's index in Overmap.nodeList, and part 1 is the list of node indices
        // joined with "#NODELIST#".
        string[] parts = new string[] { 
            "" + MyUtils.Save_Index<OvermapNode>(Overmap.nodeList, castle), 
            MyUtils.Save_List<OvermapNode>(nodeList, single => "" + MyUtils.Save_Index<OvermapNode>(Overmap.nodeList, single), "#NODELIST#") 
        };

        return string.Join("#REGION#", parts);
    }

    public void Load(string save)
    {
        // content[0] holds the castle index and content[1] the node-index list, matching the order
        // written by Save.
        string[] content = MyUtils.SplitString(save, "#REGION#");

        // step 1
        List<int> nodeIndexList = MyUtils.Load_List<int>(content[1], s => int.Parse(s), "#NODELIST#");

        //init
        nodeList = new List<OvermapNode>();
        incomingRoamerList = new List<Overmap_Roamer>();

        // step 2
        SaveLoad.LinkReferences += (() =>
            {
                castle = MyUtils.Load_Index<OvermapNode>(Overmap.nodeList, content[0]);

                foreach (int i in nodeIndexList)
                {
                    nodeList.Add(MyUtils.Load_Index<OvermapNode>(Overmap.nodeList, i));
                }
            });
    }

    #region Upgrades
    /// <summary>
    /// Each upgrade has three levels (0 to 2). Effects are indexed by the current level, and costs
    /// give the price to leave that level. Effects are boxed values, so the casts in the
    /// UpgradeEffect methods must match the stored types: float for most, int for RoamerAmount.
    /// </summary>
    private void SetupUpgrades()
    {
        uGarrisonSize = new Upgrade(new object[] { 1.0f, 1.5f, 2.0f }, new int[] { 10, 10, 10 });
        uRoamerSize = new Upgrade(new object[] { 1.0f, 1.5f, 2.0f }, new int[] { 10, 10, 10 });
        uRoamerAmount = new Upgrade(new object[] { 1, 1, 1 }, new int[] { 10, 10, 10 });
        uRecruitSpeed = new Upgrade(new object[] { 0.50f, 0.40f, 0.30f }, new int[] { 10, 10, 10 });
        uGoldGenerateSpeed = new Upgrade(new object[] { 2.0f, 1.75f, 1.50f }, new int[] { 10, 10, 10 });
        uUnitDecaySpeed = new Upgrade(new object[] { 3.00f, 3.50f, 4.00f }, new int[] { 10, 10, 10 });
    }

    /// <summary>
    /// Reset only changes levels; the calls that follow push the level-0 effects to the castle and
    /// nodes so their stats match the reset levels.
    /// </summary>
    private void ResetUpgrades()
    {
        uGarrisonSize.Reset();
        uRoamerSize.Reset();
        uRoamerAmount.Reset();
        uRecruitSpeed.Reset();
        uGoldGenerateSpeed.Reset();
        uUnitDecaySpeed.Reset();

        // effects
        UpgradeEffect_GarrisonSize();
        UpgradeEffect_RoamerSize();
        UpgradeEffect_RoamerAmount();
        UpgradeEffect_RecruitSpeed();
        UpgradeEffect_GoldGenerateSpeed();
        UpgradeEffect_UnitDecaySpeed();
    }

    public int GetUpgradeLevel_GarrisonSize()
    {
        return uGarrisonSize.GetUpgradeLevel();
    }

    public int GetUpgradeLevel_RoamerSize()
    {
        return uRoamerSize.GetUpgradeLevel();
    }

    public int GetUpgradeLevel_RoamerAmount()
    {
        return uRoamerAmount.GetUpgradeLevel();
    }

    public int GetUpgradeLevel_RecruitSpeed()
    {
        return uRecruitSpeed.GetUpgradeLevel();
    }

    public int GetUpgradeLevel_GoldGenerateSpeed()
    {
        return uGoldGenerateSpeed.GetUpgradeLevel();
    }

    public int GetUpgradeLevel_UnitDecaySpeed()
    {
        return uUnitDecaySpeed.GetUpgradeLevel();
    }



    /// <summary>
    /// Returns the cost at the current level, so at the top level it still returns the last cost
    /// even though no further upgrade is possible.
    /// </summary>
    public int GetUpgradeCost_GarrisonSize()
    {
        return uGarrisonSize.GetCost();
    }

    public int GetUpgradeCost_RoamerSize()
    {
        return uRoamerSize.GetCost();
    }

    public int GetUpgradeCost_RoamerAmount()
    {
        return uRoamerAmount.GetCost();
    }

    public int GetUpgradeCost_RecruitSpeed()
    {
        return uRecruitSpeed.GetCost();
    }
    public int GetUpgradeCost_GoldGenerateSpeed()
    {
        return uGoldGenerateSpeed.GetCost();
    }
    public int GetUpgradeCost_UnitDecaySpeed()
    {
        return uUnitDecaySpeed.GetCost();
    }



    /// <summary>
    /// Charges gold and applies the effect only when TryUpgrade succeeds; failure leaves both gold
    /// and stats unchanged.
    /// </summary>
    public void TryUpgrade_GarrisonSize()
    {

        if (uGarrisonSize.TryUpgrade())
            UpgradeEffect_GarrisonSize();
    }

    public void TryUpgrade_RoamerSize()
    {
        if (uRoamerSize.TryUpgrade())
            UpgradeEffect_RoamerSize();
    }

    public void TryUpgrade_RoamerAmount()
    {
        if (uRoamerAmount.TryUpgrade())
            UpgradeEffect_RoamerAmount();
    }

    public void TryUpgrade_RecruitSpeed()
    {
        if (uRecruitSpeed.TryUpgrade())
            UpgradeEffect_RecruitSpeed();
    }

    public void TryUpgrade_GoldGenerateSpeed()
    {
        if (uGoldGenerateSpeed.TryUpgrade())
            UpgradeEffect_GoldGenerateSpeed();
    }

    public void TryUpgrade_UnitDecaySpeed()
    {
        if (uUnitDecaySpeed.TryUpgrade())
            UpgradeEffect_UnitDecaySpeed();
    }

    /// <summary>
    /// These raise the level without charging gold and without applying any effect, so the matching
    /// UpgradeEffect method must be called for the new value to reach the nodes.
    /// </summary>
    public void ForceUpgrade_GarrisonSize()
    {
        uGarrisonSize.ForceUpgrade();
    }

    public void ForceUpgrade_RoamerSize()
    {
        uRoamerSize.ForceUpgrade();
    }

    public void ForceUpgrade_RoamerAmount()
    {
        uRoamerAmount.ForceUpgrade();
    }

    public void ForceUpgrade_RecruitSpeed()
    {
        uRecruitSpeed.ForceUpgrade();
    }

    public void ForceUpgrade_GoldGenerateSpeed()
    {
        uGoldGenerateSpeed.ForceUpgrade();
    }

    public void ForceUpgrade_UnitDecaySpeed()
    {
        uUnitDecaySpeed.ForceUpgrade();
    }

    /// <summary>
    /// Garrison size goes to the castle and to every entry in nodeList, temporary nodes included.
    /// </summary>
    public void UpgradeEffect_GarrisonSize()
    {
        castle.UpgradeGarrisonSize((float)uGarrisonSize.GetEffect());

        foreach (OvermapNode node in nodeList)
        {
            node.UpgradeGarrisonSize((float)uGarrisonSize.GetEffect());
        }
    }

    /// <summary>
    /// Roamer size, roamer amount and recruit speed affect only the castle.
    /// </summary>
    public void UpgradeEffect_RoamerSize()
    {
        castle.UpgradeRoamerSize((float)uRoamerSize.GetEffect());
    }

    public void UpgradeEffect_RoamerAmount()
    {
        castle.UpgradeRoamerAmount((int)uRoamerAmount.GetEffect());
    }

    public void UpgradeEffect_RecruitSpeed()
    {
        castle.UpgradeRecruitSpeed((float)uRecruitSpeed.GetEffect());
    }

    /// <summary>
    /// Gold rate and unit decay go to the nodes in nodeList, not to the castle.
    /// </summary>
    public void UpgradeEffect_GoldGenerateSpeed()
    {
        foreach (OvermapNode node in nodeList)
        {
            node.UpgradeGoldGenerateSpeed((float)uGoldGenerateSpeed.GetEffect());
        }
    }

    public void UpgradeEffect_UnitDecaySpeed()
    {
        foreach (OvermapNode node in nodeList)
        {
            node.UpgradeUnitDecaySpeed((float)uUnitDecaySpeed.GetEffect());
        }
    }

    /// <summary>
    /// Tracks one upgrade's level against parallel effect and cost arrays; cost should have at
    /// least as many entries as effects, since GetCost indexes cost with the same level.
    /// </summary>
    public class Upgrade
    {
        public int level; // level 0 is base, 1 is first upgrade

        public object[] effects; // level 0 is default, 1 is first upgrade
        public int[] cost;

        public Upgrade(object[] effects, int[] cost)
        {
            this.effects = effects;
            this.cost = cost;
        }

        public void Reset()
        {
            level = 0;
        }

        public bool CanUpgradeLevel()
        {
            // The level can only rise to effects.Length - 1. With three effects, levels 0 and 1
            // can upgrade and level 2 cannot.
            return level < (effects.Length - 1);
        }

        public int GetUpgradeLevel()
        {
            return level;
        }

        public void UpgradeLevel()
        {
            if (CanUpgradeLevel())
                level += 1;
        }

        public object GetEffect()
        {
            // Returns the boxed value for the current level; callers cast it to the expected type.
            return effects[level];
        }

        public int GetCost()
        {
            return cost[level];
        }

        /// <summary>
        /// Checks the level cap, then checks that gold covers the current level's cost, then
        /// deducts the gold and raises the level. The cost is read before the level changes, so the
        /// player pays the price of the level being left.
        /// </summary>
        public bool TryUpgrade()
        {
            if (CanUpgradeLevel())
            {
                if (GameState.GetGold() >= GetCost())
                {
                    GameState.RemoveGold(GetCost());

                    UpgradeLevel();

                    return true;
                }
            }

            return false;
        }

        public void ForceUpgrade()
        {
            // Raises the level, capped by CanUpgradeLevel, without touching gold.
            UpgradeLevel();
        }
    }


    #endregion

}
