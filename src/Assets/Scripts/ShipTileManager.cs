/*
 * Builds one ship's grid of deck tiles and answers which tiles an effect centred on a cell should
 * hit. On Start it may overwrite the tile setup with a text layout, where a static index makes
 * both ships' managers in the scene share one layout. The layout can also spawn rolling barrels
 * and stairs blockers. It then instantiates a tile prefab and an AI waypoint for every cell, along
 * with per-row hitbox detectors and a list of cannons. The area queries read that matrix, and
 * RefreshTile swaps a single cell's prefab using replacement, override and invulnerability tables
 * from InGameManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ShipTileManager : MonoBehaviour
{
    /// <summary>
    /// Grid size used by every loop and bounds check here; tileSetup and any layout file must
    /// supply at least this many rows of this many entries.
    /// </summary>
    public int rowCount = 7;
    public int columnCount = 7;

    /// <summary>
    /// 1 when the root object is named "ShipB", otherwise 0; also passed to ButtonScript when a
    /// tile breaks.
    /// </summary>
    private int shipIndex;
    /// <summary>
    /// Mirrors x positions between the two ships: -1 for ship 0, +1 for ship 1, applied to barrel
    /// starts and stairs blocker positions.
    /// </summary>
    private float xDirection;

    [Header("Generator prefabs setup")]
    [SerializeField]
    private TileList tileTypes;

    [SerializeField]
    private TileRowDetector tileRowHitboxObject;

    [SerializeField]
    private GameObject stairsBlocker;

    [SerializeField]
    bool enableTurrets;

    [Header("Positioning and distances setup")]
    [SerializeField]
    private float rowOffset = -2f;

    /// <summary>
    /// World spacing between neighbouring columns along transform.right.
    /// </summary>
    [SerializeField]
    private float columnOffset = -2f;

    [SerializeField]
    private Vector3 hitboxOffset = new Vector3(0.8f, 2f, 0f);

    [SerializeField]
    private Vector3 stairsBlockerAPosition = new Vector3(-5.3f, 2.5f, 5.2f);
    [SerializeField]
    private Vector3 stairsBlockerBPosition = new Vector3(5.2f, 2.5f, 5.2f);
    [Header("Stairs blocker positions")]
    [SerializeField]
    private bool stairsBlockerAEnabled = false;
    [SerializeField]
    private bool stairsBlockerBEnabled = false;
    /// <summary>
    /// Spawned blocker objects kept so SetStairsBlockers can destroy them before placing new ones.
    /// </summary>
    private GameObject stairsBlockerAInstance;
    private GameObject stairsBlockerBInstance;

    [Header("Tiles matrix setup")]
    public List<ListWrapper> tileSetup = new List<ListWrapper>();

    /// <summary>
    /// Live tile instances indexed [row][column]; RefreshTile replaces entries, so callers should
    /// not hold a ShipTile across a refresh.
    /// </summary>
    private List<List<ShipTile>> tileMatrix;
    private List<TileRowDetector> tileRowHitboxes;
    /// <summary>
    /// Row and column offsets of the four orthogonal neighbours: row - 1, column + 1, row + 1,
    /// column - 1.
    /// </summary>
    private int[,] crossShapeNeighbours = { { -1, 0 }, { 0, 1 }, { 1, 0 }, { 0, -1 } };
    private List<ProjectileDeliverySystem> cannons;

    private Dictionary<TilePair, Tiles> replacementDictionary;
    private Dictionary<Tiles, Tiles> overrideDictionary;
    private List<Tiles> invulnerableTiles;

    [SerializeField] private bool loadFromFile;
    [SerializeField] private int layoutsAfterTutorial = 1;
    [Header("Layout loading from files")]
    private static int currentLayout = -1;

    private bool loadBarrel = false;
    [SerializeField] private GameObject rollingBarrel;
    [SerializeField] private Vector3 rollingBarrelOffset = new Vector3(-0.25f, 0f, 0f);
    private Vector3 rollingBarrelPointA = new Vector3(1f, 1f, 1f);
    private Vector3 rollingBarrelPointB = new Vector3(1f, 1f, 1f);
    private Vector3 rollingBarrelStart = new Vector3(1f, 1f, 1f);
    private Vector3 rollingBarrelRotation = new Vector3(0f, 90f, 0f);
    private Vector3 rollingBarrelScale = new Vector3(1f, 1f, 1f);

    [SerializeField] private TileMap tileMap;
    /// <summary>
    /// Maps each character in a layout file's tile rows to a tile type.
    /// </summary>
    private Dictionary<char, Tiles> charDex;
    [SerializeField] private List<TextAsset> layoutList;

    string[] textLines;


    /// <summary>
    /// Loads the lookup tables first, then settles which ship this is, because barrel and blocker
    /// positions use xDirection. Any layout file is loaded before SetStairsBlockers and
    /// LoadTileMatrix, since it sets their flags and the tileSetup they read.
    /// </summary>
    void Start()
    {
        if (InGameManager.Instance != null)
        {
            replacementDictionary = InGameManager.Instance.replacementList.GetDictionary();
            overrideDictionary = InGameManager.Instance.replacementList.GetOverrideList();
            invulnerableTiles = InGameManager.Instance.replacementList.invulnerableTiles;
        }

        charDex = tileMap.GetDictionary();

        Transform shipRoot = transform.root;
        // Mirroring depends only on the root object's name, so every manager under the same ship
        // root gets the same side.
        shipIndex = (shipRoot.name == "ShipB") ? 1 : 0;
        xDirection = (shipIndex == 0) ? -1 : 1;

        // The shared currentLayoutList holds layout indices not yet played; it is filled with
        // 0..layoutList.Count-1 on first use.
        if (loadFromFile)
        {
            // If we didn't initialize the list yet, do it now
            if (GameManager.Instance.currentLayoutList == null)
            {
                GameManager.Instance.currentLayoutList = new List<int>();
                for(int i = 0; i < layoutList.Count; i++)
                {
                    GameManager.Instance.currentLayoutList.Add(i);
                }
            }

            // Load random layout if we don't have a layout yet
            if (currentLayout == -1)
            {
                // If we just came from the tutorial, load a layout between 0 and x (x = first i layouts)
                // Then delete the layout from the list so it's not loaded in next rounds (while it lasts)
                if (GameManager.Instance.previousGS == GameManager.GameState.tutorialscene)
                {
                    // Random.Range with ints excludes the upper bound, so with
                    // layoutsAfterTutorial = 1 this always picks layout 0. Remove takes the value
                    // rather than the position.
                    currentLayout = UnityEngine.Random.Range(0, System.Math.Min(layoutsAfterTutorial, layoutList.Count));
                    GameManager.Instance.currentLayoutList.Remove(currentLayout);
                }
                else
                {
                    // Load random layout,
                    // Remove it from the list,
                    // If the list is empty, refill it.
                    currentLayout = UnityEngine.Random.Range(0, GameManager.Instance.currentLayoutList.Count);
                    currentLayout = GameManager.Instance.currentLayoutList[currentLayout];
                    GameManager.Instance.currentLayoutList.Remove(currentLayout);
                }
            }

            // Runs for every manager. The second ship finds currentLayout already set, so it skips
            // selection and loads the same file, mirrored by its own xDirection.
            LoadLayoutFromFile(currentLayout);

            // Refills only after the pick, so the last layout in a cycle still gets played before
            // all indices return.
            if (GameManager.Instance.currentLayoutList.Count == 0)
            {
                for (int i = 0; i < layoutList.Count; i++)
                {
                    GameManager.Instance.currentLayoutList.Add(i);
                }
            }
        }

        SetStairsBlockers();
        LoadTileMatrix();
    }

 
    /// <summary>
    /// Instantiates one tile per cell from tileSetup and places it by row and column offsets from
    /// this transform. Each tile gets a matching AIWaypoint under a new "AIData" object on the ship
    /// root. Tiles are stamped with their indices, and every Cannon tile's ProjectileDeliverySystem
    /// is gathered. Called once from Start, and it recreates all three lists.
    /// </summary>
    private void LoadTileMatrix()
    {
        GameObject aiTiles = new GameObject();
        aiTiles.transform.SetParent(transform.root);
        aiTiles.name = "AIData" + this.name;
        tileMatrix = new List<List<ShipTile>>();
        tileRowHitboxes = new List<TileRowDetector>();
        cannons = new List<ProjectileDeliverySystem>();

        for (int i = 0; i < rowCount; ++i)
        {
            if (tileRowHitboxObject != null)
            {
                // Each row detector is placed at the row's offset plus hitboxOffset and parented
                // to this transform. It stores its row number and this manager so hits can be
                // mapped back to the grid.
                tileRowHitboxes.Add(Instantiate(tileRowHitboxObject,
                                                transform.position + hitboxOffset + i * rowOffset * transform.forward,
                                                transform.rotation,
                                                transform));
                tileRowHitboxes[i].tilesManager = this;
                tileRowHitboxes[i].tileRow = i;
            }

            tileMatrix.Add(new List<ShipTile>());
            for (int j = 0; j < columnCount; ++j)
            {
                // The prefab choice comes from tileSetup, so a layout file must already have been
                // written into it.
                tileMatrix[i].Add(Instantiate(tileTypes.GetPrefab(tileSetup[i].rowList[j]),
                                                        transform.position + i * rowOffset * transform.forward + j * columnOffset * transform.right,
                                                        transform.rotation,
                                                        transform));
                tileMatrix[i][j].row = i;
                tileMatrix[i][j].column = j;
                tileMatrix[i][j].deckIndex = 0;
                tileMatrix[i][j].canHaveTurrets = enableTurrets;
                if (tileMatrix[i][j].tileType == Tiles.Cannon)
                {
                    cannons.Add(tileMatrix[i][j].GetComponentInChildren<ProjectileDeliverySystem>());
                }

                GameObject waypointHolder = new GameObject();
                waypointHolder.name = "Waypoint" + i + j;
                waypointHolder.transform.SetParent(aiTiles.transform);
                AIWaypoint aiWaypoint = waypointHolder.AddComponent<AIWaypoint>();
                // A waypoint's reachability is copied from the tile at build time; RefreshTile
                // updates it when the tile changes.
                aiWaypoint.IsReachable = tileMatrix[i][j].IsWalkable();
                aiWaypoint.transform.position = tileMatrix[i][j].transform.position;

                tileMatrix[i][j].waypoint = aiWaypoint;
            }
        }

        // Adjust max and min hitbox lengths through scaling
        if (tileRowHitboxObject != null)
        {
            // The first and last row detectors are widened to 9 in y and z, then moved 3.5 world
            // units along z in opposite directions: row 0 moves forward and the last row moves
            // back.
            tileRowHitboxes[0].transform.localScale = new Vector3(tileRowHitboxes[rowCount - 1].transform.localScale.x, 9f, 9f);
            tileRowHitboxes[0].transform.position += new Vector3(0f, 0f, 3.5f);
            tileRowHitboxes[rowCount - 1].transform.localScale = new Vector3(tileRowHitboxes[rowCount - 1].transform.localScale.x, 9f, 9f);
            tileRowHitboxes[rowCount - 1].transform.position -= new Vector3(0f, 0f, 3.5f);
        }
    }


    // Load layout from chosen file
    // text format:
    // line 0 - Boolean for barrel presence
    // line 2 - Boolean for stairs blocker A
    // line 3 - Boolean for stairs blocker B
    //      If barrels are present:
    // line 5 - Barrel number
    // from line 7 - four lines per barrel: start position, path points and angle, scale, spacer
    // Rows of character codes follow (from line 5, or 7 + barrelNumber * 4)
    private void LoadLayoutFromFile(int layoutNumber)
    {
        int currentLine = 5;
        textLines = layoutList[currentLayout].text.Split('\n');

        // Load settings for stairs blockers
        loadBarrel = textLines[0].Contains(Boolean.TrueString);
        stairsBlockerAEnabled = textLines[2].Contains(Boolean.TrueString);
        stairsBlockerBEnabled = textLines[3].Contains(Boolean.TrueString);

        if (loadBarrel)
        {
            // currentLine becomes 7 right after this, and the loop's bound 4 × count + 7 marks
            // where the tile rows begin.
            int barrelCount = int.Parse(textLines[currentLine]);
            currentLine += 2;
            for (; currentLine < barrelCount * 4 + 7;  currentLine += 4)
            {
                string[] barrelStats = textLines[currentLine].Split(' ');
                // Only the x of the start position is mirrored; y and z come straight from the
                // file.
                rollingBarrelStart = new Vector3(xDirection * float.Parse(barrelStats[0], CultureInfo.InvariantCulture), 
                                                            float.Parse(barrelStats[1], CultureInfo.InvariantCulture), 
                                                            float.Parse(barrelStats[2], CultureInfo.InvariantCulture));

                barrelStats = textLines[currentLine + 1].Split(' ');
                // The path end points lie on the barrel's local z axis, shifted by
                // rollingBarrelOffset.
                rollingBarrelPointA = new Vector3(0, 0, float.Parse(barrelStats[0], CultureInfo.InvariantCulture)) + rollingBarrelOffset;
                rollingBarrelPointB = new Vector3(0, 0, float.Parse(barrelStats[1], CultureInfo.InvariantCulture)) + rollingBarrelOffset;
                float rollingBarrelAngle = float.Parse(barrelStats[2], CultureInfo.InvariantCulture);
                // Angles that are multiples of 180 stay the same. Any other angle is raised by 180
                // on ship 0 and kept on ship 1; for example, 90 becomes 270 on ShipA and stays 90
                // on ShipB.
                if (rollingBarrelAngle % 180f != 0)
                {
                    rollingBarrelAngle -= 180f * (shipIndex - 1);
                }
                rollingBarrelRotation = new Vector3(0f, rollingBarrelAngle, 0f);

                barrelStats = textLines[currentLine + 2].Split(' ');
                rollingBarrelScale = new Vector3(float.Parse(barrelStats[0], CultureInfo.InvariantCulture),
                                                             float.Parse(barrelStats[1], CultureInfo.InvariantCulture),
                                                             float.Parse(barrelStats[2], CultureInfo.InvariantCulture));

                // Each barrel is parented to the ship root, so its start position is local to the
                // ship. Its MovingBarrel child's pointA and pointB are then placed in local space.
                GameObject newBarrel = Instantiate(rollingBarrel, transform.root);
                newBarrel.gameObject.transform.localPosition = rollingBarrelStart;
                newBarrel.gameObject.transform.rotation = Quaternion.Euler(rollingBarrelRotation);
                newBarrel.gameObject.transform.localScale = rollingBarrelScale;

                MovingBarrel movingBarrel = newBarrel.GetComponentInChildren<MovingBarrel>();
                movingBarrel.pointA.transform.localPosition = rollingBarrelPointA;
                movingBarrel.pointB.transform.localPosition = rollingBarrelPointB;
            }
        }

        for (int row = 0; row < rowCount; row++)
        {
            for (int i = 0; i < columnCount; i++)
            {
                // Uses currentLine as left by the barrel block, so tile rows follow directly after
                // the last barrel's four lines.
                tileSetup[row].rowList[i] = charDex[textLines[row + currentLine][i]];
            }
        }
    }


    /// <summary>
    /// Destroys any blockers from a previous call before spawning, so repeated calls never stack
    /// duplicates. Each enabled blocker is placed at its configured local position with x mirrored
    /// by xDirection.
    /// </summary>
    void SetStairsBlockers()
    {
        if (stairsBlockerAInstance != null)
        {
            Destroy(stairsBlockerAInstance);
            stairsBlockerAInstance = null;
        }
        if (stairsBlockerBInstance != null)
        {
            Destroy(stairsBlockerBInstance);
            stairsBlockerBInstance = null;
        }

        if (stairsBlockerAEnabled)
        {
            stairsBlockerAInstance = Instantiate(stairsBlocker, transform.root);
            stairsBlockerAInstance.transform.localPosition = 
                new Vector3(stairsBlockerAPosition.x * xDirection,
                            stairsBlockerAPosition.y,
                            stairsBlockerAPosition.z);
        }
        if (stairsBlockerBEnabled)
        {
            stairsBlockerBInstance = Instantiate(stairsBlocker, transform.root);
            stairsBlockerBInstance.transform.localPosition = 
                new Vector3(stairsBlockerBPosition.x * xDirection,
                            stairsBlockerBPosition.y,
                            stairsBlockerBPosition.z);
        }
    }


    // Rows and columns start at 0
    public List<ShipTile> GetAreaOfEffect(int row, int column, bool targetRepairable, AreaTypes aoe)
    {   
        switch(aoe)
        {
            case AreaTypes.Cross:
                return GetCrossNeighbours(row, column, targetRepairable);
            case AreaTypes.CrossRandom:
                return GetCrossNeighboursRandom(row, column, targetRepairable);
            case AreaTypes.SquareDonut:
                return GetNeighbours(row, column, targetRepairable);
            case AreaTypes.SquareFilled:
                return GetSquareFilled(row, column, targetRepairable);
            case AreaTypes.Row:
                return GetRow(row, targetRepairable);
            case AreaTypes.All:
                return GetAllTiles(targetRepairable);
            case AreaTypes.First:
                return GetFirstTile(row);
            case AreaTypes.Single:
                return GetSingleTile(row, column, targetRepairable);
            case AreaTypes.Furnance:
                return GetFurnanceTiles(row, column, targetRepairable);
            case AreaTypes.SquareFull:
                return GetSquareFilled(row, column);
            case AreaTypes.CrossOnSteroids:
                return GetCrossOnSteroids(row, column, targetRepairable);
            case AreaTypes.ThreeRows:
                return GetThreeRows(row, targetRepairable);
        }
        return new List<ShipTile>();
    }

    /// <summary>
    /// Collects the row and the rows directly above and below when they exist, so row 0 yields rows
    /// 0 and 1 only.
    /// </summary>
    private List<ShipTile> GetThreeRows(int row, bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        if (row > 0)
        {
            neighbours.AddRange(GetRow(row - 1, targetRepairable));
        }
        neighbours.AddRange(GetRow(row, targetRepairable));
        if (row < (rowCount - 1))
        {
            neighbours.AddRange(GetRow(row + 1, targetRepairable));
        }

        return neighbours;
    }

    /// <summary>
    /// Returns up to two tiles from the row below: the same column and the column to its right. The
    /// indexes are used directly, so row + 1 and column + 1 must lie inside the grid.
    /// </summary>
    private List<ShipTile> GetFurnanceTiles(int row, int column, bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        if ( tileMatrix[row + 1][column].isTargetable ||
            (targetRepairable && tileMatrix[row + 1][column].isRepairable))
        {
            neighbours.Add(tileMatrix[row + 1][column]);
        }

        if ( tileMatrix[row + 1][column + 1].isTargetable ||
            (targetRepairable && tileMatrix[row + 1][column + 1].isRepairable))
        {
            neighbours.Add(tileMatrix[row + 1][column + 1]);
        }

        return neighbours;
    }

    /// <summary>
    /// Always returns exactly the column-0 tile of the row, whatever its state.
    /// </summary>
    private List<ShipTile> GetFirstTile(int row)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        neighbours.Add(tileMatrix[row][0]);

        return neighbours;
    }

    private List<ShipTile> GetSingleTile(int row, int column, bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        if (tileMatrix[row][column].isTargetable ||
            (targetRepairable && tileMatrix[row][column].isRepairable))
        {
            neighbours.Add(tileMatrix[row][column]);
        }

        return neighbours;
    }

    private List<ShipTile> GetAllTiles(bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        for (int row = 0; row < rowCount; row++)
        {
            for (int column = 0; column < columnCount; column++)
            {
                if (tileMatrix[row][column].isTargetable ||
                    (targetRepairable && tileMatrix[row][column].isRepairable))
                {
                    neighbours.Add(tileMatrix[row][column]);
                }
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Takes the filtered cross neighbours, drops Barrel tiles, and returns one at random. It
    /// returns an empty list when none remain.
    /// </summary>
    private List<ShipTile> GetCrossNeighboursRandom(int row, int column, bool targetRepairable)
    {
        List<ShipTile> allNeighbours = GetCrossNeighbours(row, column, targetRepairable);
        List<ShipTile> filteredNeighbours = new List<ShipTile>();

        foreach (ShipTile tile in allNeighbours)
        {
            if (tile.tileType != Tiles.Barrel)
            {
                filteredNeighbours.Add(tile);
            }
        }

        if (filteredNeighbours.Count == 0)
        {
            return filteredNeighbours;
        }

        List<ShipTile> neighbours = new List<ShipTile>();

        neighbours.Add(filteredNeighbours[UnityEngine.Random.Range(0, filteredNeighbours.Count)]);

        return neighbours;
    }

    /// <summary>
    /// Returns the row's tiles left to right that pass the targetable-or-repairable filter.
    /// </summary>
    public List<ShipTile> GetRow(int row, bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        foreach (ShipTile tile in tileMatrix[row])
        {
            if (tile.isTargetable ||
                (targetRepairable && tile.isRepairable))
            {
                neighbours.Add(tile);
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Checks the 8 cells around the centre but not the centre itself. Cells outside the grid are
    /// skipped, so a corner yields at most 3 tiles.
    /// </summary>
    private List<ShipTile> GetNeighbours(int row, int column, bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                int neighbourRow = row + i;
                int neighbourColumn = column + j;
                if (0 <= neighbourRow && neighbourRow < rowCount && 0 <= neighbourColumn && neighbourColumn < columnCount)
                {
                    if (i != 0 || j != 0)
                    {
                        if (tileMatrix[neighbourRow][neighbourColumn].isTargetable ||
                           (targetRepairable && tileMatrix[neighbourRow][neighbourColumn].isRepairable))
                        {
                            neighbours.Add(tileMatrix[neighbourRow][neighbourColumn]);
                        }
                    }
                }
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Takes every cell within Manhattan distance 2 except the centre, a diamond of up to 12 cells,
    /// clipped to the grid and filtered.
    /// </summary>
    private List<ShipTile> GetCrossOnSteroids(int row, int column, bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        for (int i = -2; i <= 2; i++)
        {
            for (int j = -2; j <= 2; j++)
            {
                if (Math.Abs(i) + Math.Abs(j) <= 2)
                {
                    int neighbourRow = row + i;
                    int neighbourColumn = column + j;
                    if (0 <= neighbourRow && neighbourRow < rowCount && 0 <= neighbourColumn && neighbourColumn < columnCount)
                    {
                        if (i != 0 || j != 0)
                        {
                            if (tileMatrix[neighbourRow][neighbourColumn].isTargetable ||
                               (targetRepairable && tileMatrix[neighbourRow][neighbourColumn].isRepairable))
                            {
                                neighbours.Add(tileMatrix[neighbourRow][neighbourColumn]);
                            }
                        }
                    }
                }
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Covers the 3×3 block including the centre, up to 9 tiles, with the usual filter.
    /// </summary>
    private List<ShipTile> GetSquareFilled(int row, int column, bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                int neighbourRow = row + i;
                int neighbourColumn = column + j;
                if (0 <= neighbourRow && neighbourRow < rowCount && 0 <= neighbourColumn && neighbourColumn < columnCount)
                {
                    if (tileMatrix[neighbourRow][neighbourColumn].isTargetable ||
                       (targetRepairable && tileMatrix[neighbourRow][neighbourColumn].isRepairable))
                    {
                        neighbours.Add(tileMatrix[neighbourRow][neighbourColumn]);
                    }
                }
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Same 3×3 block but with no filter, so broken or untargetable tiles inside the grid are
    /// included too.
    /// </summary>
    private List<ShipTile> GetSquareFilled(int row, int column)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                int neighbourRow = row + i;
                int neighbourColumn = column + j;

                if (0 <= neighbourRow && neighbourRow < rowCount && 0 <= neighbourColumn && neighbourColumn < columnCount)
                {
                    neighbours.Add(tileMatrix[neighbourRow][neighbourColumn]);
                }
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Checks the four orthogonal cells from crossShapeNeighbours that fall inside the grid and
    /// pass the filter. This filtered version is what GetCluster uses.
    /// </summary>
    private List<ShipTile> GetCrossNeighbours(int row, int column, bool targetRepairable)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        for (int i = 0; i < 4; i++)
        {
            int neighbourRow = row + crossShapeNeighbours[i, 0];
            int neighbourColumn = column + crossShapeNeighbours[i, 1];
            if (0 <= neighbourRow && neighbourRow < rowCount && 0 <= neighbourColumn && neighbourColumn < columnCount)
            {
                if (tileMatrix[neighbourRow][neighbourColumn].isTargetable || 
                   (targetRepairable && tileMatrix[neighbourRow][neighbourColumn].isRepairable))
                {
                    neighbours.Add(tileMatrix[neighbourRow][neighbourColumn]);
                }
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Unfiltered public variant returning every in-grid orthogonal neighbour.
    /// </summary>
    public List<ShipTile> GetCrossNeighbours(int row, int column)
    {
        List<ShipTile> neighbours = new List<ShipTile>();

        for (int i = 0; i < 4; i++)
        {
            int neighbourRow = row + crossShapeNeighbours[i, 0];
            int neighbourColumn = column + crossShapeNeighbours[i, 1];
            if (0 <= neighbourRow && neighbourRow < rowCount && 0 <= neighbourColumn && neighbourColumn < columnCount)
            {
                neighbours.Add(tileMatrix[neighbourRow][neighbourColumn]);
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Breadth-first flood fill from the given cell across orthogonal neighbours of the requested
    /// type. The start tile is always included, even if its type differs. Neighbours join only if
    /// targetable, because the filtered cross lookup runs with targetRepairable false. Checking
    /// both result and the queue keeps any tile from being added twice.
    /// </summary>
    public List<ShipTile> GetCluster(int row, int column, Tiles type)
    {
        List<ShipTile> result = new List<ShipTile>();
        Queue<ShipTile> bfsQueue = new Queue<ShipTile>();

        bfsQueue.Enqueue(tileMatrix[row][column]);

        while (bfsQueue.Count > 0)
        {
            ShipTile tile = bfsQueue.Dequeue();
            result.Add(tile);

            List<ShipTile> neighbours = GetCrossNeighbours(tile.row, tile.column, false);

            foreach (ShipTile neighbour in neighbours)
            {
                if (!result.Contains(neighbour) && !bfsQueue.Contains(neighbour) && neighbour.tileType == type)
                {
                    bfsQueue.Enqueue(neighbour);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Decides the final type before touching the cell. First, a (requested, current) pair found in
    /// the replacement table gives the result, and if that equals the current type nothing happens.
    /// Otherwise an override for the current type replaces the request. Otherwise a current type
    /// listed as invulnerable refuses anything except Empty. It reads the three tables Start copies
    /// from InGameManager.
    /// </summary>
    public void RefreshTile(int row, int column, Tiles tile)
    {
        if (replacementDictionary.ContainsKey(new TilePair(tile, tileMatrix[row][column].tileType)))
        {
            Tiles destTile = replacementDictionary[new TilePair(tile, tileMatrix[row][column].tileType)];
            if (destTile == tileMatrix[row][column].tileType)
            {
                // doesn't change
                return;
            }

            tile = destTile;
        }
        else if (overrideDictionary.ContainsKey(tileMatrix[row][column].tileType))
        {
            tile = overrideDictionary[tileMatrix[row][column].tileType];
        }
        else if (invulnerableTiles.Contains(tileMatrix[row][column].tileType) &&
                    tile != Tiles.Empty)
        {
            return;
        }

        // The old tile's waypoint is kept and re-linked, so AI navigation objects survive the
        // swap, and only reachability is recomputed.
        AIWaypoint aiWaypoint = tileMatrix[row][column].waypoint;
        Destroy(tileMatrix[row][column].gameObject);
        // Uses the same position formula as LoadTileMatrix, so the new tile lands exactly on the
        // old cell.
        tileMatrix[row][column] = (Instantiate(tileTypes.GetPrefab(tile),
                transform.position + row * rowOffset * transform.forward + column * columnOffset * transform.right,
                transform.rotation,
                transform));
        tileMatrix[row][column].column = column;
        tileMatrix[row][column].row = row;
        aiWaypoint.IsReachable = tileMatrix[row][column].IsWalkable();
        tileMatrix[row][column].waypoint = aiWaypoint;

        // Turret tiles keep their prefab's canHaveTurrets value; every other type takes the ship's
        // enableTurrets setting.
        if (tile != Tiles.Turret)
        {
            tileMatrix[row][column].canHaveTurrets = enableTurrets;
        }

        // Broken, Fire and Dynamite results are reported to ButtonScript along with this ship's
        // index.
        if (tile == Tiles.Broken || tile == Tiles.Fire || tile == Tiles.Dynamite)
        {
            ButtonScript.instance.BreakTile(shipIndex, tileMatrix[row][column].gameObject);
        }
    }

    /// <summary>
    /// Direct lookup with no bounds check; valid rows are 0..rowCount-1 and valid columns are
    /// 0..columnCount-1.
    /// </summary>
    public ShipTile GetTile(int row, int column)
    {
        return tileMatrix[row][column];
    }

    /// <summary>
    /// Returns the same list instance built in LoadTileMatrix rather than a copy.
    /// </summary>
    public List<ProjectileDeliverySystem> GetCannonList()
    {
        return cannons;
    }

    /// <summary>
    /// Clears the shared static so the next scene's first manager draws a fresh layout.
    /// </summary>
    private void OnDestroy()
    {
        currentLayout = -1;
    }

}
