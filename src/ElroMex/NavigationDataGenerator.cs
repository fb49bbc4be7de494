/*
 * Builds a navigation graph of platforms for 2D agents, and it runs in the editor. OnValidate
 * scans a grid with downward raycasts to find ground tiles and groups runs of them into platforms.
 * It then splits platforms at height jumps, merges adjoining ones, and marks ledges and passable
 * edges. Next it links platforms with fall, jump and ladder entries and precomputes first-hop
 * routes, bounds and visibility. Each pass relies on the flags and indices set by the passes
 * before it. The results are kept in the serialized m_Platforms; at runtime Awake only rebuilds
 * the routes and publishes the first instance.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace ElroMex
{
    [ExecuteInEditMode]
    public class NavigationDataGenerator : MonoBehaviour
    {
        // Singleton pattern
        public static NavigationDataGenerator instance;

        public List<Platform> Platforms { get { return m_Platforms; } }

        public static readonly float TILE_WIDTH = 1f;
        public static readonly float TILE_HEIGHT = 4.55f;

        public float startX, startY;
        public float endX, endY;

        public VISIBILITY m_AmbientVisibility = VISIBILITY.VISIBLE;
        private int m_GroundExcludePassableLayer;
        private int m_GroundLayer;

        public int m_DebugOrigin;
        public int m_DebugDestination;

        private void OnValidate()
        {
            // Solid ground only, used for the line-of-sight test between tiles. m_GroundLayer also
            // includes passable layers so that tiles can be found on them.
            m_GroundExcludePassableLayer = (1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Foreground"));
            m_GroundLayer = (1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Foreground") | 1 << LayerMask.NameToLayer("Passable_Terrain") | 1 << LayerMask.NameToLayer("Passable_Foreground"));

            CreatePlatforms();
            SeperateBrokenPlatforms();
            MergeAdjoined();
            DetectLedges();
            FindEntryTiles();
            AddLaddersToPlatform();
            CalculateAllPaths();
            CalculateBounds();
            CalculateVisibility();
        }

        public Tile GetTile(LocationData data) => GetTile(data.platformId, data.tileId);

        public Tile GetTile(int platformIndex, int tileIndex)
        {
            // Indices out of range give null instead of throwing.
            if (platformIndex < 0 || tileIndex < 0 || platformIndex >= m_Platforms.Count || tileIndex >= m_Platforms[platformIndex].tiles.Count)
                return null;
            else return m_Platforms[platformIndex].tiles[tileIndex];
        }

        private bool LayerIsPassable(int layer) => layer == LayerMask.NameToLayer("Passable_Terrain") || layer == LayerMask.NameToLayer("Passable_Foreground");

        /// <summary>
        /// A tile with ground-layer geometry within 100 units above it gets the visibility one enum
        /// step below ambient; other tiles get ambient. Casting from one unit above the point keeps
        /// the tile's own ground from counting.
        /// </summary>
        private void CalculateVisibility()
        {
            var queryStart = Physics2D.queriesStartInColliders;

            for (int p = 0; p < m_Platforms.Count; p++)
            {
                for (int t = 0; t < m_Platforms[p].tiles.Count; t++)
                {
                    var hit = Physics2D.Raycast(m_Platforms[p].tiles[t].point + Vector2.up, Vector2.up, 100, m_GroundLayer);

                    if (hit.collider == null) m_Platforms[p].tiles[t].visibility = m_AmbientVisibility;
                    else m_Platforms[p].tiles[t].visibility = (VISIBILITY)((int)m_AmbientVisibility - 1);
                }
            }

            Physics2D.queriesStartInColliders = queryStart;
        }

        private void CreatePlatforms()
        {
            bool hitStart = Physics2D.queriesStartInColliders;
            var tiles = new List<Tile>();
            var points = new List<Vector2>();
            var doorColliders = new List<BoxCollider2D>();

            // Door colliders are switched off during the scan, so doors do not register as ground;
            // they are switched back on at the end.
            foreach (var door in FindObjectsOfType<Door>())
            {
                var doorCollider = door.GetComponent<BoxCollider2D>();
                if (doorCollider != null)
                {
                    doorCollider.enabled = false;
                    doorColliders.Add(doorCollider);
                }
            }

            m_Platforms.Clear();
            Physics2D.queriesStartInColliders = false;

            // Rows are TILE_HEIGHT apart and columns are TILE_WIDTH apart, starting at the start
            // values offset by this transform. The end values are not offset.
            for (float y = startY + transform.position.y; y < endY; y += TILE_HEIGHT)
            {
                for (float x = startX + transform.position.x; x < endX; x += TILE_WIDTH)
                {
                    var origin = new Vector2(x, y);
                    // A cell whose ray finds nothing ends the current run of tiles, and that run
                    // becomes a platform.
                    var hit = Physics2D.Raycast(origin, Vector2.down, TILE_HEIGHT, m_GroundLayer);

                    if (hit.collider == null)
                    {
                        if (tiles.Count > 0) { m_Platforms.Add(new Platform { tiles = tiles }); tiles = new List<Tile>(); }
                        continue;
                    }
                    else
                    {
                        // When the cell origin is inside a collider, the origin is lowered one
                        // unit at a time while the ray shortens (4.55, 3.55, ... 0.55). This stops
                        // at the first hit whose collider does not contain the lowered origin. If
                        // no such hit is found, the cell counts as a gap.
                        if (hit.collider.OverlapPoint(origin))
                        {
                            Vector2 originCopy = origin;

                            for (float newDistance = TILE_HEIGHT, oy = 0; newDistance > 0f; newDistance--, oy++)
                            {
                                hit = Physics2D.Raycast(originCopy = origin - new Vector2(0, oy), Vector2.down, newDistance, m_GroundLayer);

                                if (hit.collider != null)
                                {
                                    if (!hit.collider.OverlapPoint(originCopy))
                                    {
                                        break;
                                    }
                                }
                            }

                            if (hit.collider == null || hit.collider.OverlapPoint(originCopy))
                            {
                                if (tiles.Count > 0) { m_Platforms.Add(new Platform { tiles = tiles }); tiles = new List<Tile>(); }
                                continue;
                            }

                            origin = originCopy;
                        }

                        var point = hit.point;
                        // Casts again from TILE_HEIGHT above the found point. If a different
                        // surface is hit first, something overhangs the point within one tile
                        // height, and the cell is skipped.
                        hit = Physics2D.Raycast(hit.point + new Vector2(0, TILE_HEIGHT), Vector2.down, TILE_HEIGHT + 0.1f, m_GroundLayer);
                        if (point != hit.point) continue;

                        var normal = hit.normal;
                        int layer = hit.collider.gameObject.layer;
                        // A surface point already recorded is not added twice.
                        if (points.Contains(hit.point)) continue;
                        points.Add(hit.point);

                        tiles.Add(new Tile
                        {
                            origin = origin,
                            point = new Vector2(hit.point.x, hit.point.y),
                            slope = Vector2.Dot(Vector2.up, normal) <= 0.975f,
                            passable = LayerIsPassable(layer)
                        });
                    }
                }
            }

            // The scan can end on an open platform, such as ground reaching the grid's end.
            if (tiles.Count > 0) m_Platforms.Add(new Platform { tiles = tiles });

            // Enable hit if was true before this calculation
            Physics2D.queriesStartInColliders = hitStart;

            foreach (var collider in doorColliders)
                collider.enabled = true;
        }

        /// <summary>
        /// Each platform is split at its first jump of more than 0.25 in height between two tiles
        /// that are not slopes. The tail is appended to the list and checked later. Every platform
        /// has at least one tile, because CreatePlatforms only adds runs with tiles in them.
        /// </summary>
        private void SeperateBrokenPlatforms()
        {
            // Check for any broken platforms we need to split in two
            for (int p = 0; p < m_Platforms.Count; p++)
            {
                Platform platform = m_Platforms[p];
                float lastHeight = platform.tiles[0].point.y;
                bool lastSlope = platform.tiles[0].slope;

                for (int t = 0; t < platform.tiles.Count; t++)
                {
                    Tile tile = platform.tiles[t];

                    if (Mathf.Abs(tile.point.y - lastHeight) > 0.25f && !tile.slope && !lastSlope)
                    {
                        var newPlatform = new Platform();
                        for (int i = t; i < platform.tiles.Count; i++) newPlatform.tiles.Add(platform.tiles[i]);
                        platform.tiles.RemoveRange(t, platform.tiles.Count - t);
                        m_Platforms.Add(newPlatform);
                        // The tail is checked when the outer loop reaches it at the end.
                        break;
                    }

                    lastHeight = tile.point.y;
                    lastSlope = tile.slope;
                }
            }
        }

        /// <summary>
        /// Whenever a pair should merge, the other platform's tiles are moved in and both loops
        /// restart, so the pass continues until no pair qualifies.
        /// </summary>
        private void MergeAdjoined()
        {
            for (int a = 0; a < m_Platforms.Count; a++)
            {
                Platform platform = m_Platforms[a];

                for (int b = 0; b < m_Platforms.Count; b++)
                {
                    Platform other = m_Platforms[b];

                    if (ShouldMerge(platform, other))
                    {
                        platform.tiles.AddRange(other.tiles);
                        // Sorts by the integer part of x, so x = 3.2 and 3.7 compare as equal.
                        platform.tiles.Sort((c, d) => (int)c.point.x - (int)d.point.x);
                        m_Platforms.Remove(other);
                        a = b = 0;
                    }
                }
            }
        }

        private void DetectLedges()
        {
            foreach (Platform platform in m_Platforms)
            {
                // Sorts by x in descending order. The index values set below follow this order.
                platform.tiles.Sort((a, b) => Mathf.RoundToInt(b.point.x - a.point.x));

                for (int i = 1; i < platform.tiles.Count - 1; i++)
                {
                    platform.tiles[i].index = i;
                    // A passable tile next to a tile that is not passable becomes a passable edge.
                    // The first and last tiles are only marked as ledges.
                    if (platform.tiles[i].passable && (!platform.tiles[i - 1].passable || !platform.tiles[i + 1].passable))
                        platform.tiles[i].passableEdge = true;
                }

                platform.tiles[0].index = 0;
                platform.tiles[0].ledge = true;

                platform.tiles[platform.tiles.Count - 1].index = platform.tiles.Count - 1;
                platform.tiles[platform.tiles.Count - 1].ledge = true;
            }
        }

        /// <summary>
        /// Two platforms merge when either end of one meets the opposite end of the other. The
        /// points must be within TILE_HEIGHT vertically and about one tile apart horizontally, and
        /// either lie within 0.125 in height or have a slope at one of the two tiles. For example,
        /// (5, 2) and (4.1, 2.05) are 0.9 apart and 0.05 in height, so they merge.
        /// </summary>
        private bool ShouldMerge(Platform a, Platform b)
        {
            if (a == b)
                return false;

            if (Mathf.Abs(a.tiles[0].point.y - b.tiles[b.tiles.Count - 1].point.y) <= TILE_HEIGHT &&
            Mathf.Abs(a.tiles[0].point.x - b.tiles[b.tiles.Count - 1].point.x) <= TILE_WIDTH + 0.2f &&
            (Mathf.Abs(a.tiles[0].point.y - b.tiles[b.tiles.Count - 1].point.y) <= 0.125f || a.tiles[0].slope || b.tiles[b.tiles.Count - 1].slope))
            {
                return true;
            }
            else if (Mathf.Abs(a.tiles[a.tiles.Count - 1].point.y - b.tiles[0].point.y) <= TILE_HEIGHT &&
            Mathf.Abs(a.tiles[a.tiles.Count - 1].point.x - b.tiles[0].point.x) <= TILE_WIDTH + 0.1f &&
            (Mathf.Abs(a.tiles[a.tiles.Count - 1].point.y - b.tiles[0].point.y) <= 0.125f || a.tiles[a.tiles.Count - 1].slope || b.tiles[0].slope))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares every tile with every tile on each other platform, adding an entry for each
        /// pair that can be travelled. At least one tile of the pair must be a ledge or passable,
        /// and neither may be a passable edge.
        /// </summary>
        private void FindEntryTiles()
        {
            var filter = new ContactFilter2D();
            filter.layerMask = m_GroundExcludePassableLayer;
            filter.useLayerMask = true;
            filter.useTriggers = false;

            foreach (Platform platform in m_Platforms)
            {
                foreach (Tile tile in platform.tiles)
                {
                    for (int i = 0; i < m_Platforms.Count; i++)
                    {
                        var other = m_Platforms[i];

                        if (platform == other)
                            continue;

                        foreach (Tile tile2 in other.tiles)
                        {
                            if (!tile.ledge && !tile.passable && !tile2.ledge && !tile2.passable)
                                continue;

                            if (tile.passableEdge || tile2.passableEdge)
                            {
                                continue;
                            }

                            var height = tile2.point.y - tile.point.y;
                            var width = Mathf.Abs(tile2.point.x - tile.point.x);
                            Vector2 direction = math.normalize(tile2.point - tile.point);

                            // Both cases need a height difference under 6.5. Going up needs a
                            // passable destination almost directly above (under 0.5 apart) or a
                            // gap wider than 5 and no more than 7. Going down or level needs a
                            // passable origin almost directly above the destination, or a gap of
                            // at least 1.5 and under 9.5.
                            if (height < 6.5f && (height > 0 && (tile2.passable ? (width >= 0 && width < 0.5f) : (width > 5 && width <= 7)) || (height <= 0 && (tile.passable ? (width >= 0 && width < 0.5f) : (width >= 1.5 && width < 9.5f)))))
                            {
                                var hits = new RaycastHit2D[8];
                                var count = Physics2D.Linecast(tile.point + Vector2.up, tile2.point + Vector2.up, filter, hits);

                                // The line between points one unit above the two tiles must hit no
                                // solid ground. Drops and climbs of more than 3 also must not be
                                // too steep: the direction's dot with up must be at most 0.85, or
                                // at most 1 when the destination is passable.
                                if (count == 0 && (height <= 3 || Vector2.Dot(math.normalize(tile2.point - tile.point), Vector2.up) <= (tile2.passable ? 1 : 0.85f)))
                                {
                                    var dotDown = Vector2.Dot(direction, Vector2.down);

                                    platform.adjacent.Add(new Entry
                                    {
                                        origin = tile,
                                        destination = tile2,
                                        platformIdx = i,
                                        method = tile.point.y > tile2.point.y && (dotDown >= 0.5f || width <= 2.5f) ? Entry.Method.FALL : Entry.Method.JUMP
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links the tiles near each ladder end in both directions. A tile counts as near an end
        /// when its point, raised by half a tile height, is within TILE_WIDTH horizontally and
        /// TILE_HEIGHT vertically of that end.
        /// </summary>
        private void AddLaddersToPlatform()
        {
            var ladders = FindObjectsOfType<Ladder>();
            var buffer = new float2(TILE_WIDTH, TILE_HEIGHT);

            foreach (var ladder in ladders)
            {
                float2 topEnd, bottomEnd;
                Platform platform = null, platform2 = null;
                Tile tile = null; // Top tile
                Tile tile2 = null; // Bottom tile

                var offset = ladder.Height / 2f;
                topEnd = bottomEnd = ((float3)ladder.transform.position).xy;
                topEnd.y += offset;
                bottomEnd.y -= offset;

                foreach (Platform pl in m_Platforms)
                {
                    foreach (Tile ti in pl.tiles)
                    {
                        var npos = (float2)ti.point + new float2(0, TILE_HEIGHT / 2);
                        var diff = math.abs(npos - topEnd);
                        var diff2 = math.abs(npos - bottomEnd);

                        // The first tile near the top end wins. Only tiles that are not taken for
                        // the top can match the bottom end, and the first of those wins.
                        if (tile == null && math.all(diff <= buffer))
                        {
                            tile = ti;
                            platform = pl;
                        }
                        else if (tile2 == null && math.all(diff2 <= buffer))
                        {
                            tile2 = ti;
                            platform2 = pl;
                        }
                    }
                }

                // A ladder with either end unmatched is ignored.
                if (tile != null && tile2 != null)
                {
                    platform.adjacent.Add(new Entry
                    {
                        originIdx = m_Platforms.IndexOf(platform),
                        platformIdx = m_Platforms.IndexOf(platform2),
                        destination = tile2,
                        origin = tile,
                        method = Entry.Method.LADDER
                    });

                    platform2.adjacent.Add(new Entry
                    {
                        originIdx = m_Platforms.IndexOf(platform2),
                        platformIdx = m_Platforms.IndexOf(platform),
                        destination = tile,
                        origin = tile2,
                        method = Entry.Method.LADDER
                    });
                }
            }
        }

        /// <summary>
        /// Fills every platform's pathTo with one entry per destination: the first hop FindPlatform
        /// records. The entry is null when the destination cannot be reached and for the platform itself.
        /// </summary>
        private void CalculateAllPaths()
        {
            foreach (Platform platform in m_Platforms)
                platform.pathTo = new Entry[m_Platforms.Count];

            for (int i = 0; i < m_Platforms.Count; i++)
            {
                // FindPlatform also writes pathTo on every platform along a route it finds, so
                // later searches can overwrite the entries written by earlier ones.
                for (int t = 0; t < m_Platforms.Count; t++) FindPlatform(null, i, t);
            }
        }

        /// <summary>
        /// Depth-first search from searchIdx to goalIdx. It returns the final entry into the goal,
        /// or null. The shared history list keeps each platform from being visited more than once
        /// per search, across all branches. A direct link to the goal is chosen before any
        /// recursion, and adjacency order decides the route, which need not be the shortest. For
        /// A→B→C, B.pathTo[C] becomes B→C and A.pathTo[C] becomes A→B.
        /// </summary>
        private Entry FindPlatform(Entry entry, int searchIdx, int goalIdx, List<Platform> history = null, List<Entry> path = null)
        {
            Platform search = m_Platforms[searchIdx];
            Platform goal = m_Platforms[goalIdx];

            if (search == goal)
                return entry;
            else
            {
                if (history == null) history = new List<Platform>();
                if (history.Contains(search)) return null;
                history.Add(search);

                foreach (Entry e in search.adjacent)
                    if (m_Platforms[e.platformIdx] == goal)
                    {
                        search.pathTo[goalIdx] = e;
                        return e;
                    }

                foreach (Entry e in search.adjacent)
                {
                    var arrivingEntry = FindPlatform(e, e.platformIdx, goalIdx, history);
                    if (arrivingEntry != null)
                    {
                        search.pathTo[goalIdx] = e;
                        return arrivingEntry;
                    }
                }
            }

            return null;
        }

        private void CalculateBounds()
        {
            // Calculate each platforms bounds
            foreach (Platform platform in m_Platforms)
            {
                // Starts with a zero-size box at the first tile, then grows it to cover every tile
                // point.
                platform.bounds = new Bounds(platform.tiles[0].point, Vector3.zero);
                foreach (Tile tile in platform.tiles)
                    platform.bounds.Encapsulate(tile.point);
            }
        }

        // Reset access to path data if we play in editor
        private void Awake()
        {
            // With ExecuteInEditMode this also runs in the editor. Only the first instance
            // rebuilds pathTo and becomes the static instance; any later instance destroys its own
            // GameObject.
            if (instance == null)
            {
                CalculateAllPaths();
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the static reference, so a destroyed duplicate
            // does not unset it.
            if (instance == this) instance = null;
        }

        /// <summary>
        /// origin is the cast origin, lowered if it started inside a collider. point is the ground
        /// hit, and index is the tile's position after the descending-x sort.
        /// </summary>
        [System.Serializable] public class Tile 
        {
            public Vector2 origin;
            public Vector2 point;
            public int index;
            public VISIBILITY visibility;
            public bool slope;
            public bool ledge;
            public bool passable;
            public bool passableEdge;
        }

        [System.Serializable]
        public class Platform
        {
            public List<Tile> tiles = new List<Tile>();
            public List<Entry> adjacent = new List<Entry>();
            public Bounds bounds;
            /// <summary>
            /// Indexed by destination platform. Each element is the first entry to take from this
            /// platform, or null.
            /// </summary>
            public Entry[] pathTo;
        }

        [System.Serializable]
        public class Entry
        {
            public enum Method { FALL, JUMP, CLIMB, LADDER };

            /// <summary>
            /// platformIdx is the destination platform. originIdx is only set by the ladder pass.
            /// </summary>
            public int platformIdx;
            public int originIdx;
            public Tile destination, origin;
            public Method method;
        }

        /// <summary>
        /// Serialized, so a graph built in the editor is kept in the scene and is available in
        /// play.
        /// </summary>
        [SerializeField] private List<Platform> m_Platforms = new List<Platform>();
    }
}
