/*
 * Fills a generated level with gameplay content: houses, scored gameplay patterns and patrol
 * agents, an elemental door sealing a side-quest dead end, loot chests and crystal shards, studs
 * and lamp posts. The constructor finds choke points once, where a main-path column or a
 * side-quest row cannot be bypassed, and the door placement later picks from them. Rects claimed
 * by houses, by patterns that earned points, and by stud fills go into one shared usedRects list,
 * which every later rect search receives. Houses are also kept in their own lists, which every
 * pattern's rect search receives as well.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameplayEngine
{
    /// <summary>
    /// Level being decorated; its node grid and chunk database are read and changed in place by
    /// every placement method.
    /// </summary>
    private Level level;

    /// <summary>
    /// Pool of regular patterns that SelectPattern draws from. Each instance is tried at most once
    /// because SetupPattern marks it used whatever the outcome.
    /// </summary>
    private List<GameplayPattern> patterns = new List<GameplayPattern>();
    /// <summary>
    /// Patrol patterns used to top up the agent count. They are picked at random with repetition,
    /// so one instance can be set up many times.
    /// </summary>
    private List<GameplayPattern> aiPatterns = new List<GameplayPattern>();

    /// <summary>
    /// Rects already claimed. Every FindBestRect call and the stud rect search skip or weigh
    /// against these.
    /// </summary>
    private List<LevelPlateauRect> usedRects = new List<LevelPlateauRect>();
    /// <summary>
    /// True only for the last theme in the theme collection; handed to every FindBestRect call.
    /// </summary>
    private bool isEndLevel = false;
    /// <summary>
    /// Running total of points returned by pattern Setup calls with a positive result; compared
    /// against targetGameplayPoints in SetupGameplay.
    /// </summary>
    private int gameplayPoints = 0;
    private int targetGameplayPoints = 0;
    /// <summary>
    /// Patterns already attempted, whether or not a rect was found; SelectPattern excludes these.
    /// </summary>
    private List<GameplayPattern> usedPatterns = new List<GameplayPattern>();
    /// <summary>
    /// Filled by DetectChokePoints in the constructor; each entry is also linked to the smallest
    /// plateau rect containing it.
    /// </summary>
    private List<ChokePoint> chokePoints = new List<ChokePoint>();
    /// <summary>
    /// Every node of every house rect, handed to pattern rect searches along with houseRects.
    /// </summary>
    private List<LevelNode> houseNodes = new List<LevelNode>();
    private List<LevelPlateauRect> houseRects = new List<LevelPlateauRect>();


    /// <summary>
    /// Returns the live list, not a copy, so callers see houses added later and can change it.
    /// </summary>
    public List<LevelPlateauRect> HouseRects
    {
        get { return houseRects; }
    }

    public List<LevelNode> HouseNodes
    {
        get { return houseNodes; }
    }

    /// <summary>
    /// Stores the level, flags the end level, registers seven regular and four patrol patterns,
    /// then scans for choke points. The scan needs the main path chunk and the plateaus to exist
    /// already, because it reads both.
    /// </summary>
    public GameplayEngine(ref Level level)
    {
        this.level = level;
        // Theme indices are compared against the collection size, so only the final theme index
        // sets the flag.
        if (level.LevelTheme.index == level.LevelThemeCollection.themes.Count - 1)
        {
            // this is an end level, which means we need to throttle the difficulty
            this.isEndLevel = true;
        }
        patterns.Add(new Minefield());
        patterns.Add(new HeavyPatrol());
        patterns.Add(new LockAndKey());
        patterns.Add(new GuardedChokepoint());
        patterns.Add(new DistractionWithBushes());
        patterns.Add(new MiniStronghold());
        patterns.Add(new TimedGate());

        aiPatterns.Add(new SimplePatrol());
        aiPatterns.Add(new MediumPatrol());
        aiPatterns.Add(new LongPatrol());
        aiPatterns.Add(new DoublePatrol());

        // Runs here, before any content is placed, so the choke point spans are measured on the
        // bare terrain elevations.
        this.DetectChokePoints();
    }

    /// <summary>
    /// Places objective-driven patterns first, then random regular patterns until the point target
    /// is met, then patrols until the level has eight AI agents. Objective patterns add their
    /// points too, so they reduce how many random patterns are needed.
    /// </summary>
    public void SetupGameplay(int numGameplayPoints)
    {
        this.targetGameplayPoints = numGameplayPoints;

        if (GameController.Instance.ObjectiveController.CurrentObjective != null)
        {
            ObjectiveLine[] lines = GameController.Instance.ObjectiveController.CurrentObjective.lines;
            foreach (ObjectiveLine line in lines)
            {
                // A seed of -1 matches any level. The same wildcard applies to levelSequence,
                // which is compared with the theme index.
                if (line.seed == -1 || line.seed == level.Seed)
                {
                    if (line.levelSequence == -1 || line.levelSequence == level.LevelTheme.index)
                    {
                        // Lines without a pattern only restrict which levels they apply to and
                        // place nothing here.
                        if (line.patternID != ObjectivePatternID.None)
                        {
                            GameplayPattern pattern = null;
                            switch (line.patternID)
                            {
                                case ObjectivePatternID.RescueCole:
                                    pattern = new RescueCole();
                                    break;
                                case ObjectivePatternID.RescueZane:
                                    pattern = new RescueZane();
                                    break;
                                case ObjectivePatternID.RescueKai:
                                    pattern = new RescueKai();
                                    break;
                                case ObjectivePatternID.RescueJay:
                                    pattern = new RescueJay();
                                    break;
                                case ObjectivePatternID.Oroborous:
                                    pattern = new Oroborous();
                                    break;
                                case ObjectivePatternID.ConstrictaiBoss:
                                    pattern = new ConstrictaiBoss();
                                    break;
                                case ObjectivePatternID.FangpyreBoss:
                                    pattern = new FangpyreBoss();
                                    break;
                                case ObjectivePatternID.HypnobraiBoss:
                                    pattern = new HypnobraiBoss();
                                    break;
                                case ObjectivePatternID.VenomariBoss:
                                    pattern = new VenomariBoss();
                                    break;
                                case ObjectivePatternID.FindTheHoloLog:
                                    pattern = new FindTheHoloLog();
                                    break;
                                case ObjectivePatternID.SamuraiXCave:
                                    pattern = new SamuraiXCave();
                                    break;
                                case ObjectivePatternID.FindTheBiteBike:
                                    pattern = new FindTheBiteBike();
                                    break;
                                default:
                                    break;

                            }
                            // Objective IDs with no case above fall through with a null pattern
                            // and are only logged.
                            if (pattern != null)
                            {
                                this.SetupPattern(pattern);
                            }
                            else
                            {
                                Debug.LogError("***** Could not setup ObjectivePattern '" + line.patternID + "' on seed: " + line.seed + " *****");
                            }
                        }
                    }
                }
            }
        }

        // Because SetupPattern marks every attempted pattern as used and SelectPattern skips used
        // ones, this loop runs at most once per registered pattern, seven times, before
        // SelectPattern returns null. The 50 cap is a second limit.
        int safe = 50;
        int safecount = 0;
        while (this.gameplayPoints < this.targetGameplayPoints)
        {
            GameplayPattern pattern = this.SelectPattern();
            if (pattern != null)
            {
                this.SetupPattern(pattern);
            }
            else
            {
                Debug.LogWarning("No more unused patterns to setup - can't reach target");
                break;
            }
            safecount++;
            if (safecount >= safe)
            {
                break;
            }
        }


        // Tops up to eight agents in the chunk database. Each patrol setup may or may not add an
        // agent, so the loop is capped at 50 attempts.
        int aiSafe = 50;
        while (level.ChunkDB.AIAgents.Count < 8 && aiSafe > 0)
        {

            // Random.Range with integer bounds excludes the upper bound, giving an index from 0 to
            // aiPatterns.Count - 1.
            GameplayPattern pattern = aiPatterns[UnityEngine.Random.Range(0, aiPatterns.Count)];
            this.SetupPattern(pattern);
            aiSafe--;

        }

        // Also fires when the eighth agent arrives on the fiftieth attempt, since aiSafe is then
        // zero too.
        if (aiSafe <= 0)
        {
            Debug.LogWarning("Could not setup enough agents to reach target");
        }
    }

    /// <summary>
    /// Places a random number of houses, each on the best rect a fresh HousePattern finds.
    /// SetupPattern hands the house lists to every pattern rect search, so patterns placed before
    /// this call do not see these houses.
    /// </summary>
    public void BuildHouses(LevelEngine engine, Level level)
    {
        // The +1 makes maxRectangleRooms reachable, because integer Random.Range excludes its
        // upper bound; for example min 2 and max 4 gives 2, 3 or 4.
        int numHouses = UnityEngine.Random.Range(level.LevelTheme.minRectangleRooms, level.LevelTheme.maxRectangleRooms + 1);

        for (int i = 0; i < numHouses; i++)
        {
            HousePattern house = new HousePattern();
            LevelPlateauRect rect = house.FindBestRect(level, usedRects, houseRects, houseNodes, this.isEndLevel);
            // Returning here skips all remaining houses; the ones already built stay.
            if (rect == null)
            {
                Debug.LogWarning("Cannot setup House, as no best rect was returned. Bailing out");
                return;
            }

            house.Setup(rect, level);

            // The rect is recorded both as used, blocking later patterns, and as a house, so later
            // searches can tell houses apart.
            usedRects.Add(rect);
            houseRects.Add(rect);
            foreach (LevelNode node in rect.nodes)
            {
                houseNodes.Add(node);
            }
        }
    }

    /// <summary>
    /// Tries to seal a side-quest dead end with a wall along a chosen choke point row, with an
    /// elemental door in its middle. The whole wall is removed if the sealed area is still
    /// reachable, holds a key or door trigger, or holds no chest or crystal.
    /// </summary>
    public void PlaceElementalDoors(LevelEngine engine, Level level, float probablity)
    {
        // Without a primary power there is no matching door type to place.
        if (level.PrimaryPower == ElementalPower.None)
        {
            return;
        }
        List<LevelNode> buildList = new List<LevelNode>();

        ChokePoint cp = this.GetBestChokePointForElementalDoor(level);
        if (cp != null)
        {
            // Integer halving picks the middle node of the row; for numNodes 5 it is 2, so the
            // door goes on column startPoint.col + 2.
            int halfwayPoint = cp.numNodes / 2;
            LevelNode nodeWithDoor = null;

            level.Nodes[cp.startPoint.row, cp.startPoint.col + halfwayPoint].NorthEdgeValue = this.GetDoorByPrimaryElementalPower(level);
            buildList.Add(level.Nodes[cp.startPoint.row, cp.startPoint.col + halfwayPoint]);
            // fill in all wall edges
            for (int i = 0; i < cp.numNodes; i++)
            {
                if (i != halfwayPoint)
                {
                    // Looks up the node across the north edge, so a wall already on its facing
                    // south edge counts as occupied too.
                    nodeWithDoor = LevelHelper.GetNeighbourAt(new LevelPoint(cp.startPoint.row, cp.startPoint.col + i), LevelDirection.North, level.Nodes, true);
                    // Only edges empty on both sides get a wall, so UndoWall, which clears the
                    // north edge of everything in buildList, never erases a wall that was there
                    // before.
                    if (level.Nodes[cp.startPoint.row, cp.startPoint.col + i].NorthEdgeValue == LevelNodeEdgeValue.Empty)
                    {
                        if (nodeWithDoor == null || nodeWithDoor.SouthEdgeValue == LevelNodeEdgeValue.Empty)
                        {
                            level.Nodes[cp.startPoint.row, cp.startPoint.col + i].NorthEdgeValue = LevelNodeEdgeValue.AltWall;
                            buildList.Add(level.Nodes[cp.startPoint.row, cp.startPoint.col + i]);
                        }
                    }
                }
            }

            // Built after the wall and door were written, so the path searches below see them.
            PathFinding pf = new PathFinding(level.Nodes);
            LevelPathGenerator path = level.ChunkDB.GetChunk<MainPathChunk>().Path;
            LevelNode from = LevelHelper.Vector3ToNode(new Vector3(path.from.x, 0, path.from.y), level.Nodes);
            nodeWithDoor = null;
            LevelDirection dir = LevelDirection.North;
            LevelChunk containingChunk = level.ChunkDB.GetChunk(level.Nodes[cp.startPoint.row, cp.startPoint.col].ChunkId);
            // North neighbours have larger row indices, as DetectChokePoints' top and bottom spans
            // show. A side-quest path ending below row 10 therefore puts the dead end south of the
            // wall, and the node on the wall's own row is the one probed.
            if (containingChunk.ChunkType == LevelChunkType.SideQuest)
            {
                SideQuestChunk sqchunk = containingChunk as SideQuestChunk;
                if (sqchunk.Path.to.y < 10)
                {
                    dir = LevelDirection.South;
                }
            }

            // Uses the first column of the row whose probe node exists as the point inside the
            // sealed area.
            for (int i = 0; i < cp.numNodes; i++)
            {
                if (dir == LevelDirection.North)
                {
                    nodeWithDoor = LevelHelper.GetNeighbourAt(new LevelPoint(cp.startPoint.row, cp.startPoint.col + i), dir, level.Nodes, true);
                }
                else
                {
                    nodeWithDoor = level.Nodes[cp.startPoint.row, cp.startPoint.col + i];
                }

                if (nodeWithDoor != null)
                {
                    break;
                }
            }

            if (nodeWithDoor == null)
            {
                Debug.LogError("Neighbour was null. Something is rotten...");
                this.UndoWall(buildList);
                return;
            }

            // With doors included, a path found from the main-path start to the probe means the
            // wall does not cut the area off.
            if (pf.GetPathIncludeDoors(from, nodeWithDoor, null) != null)
            {
                Debug.LogError("Area not locked in by ElementalDoor. Destroying...");
                this.UndoWall(buildList);
                return;
            }

            // A key or door trigger sealed behind the elemental door is rejected, and the wall
            // comes down.
            if (this.HasKeyOrLever(level, nodeWithDoor, pf))
            {
                Debug.LogError("Key or DoorTrigger locked in - destroying wall...");
                this.UndoWall(buildList);
                return;
            }

            // A sealed area with nothing to collect is rejected as well.
            if (this.HasChestOrCrystal(level, nodeWithDoor, pf) == false)
            {
                Debug.LogWarning("No chest or crystal behind elemental wall/door - destroying wall...");
                this.UndoWall(buildList);
                return;
            }
        }
        else
        {
            Debug.LogWarning("No best ChokePoint returned, could not place ElementalDoor");
        }
    }
    /// <summary>
    /// Brings the level up to numChests chests and numCrystalShards shards, counting what is
    /// already placed. New items go on nodes chosen by LevelPlacementHelper, never on a node
    /// already holding loot or chosen earlier in this call.
    /// </summary>
    public void PlaceLoot(LevelEngine engine, Level level, int numChests, int numCrystalShards)
    {
        LevelPlacementHelper lph = new LevelPlacementHelper(engine.Nodes, engine.ChunkDB);

        int numChestsPresent = 0;
        int numCrystalsPresent = 0;
        List<LevelNode> exclusionList = new List<LevelNode>();
        // Existing loot nodes seed the exclusion list, so new loot cannot be stacked onto them.
        foreach (LevelNode node in engine.Nodes)
        {
            if (node.ObjectTypes.Contains(LevelNodeObjectType.WoodChest) ||
                node.ObjectTypes.Contains(LevelNodeObjectType.MetalChest) ||
                node.ObjectTypes.Contains(LevelNodeObjectType.GoldChest))
            {
                numChestsPresent++;
                exclusionList.Add(node);
            }
            // Only plain shards are counted here; elemental shard variants placed earlier do not
            // reduce the shard quota.
            if (node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard))
            {
                numCrystalsPresent++;
                exclusionList.Add(node);
            }
        }

        // When more items already exist than requested, the counts go negative and the loops below
        // do not run.
        numChests -= numChestsPresent;
        numCrystalShards -= numCrystalsPresent;

        for (int i = 0; i < numChests; i++)
        {
            LevelNodeObjectType chestType;
            float rand = UnityEngine.Random.value;
            // Gives gold 18%, metal 32% (0.18 up to 0.5) and wood 50%.
            if (rand < 0.18f)
            {
                chestType = LevelNodeObjectType.GoldChest;
            }
            else if (rand < 0.5f)
            {
                chestType = LevelNodeObjectType.MetalChest;
            }
            else
            {
                chestType = LevelNodeObjectType.WoodChest;
            }
            // The first failure ends chest placement; the remaining chests are not attempted.
            LevelNode node = lph.GetBestLootNode(exclusionList, chestType);
            if (node != null)
            {
                node.AddObjectType(chestType, level.ChunkDB);
                exclusionList.Add(node);
            }
            else
            {
                Debug.LogWarning("Can't place chest, as no best node was returned!");
                break;
            }
        }

        for (int i = 0; i < numCrystalShards; i++)
        {
            LevelNode node = lph.GetBestLootNode(exclusionList, LevelNodeObjectType.CrystalShard);
            if (node != null)
            {
                // A plain shard comes 66% of the time. Otherwise another 66% roll gives an
                // elemental shard, about 22% overall, and about 11% of picked nodes get nothing.
                if (UnityEngine.Random.value < 0.66f)
                {
                    // chance for shard on this node
                    node.AddObjectType(LevelNodeObjectType.CrystalShard, level.ChunkDB);
                }
                else
                {
                    LevelNodeObjectType elementalPower = CrystalShard.GetElementalPowerType(level);
                    if (UnityEngine.Random.value < 0.66f)
                    {
                        // chance for elemental shard on this node
                        node.AddObjectType(CrystalShard.GetElementalPowerType(level), engine.ChunkDB);
                    }
                }
                // The node is excluded even when both rolls failed, and that iteration still
                // counts toward numCrystalShards, so fewer shards than requested can appear.
                exclusionList.Add(node);
            }
            else
            {
                Debug.LogWarning("Can't place CrystalShard, as no best node was returned");
                break;
            }
        }
    }
    /// <summary>
    /// Spreads numStuds studs in stages. A third go onto large islands or the best free rects, the
    /// rest is shared across side-quest paths, and any shortfall goes on the main path. Islands are
    /// also connected to the level as they are visited.
    /// </summary>
    public void PlaceStuds(LevelEngine engine, int numStuds)
    {
        int numStudsPlaced = 0;
        // Integer division; for 100 studs the island and rect stage aims for 33.
        int minIslandThreshold = (numStuds / 3);

        // Largest islands come first, so the quota fills from the biggest ones.
        foreach (LevelIsland island in engine.ChunkDB.LevelIslands.OrderByDescending(o => o.islandNodes.Length))
        {
            // Islands of one or two nodes, and all islands once the quota is met, take the else
            // branch and are only connected.
            if (island.islandNodes.Length >= 3 && numStudsPlaced < minIslandThreshold)
            {
                // Studs go on an island only if it is, or can be made, connected.
                if (island.isConnected || island.ConnectToLevel(engine))
                {
                    foreach (LevelNode node in island.islandNodes)
                    {
                        if (node.ObjectTypes.Count == 0 && numStudsPlaced < minIslandThreshold)
                        {
                            node.AddObjectType(LevelNodeObjectType.Studs, engine.ChunkDB);
                            numStudsPlaced++;
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Unable to connect island...");
                }
            }
            else
            {
                // Every island gets a connection attempt, whether or not it receives studs.
                if (!island.isConnected && !island.ConnectToLevel(engine))
                {
                    Debug.LogWarning("Unable to connect island...");
                }
            }
        }

        // Each pass takes the best unused rect and marks it used, so the loop stops once no rect
        // is left or the quota is reached.
        while (numStudsPlaced < minIslandThreshold)
        {
            LevelPlateauRect rect = GetBestRectForStuds(engine);
            if (rect == null)
            {
                break;
            }

            foreach (LevelNode node in rect.nodes)
            {
                if (node.ObjectTypes.Count == 0 && numStudsPlaced < minIslandThreshold)
                {
                    node.AddObjectType(LevelNodeObjectType.Studs, level.ChunkDB);
                    numStudsPlaced++;
                }
            }
            usedRects.Add(rect);
        }

        // Splits the rest evenly over the side-quest paths. For 100 studs with 33 placed and 3
        // paths, the first path is asked for 67 / 3 = 22.
        int remaining = numStuds - numStudsPlaced;
        SideQuestChunk[] sqChunks = engine.ChunkDB.GetChunks<SideQuestChunk>().ToArray();
        int bucketSize = remaining / sqChunks.Length;
        int i = 0;
        foreach (SideQuestChunk sqChunk in sqChunks)
        {
            numStudsPlaced += this.PlaceStudsAtPath(bucketSize, sqChunks[i].Path);
            i++;
            // The share is recalculated from what actually landed while at least two paths remain.
            // With 20 of the 22 landing, the next share is 47 / 2 = 23, and the last path reuses
            // that 23.
            if (i < sqChunks.Length - 1)
            {
                remaining = numStuds - numStudsPlaced;
                bucketSize = remaining / (sqChunks.Length - i);
            }
        }

        if (numStudsPlaced < numStuds)
        {
            int nRemaining = numStuds - numStudsPlaced;
            // At least three studs are requested on the main path, even if the shortfall is one or
            // two.
            if (nRemaining < 3)
            {
                nRemaining = 3;
            }
            MainPathChunk mpChunk = engine.ChunkDB.GetChunk<MainPathChunk>();
            numStudsPlaced += this.PlaceStudsAtPath(nRemaining, mpChunk.Path);
        }
    }

    /// <summary>
    /// Puts a lamp post on every fifth node of the route from the main path's start to its end. If
    /// that node is unsuitable, the closest free node found by LevelPlacementHelper is used, and
    /// the lamp is skipped if none is found.
    /// </summary>
    public void PlaceLamps(LevelEngine engine)
    {
        LevelPlacementHelper lph = new LevelPlacementHelper(engine.Nodes, engine.ChunkDB);

        LevelPathGenerator path = engine.ChunkDB.GetChunk<MainPathChunk>().Path;
        // Path endpoints are stored as (x, y) and the grid is indexed [row, col], so y is the row
        // and x the column.
        PathFinding.Node[] pathNodes = engine.PathFinding.GetPathIgnoreDoors(
            engine.Nodes[((int)path.from.y), ((int)path.from.x)],
            engine.Nodes[((int)path.to.y), ((int)path.to.x)], null);
        if (pathNodes == null)
        {
            Debug.LogError("Could not find path from start to end. Cannot setup lamps");
            return;
        }
        // counter is increased before the test, so lamps go on the 5th, 10th, 15th and later path
        // nodes, not on the start node.
        int interval = 5;
        int counter = 0;
        int lampsPlaced = 0;

        foreach (PathFinding.Node pathNode in pathNodes)
        {
            counter ++;
            if (counter % interval == 0)
            {
                LevelNode node = pathNode.levelNode;
                if (!lph.EvaluateNode(node, LevelNodeObjectType.LampPost))
                {
                    node = lph.GetClosestFreeNode(node, LevelNodeObjectType.LampPost, 1);
                }
                if (node != null)
                {
                    node.AddObjectType(LevelNodeObjectType.LampPost, engine.ChunkDB);
                    lampsPlaced++;
                }
            }
        }
    }

    /// <summary>
    /// Returns the highest-scoring unused rect with at least three nodes whose min column is above
    /// 8, or null when no plateau has one. Any qualifying rect scores at least 27 from its column
    /// term, so it beats the starting 0.
    /// </summary>
    LevelPlateauRect GetBestRectForStuds(LevelEngine engine)
    {
        int bestScore = 0;
        LevelPlateauRect best = null;
        foreach (LevelPlateau plat in engine.ChunkDB.LevelPlateaus)
        {         


            // Reset only per plateau, so within one plateau each qualifying rect's terms are added
            // onto the running total of the earlier ones.
            int rectScore = 0;
          
            foreach (LevelPlateauRect rect in plat.rects)
            {
                if (!this.usedRects.Contains(rect) && rect.nodes.Count >= 3 && rect.min.col > 8)
                {                   
                    // Adds 0 to 100 by emptiness, plus three points per column of min.col. For
                    // example, 75 for a quarter-filled rect plus 30 for min column 10 gives 105,
                    // and 155 when the plateau has fewer than 15 nodes.
                    rectScore += CalcRectEmptinessScore(rect);
                    rectScore += rect.min.col * 3;
                    if (plat.nodes.Count < 15)
                    {
                        rectScore += 50;
                    }
                    // Strictly greater, so on a tie the first rect found is kept.
                    if (rectScore > bestScore)
                    {
                        bestScore = rectScore;
                        best = rect;
                    }
                }
            }
        }
        return best;
    }

    /// <summary>
    /// Returns the share of rect nodes holding no objects, as a rounded percent; 3 empty of 4 nodes
    /// gives 75. Callers here only pass rects with at least three nodes, so the divisor is never
    /// zero.
    /// </summary>
    private int CalcRectEmptinessScore(LevelPlateauRect rect)
    {
        int numUsed = 0;
        foreach (LevelNode node in rect.nodes)
        {
            if (node.ObjectTypes.Count > 0)
            {
                numUsed++;
            }
        }
        return Mathf.RoundToInt(((float)(rect.nodes.Count - numUsed) / (float)rect.nodes.Count) * 100f);
    }

    /// <summary>
    /// Places up to numStuds studs centred on the middle of the path and returns how many were
    /// placed. Nodes that already hold objects, or have zero or negative elevation, are skipped
    /// without looking further out.
    /// </summary>
    private int PlaceStudsAtPath(int numStuds, LevelPathGenerator path)
    {
        int numStudsPlaced = 0;
        LevelNode[] pathNodes = path.GetIntersectingNodes(level.Nodes).ToArray();

        // For a 20-node path and 6 studs: from = 10 - 3 = 7, to = 13. The loop bound is inclusive,
        // so indices 7 to 13, seven nodes, are examined.
        int fromindex = (pathNodes.Length / 2) - (numStuds / 2);
        int toindex = fromindex + numStuds;
        if (fromindex < 0)
        {
            fromindex = 0;
        }
        // Clamps to the last valid index; a request longer than the path just covers the whole
        // path, and an empty path leaves to below from, so nothing runs.
        if (toindex > pathNodes.Length - 1)
        {
            toindex = pathNodes.Length - 1;
        }

        for (int i = fromindex; i <= toindex; i++)
        {
            if(pathNodes[i].ObjectTypes.Count == 0 && pathNodes[i].Elevation > 0)
            {
                pathNodes[i].AddObjectType(LevelNodeObjectType.Studs, level.ChunkDB);
                numStudsPlaced++;
            }
        }
        return numStudsPlaced;
    }

    /// <summary>
    /// Asks the pattern for a rect that avoids used and house rects, runs its setup, and books the
    /// result. The pattern is recorded as used in every case.
    /// </summary>
    private void SetupPattern(GameplayPattern pattern)
    {
        LevelPlateauRect rect = pattern.FindBestRect(level, usedRects, this.houseRects, this.houseNodes, this.isEndLevel);
        // A pattern with no fitting rect is still marked used, so SelectPattern will not offer it
        // again.
        if (rect == null)
        {
            Debug.LogWarning("Cannot setup pattern " + pattern.PatternType + ", as no best rect was returned");
            this.usedPatterns.Add(pattern);
            return;
        }

        int points = pattern.Setup(rect, level);
        usedPatterns.Add(pattern);
        // A setup returning zero or less keeps the rect free for later patterns and adds no
        // points.
        if (points > 0)
        {
            this.usedRects.Add(rect);
            this.gameplayPoints += points;
        }
    }

    /// <summary>
    /// Picks uniformly among registered patterns not yet attempted, or returns null once all have
    /// been tried. Objective and patrol patterns are not in this pool.
    /// </summary>
    private GameplayPattern SelectPattern()
    {
        List<GameplayPattern> unUsed = new List<GameplayPattern>();

        foreach (GameplayPattern pattern in patterns)
        {
            if (!this.usedPatterns.Contains(pattern))
            {
                unUsed.Add(pattern);
            }
        }

        if (unUsed.Count == 0)
        {
            return null;
        }

        return unUsed[UnityEngine.Random.Range(0, unUsed.Count)];
    }

    /// <summary>
    /// Finds choke points along the main path as vertical column segments, and along each
    /// side-quest path as horizontal row segments. Each segment is tested by raising it to
    /// elevation 100 and asking the pathfinder whether its two sides still connect. Found points
    /// are linked to their smallest containing plateau rect. Every raised elevation is restored
    /// afterwards.
    /// </summary>
    private void DetectChokePoints()
    {
        PathFinding pathFinding = new PathFinding(level.Nodes);
        LevelPathGenerator mainPath = level.ChunkDB.GetChunk<MainPathChunk>().Path;
        List<LevelNode> pathNodes = mainPath.GetPathNodes(level.Nodes, pathFinding);
        int maxCol = 0;

        foreach (LevelNode node in pathNodes)
        {
            // Each column is tested once, on the first path node reaching a new maximum column.
            // The last two columns are skipped.
            if (node.Col > maxCol && node.Col < level.Nodes.GetLength(1) - 2)
            {
                maxCol = node.Col;
                int baseElevation = node.Elevation;

                // check elevation
                int bottom = node.Row;
                // Grows the segment south, then north, through non-empty nodes at the node's
                // elevation, so it spans the whole flat strip the path crosses.
                LevelNode next = node.GetNeighbour(level.Nodes, LevelDirection.South);
                while (next != null && next.Type != LevelNodeType.Empty && next.Elevation == baseElevation)
                {
                    bottom = next.Row;
                    next = next.GetNeighbour(level.Nodes, LevelDirection.South);
                }

                int top = node.Row;
                next = node.GetNeighbour(level.Nodes, LevelDirection.North);
                while (next != null && next.Type != LevelNodeType.Empty && next.Elevation == baseElevation)
                {
                    top = next.Row;
                    next = next.GetNeighbour(level.Nodes, LevelDirection.North);
                }

                // Original elevations are saved first; the restore loop below puts them back
                // whether or not a choke point was found.
                int[] originalElevations = new int[top - bottom + 1];
                for (int row = bottom; row <= top; row++)
                {
                    originalElevations[row - bottom] = level.Nodes[row, maxCol].Elevation;
                    level.Nodes[row, maxCol].Elevation = 100;
                }
                LevelNode west = node.GetNeighbour(level.Nodes, LevelDirection.West);
                LevelNode east = node.GetNeighbour(level.Nodes, LevelDirection.East);
                // Doors are ignored so that only terrain decides. No west-to-east path around the
                // raised column means the column cannot be bypassed.
                PathFinding.Node[] path = pathFinding.GetPathIgnoreDoors(west, east, null);
                if (path == null)
                {
                    // dir North marks a vertical segment starting at its bottom row; numNodes is
                    // its height.
                    ChokePoint cp = new ChokePoint();
                    cp.startPoint = new LevelPoint(bottom, maxCol);
                    cp.numNodes = top - bottom + 1;
                    cp.dir = LevelDirection.North;
                    LevelPlateauRect chokePointRect = null;
                    // Among all plateau rects containing the segment, the one with the fewest
                    // nodes wins; ties keep the first found.
                    foreach (LevelPlateau plat in level.ChunkDB.LevelPlateaus)
                    {
                        foreach (LevelPlateauRect rect in plat.rects)
                        {
                            if (rect.IsChokePointInRect(cp))
                            {
                                if (chokePointRect == null)
                                {
                                    chokePointRect = rect;
                                }
                                else
                                {
                                    if (rect.nodes.Count < chokePointRect.nodes.Count)
                                    {
                                        chokePointRect = rect;
                                    }
                                }
                            }
                        }
                    }
                    if (chokePointRect != null)
                    {
                        cp.rect = chokePointRect;
                        // The link goes both ways, so the rect can find its choke point and the
                        // choke point its rect.
                        chokePointRect.chokePoint = cp;
                        this.chokePoints.Add(cp);
                    }
                    else
                    {
                        Debug.LogWarning("Choke-point detected, but it doesn't fit into any rect...skipping choke-point!");
                    }
                }

                for (int row = bottom; row <= top; row++)
                {
                    level.Nodes[row, maxCol].Elevation = originalElevations[row - bottom];
                }
            }
        }

        // Same test turned sideways for side quests: a horizontal row segment is raised, and the
        // pathfinder checks whether north and south still connect.
        foreach (SideQuestChunk sqChunk in this.level.ChunkDB.GetChunks<SideQuestChunk>())
        {
            LevelPathGenerator path = sqChunk.Path;
            List<LevelNode> pNodes = path.GetPathNodes(level.Nodes, pathFinding);
            int maxRowi = 0;
            List<int> processed = new List<int>();
            foreach (LevelNode node in pNodes)
            {
                // Each row is tested once per side-quest path. The last two rows are skipped, as
                // are nodes without both a north and a south neighbour.
                if (!processed.Contains(node.Row) && node.Row < level.Nodes.GetLength(0) - 2)
                {
                    LevelNode south = node.GetNeighbour(level.Nodes, LevelDirection.South);
                    LevelNode north = node.GetNeighbour(level.Nodes, LevelDirection.North);
                    if (south != null && north != null)
                    {
                        processed.Add(node.Row);
                        maxRowi = node.Row;
                        int baseElevation = node.Elevation;

                        // check elevation
                        int left = node.Col;
                        LevelNode next = node.GetNeighbour(level.Nodes, LevelDirection.West);
                        while (next != null && next.Type != LevelNodeType.Empty && next.Elevation == baseElevation)
                        {
                            left = next.Col;
                            next = next.GetNeighbour(level.Nodes, LevelDirection.West);
                        }

                        int right = node.Col;
                        next = node.GetNeighbour(level.Nodes, LevelDirection.East);
                        while (next != null && next.Type != LevelNodeType.Empty && next.Elevation == baseElevation)
                        {
                            right = next.Col;
                            next = next.GetNeighbour(level.Nodes, LevelDirection.East);
                        }

                        int[] originalElevations = new int[right - left + 1];
                        for (int col = left; col <= right; col++)
                        {
                            originalElevations[col - left] = level.Nodes[maxRowi, col].Elevation;
                            level.Nodes[maxRowi, col].Elevation = 100;
                        }

                        PathFinding.Node[] nPath = pathFinding.GetPathIgnoreDoors(south, north, null);
                        if (nPath == null)
                        {
                            ChokePoint cp = new ChokePoint();
                            cp.startPoint = new LevelPoint(maxRowi, left);
                            cp.numNodes = right - left + 1;
                            // dir East marks a horizontal segment starting at its leftmost column;
                            // GetBestChokePointForElementalDoor accepts only these.
                            cp.dir = LevelDirection.East;
                            LevelPlateauRect chokePointRect = null;
                            foreach (LevelPlateau plat in level.ChunkDB.LevelPlateaus)
                            {
                                foreach (LevelPlateauRect rect in plat.rects)
                                {
                                    if (rect.IsChokePointInRect(cp))
                                    {
                                        if (chokePointRect == null)
                                        {
                                            chokePointRect = rect;
                                        }
                                        else
                                        {
                                            if (rect.nodes.Count < chokePointRect.nodes.Count)
                                            {
                                                chokePointRect = rect;
                                            }
                                        }
                                    }
                                }
                            }
                            if (chokePointRect != null)
                            {
                                cp.rect = chokePointRect;
                                chokePointRect.chokePoint = cp;
                                this.chokePoints.Add(cp);
                            }
                            else
                            {
                                Debug.LogWarning("Choke-point detected, but it doesn't fit into any rect...skipping choke-point!");
                            }
                        }

                        for (int col = left; col <= right; col++)
                        {
                            level.Nodes[maxRowi, col].Elevation = originalElevations[col - left];
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the north edge of every node the door placement wrote, the door node included. Those
    /// edges were all empty before, so the row returns to its earlier state.
    /// </summary>
    private void UndoWall(List<LevelNode> buildList)
    {
        foreach (LevelNode wallNode in buildList)
        {
            wallNode.NorthEdgeValue = LevelNodeEdgeValue.Empty;
        }
    }

    /// <summary>
    /// True when a chest or any kind of crystal shard is reachable from startPoint without crossing
    /// walls or doors.
    /// </summary>
    private bool HasChestOrCrystal(Level level, LevelNode startPoint, PathFinding pf)
    {
        List<LevelNode> visited = new List<LevelNode>();
        int count = 0;
        this.NeighboursHasChestOrCrystal(level, startPoint, visited, pf, ref count);
        if (count == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Depth-first flood fill through the four neighbours, moving only where an adjacent path with
    /// doors included exists. The shared visited list keeps nodes from being entered twice, and the
    /// search stops as soon as the count is positive.
    /// </summary>
    private bool NeighboursHasChestOrCrystal(Level level, LevelNode node, List<LevelNode> visitedNodes, PathFinding pf, ref int count)
    {
        visitedNodes.Add(node);
        // Counts every shard variant, unlike the plain-shard-only count in PlaceLoot.
        if (node.ObjectTypes.Contains(LevelNodeObjectType.GoldChest) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.MetalChest) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.WoodChest) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_earth) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_electricity) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_energy) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_fire) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_ice) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.CrystalShard_water))
        {
            count++;
        }

        // Stops expanding from this node once anything has been found here or earlier in the
        // search.
        if (count > 0)
        {
            return true;
        }

        for (LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++)
        {
            LevelNode neighbour = LevelHelper.GetNeighbourAt(new LevelPoint(node.Row, node.Col), dir, level.Nodes, true);
            if (neighbour != null)
            {
                if (!visitedNodes.Contains(neighbour))
                {
                    // The path test between two adjacent nodes is how a wall or door on their
                    // shared edge blocks the spread.
                    if (pf.GetPathIncludeDoors(node, neighbour, null) != null)
                    {
                        this.NeighboursHasChestOrCrystal(level, neighbour, visitedNodes, pf, ref count);
                    }
                }
            }
        }

        if (count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when a key or door trigger is reachable from startPoint by the same flood fill as
    /// HasChestOrCrystal.
    /// </summary>
    private bool HasKeyOrLever(Level level, LevelNode startPoint, PathFinding pf)
    {
        List<LevelNode> visited = new List<LevelNode>();
        int count = 0;
        this.NeighboursHasKeyOrLever(level, startPoint, visited, pf, ref count);
        if (count == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same traversal and early stop as NeighboursHasChestOrCrystal, looking for keys and door
    /// triggers instead.
    /// </summary>
    private bool NeighboursHasKeyOrLever(Level level, LevelNode node, List<LevelNode> visitedNodes, PathFinding pf, ref int count)
    {
        visitedNodes.Add(node);
        if (node.ObjectTypes.Contains(LevelNodeObjectType.Key) ||
            node.ObjectTypes.Contains(LevelNodeObjectType.DoorTrigger))
        {
            count++;
        }

        if (count > 0)
        {
            return true;
        }

        for (LevelDirection dir = LevelDirection.North; dir <= LevelDirection.West; dir++)
        {
            LevelNode neighbour = LevelHelper.GetNeighbourAt(new LevelPoint(node.Row, node.Col), dir, level.Nodes, true);
            if (neighbour != null)
            {
                if (!visitedNodes.Contains(neighbour))
                {
                    if (pf.GetPathIncludeDoors(node, neighbour, null) != null)
                    {
                        this.NeighboursHasKeyOrLever(level, neighbour, visitedNodes, pf, ref count);
                    }
                }
            }
        }

        if (count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the level's primary power to the matching door edge value; any power not listed gives
    /// Empty.
    /// </summary>
    private LevelNodeEdgeValue GetDoorByPrimaryElementalPower(Level level)
    {
        LevelNodeEdgeValue val = LevelNodeEdgeValue.Empty;
        switch (level.PrimaryPower)
        {
            case ElementalPower.Earth:
                val = LevelNodeEdgeValue.ElementalDoor_earth;
                break;
            case ElementalPower.Electricity:
                val = LevelNodeEdgeValue.ElementalDoor_electricity;
                break;
            case ElementalPower.Energy:
                val = LevelNodeEdgeValue.ElementalDoor_energy;
                break;
            case ElementalPower.Fire:
                val = LevelNodeEdgeValue.ElementalDoor_fire;
                break;
            case ElementalPower.Ice:
                val = LevelNodeEdgeValue.ElementalDoor_ice;
                break;
            case ElementalPower.Water:
                val = LevelNodeEdgeValue.ElementalDoor_water;
                break;
        }
        return val;
    }

    /// <summary>
    /// Scores horizontal choke points of one to seven nodes that start on a side-quest node and can
    /// take a flat, unobstructed wall, and returns the best. Returns null if none qualifies.
    /// </summary>
    private ChokePoint GetBestChokePointForElementalDoor(Level level)
    {
        ChokePoint bestPoint = null;
        int bestScore = 0;
        foreach (ChokePoint cp in this.chokePoints)
        {
            if (cp.dir != LevelDirection.East)
            {
                // We're only interested in north-south chokepoints here (meaning direction is East))
                continue;
            }
            if (cp.numNodes > 7)
            {
                // We're only interested in chokepoints with maximum 7 nodes
                continue;
            }

            // Only the first node must be a side-quest node; other nodes lower the score below
            // instead.
            if (level.Nodes[cp.startPoint.row, cp.startPoint.col].Type != LevelNodeType.SideQuest)
            {
                // Elemental doors only for side-quest dead ends
                continue;
            }

            int score = 0;
            int numNonSideQuestNodes = 0;
            int numElevationChanges = 0;
            for (int i = 0; i < cp.numNodes; i++)
            {
                // wall/door has good linearity score
                if (level.Nodes[cp.startPoint.row, cp.startPoint.col + i].Type != LevelNodeType.SideQuest)
                {
                    numNonSideQuestNodes++;
                }
                LevelNode northNeighbour = LevelHelper.GetNeighbourAt(new LevelPoint(cp.startPoint.row, cp.startPoint.col + i), LevelDirection.North, level.Nodes, true);
                // A node with no north neighbour, or one at a different height, disqualifies the
                // row, so the wall only goes on flat ground.
                if (northNeighbour == null || northNeighbour.Elevation != level.Nodes[cp.startPoint.row, cp.startPoint.col + i].Elevation)
                {
                    numElevationChanges++;
                }
            }

            if (numElevationChanges > 0)
            {
                continue;
            }

            // A key or door trigger anywhere in the side quest costs the 200-point bonus, since
            // such areas are later rejected if the key ends up sealed in.
            SideQuestChunk sqchunk = this.level.ChunkDB.GetChunk(level.Nodes[cp.startPoint.row, cp.startPoint.col].ChunkId) as SideQuestChunk;
            bool hasKey = false;

            foreach (LevelNode node in sqchunk.NodeList)
            {
                if (node.ObjectTypes.Contains(LevelNodeObjectType.Key) ||
                    node.ObjectTypes.Contains(LevelNodeObjectType.DoorTrigger))
                {
                    hasKey = true;
                    break;
                }
            }

            bool hasHouse = false;

            // Any house node in the row disqualifies it.
            foreach (LevelNode node in cp.GetNodes(level.Nodes))
            {
                if (node.Type == LevelNodeType.House)
                {
                    hasHouse = true;
                    break;
                }
            }

            if (hasHouse)
            {
                // not good, let's not build on a house front :(
                continue;
            }

            // An existing north edge, a wall on the north neighbour's south edge, or walls on
            // matching east or west edges of both the north and south neighbours disqualifies the
            // row.
            bool hasWalls = false;
            foreach (LevelNode node in cp.GetNodes(level.Nodes))
            {
                if (node.NorthEdgeValue != LevelNodeEdgeValue.Empty)
                {
                    hasWalls = true;
                    break;
                }
                LevelNode north = node.GetNeighbour(level.Nodes, LevelDirection.North);
                if (north != null)
                {
                    if (north.SouthEdgeValue != LevelNodeEdgeValue.Empty)
                    {
                        hasWalls = true;
                        break;
                    }
                }
                LevelNode south = node.GetNeighbour(level.Nodes, LevelDirection.South);
                if (north != null && south != null)
                {
                    if ((north.EastEdgeValue != LevelNodeEdgeValue.Empty && south.EastEdgeValue != LevelNodeEdgeValue.Empty) ||
                        (north.WestEdgeValue != LevelNodeEdgeValue.Empty && south.WestEdgeValue != LevelNodeEdgeValue.Empty))
                    {
                        hasWalls = true;
                        break;
                    }
                }
            }

            if (hasWalls)
            {
                // cant fit a wall here - bail out
                continue;
            }

            // For example, a three-node row made only of side-quest nodes in a key-free chunk
            // scores 10 + 100 + 200 + 50 = 360.
            score += 10;

            if (numNonSideQuestNodes == 0)
            {
                score += 100;
            }

            if (!hasKey)
            {
                score += 200;
            }

            // Narrower odd widths earn more, from 100 for one node down to 10 for seven; even
            // widths get no width bonus.
            if (cp.numNodes == 1)
            {
                score += 100;
            }
            if (cp.numNodes == 3)
            {
                score += 50;
            }
            if (cp.numNodes == 5)
            {
                score += 25;
            }
            if (cp.numNodes == 7)
            {
                score += 10;
            }

            // Strictly greater, so among equal scores the choke point detected first is kept.
            if (score > bestScore)
            {
                bestScore = score;
                bestPoint = cp;
            }
        }

        return bestPoint;
    }
}
