/*
 * Builds a two-dimensional grid of AstarNode objects from a JSON asset and searches it with A*.
 * LoadScene must run first: it fills sceneData and sceneInfoSize, which GetNode, GetVectory3 and
 * FindPath read. Nodes are shared between searches, so FindPath resets their costs and parents
 * before each run, and it delivers its result through the callback before it returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// The walkable grid of the current scene, read from bundle astar.unity3d, and A* over its eight
    /// neighbours.
    /// </summary>
    public class AstarComponent : Component, IAwake
    {
        private const string AstarBundle = "astar.unity3d";

        public static AstarComponent Instance { get; private set; }

        private AstarSceneData sceneData;

        private int sceneInfoSize;

        public void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Cell (x, z) is SceneInfos[z * width + x]: 0 is walkable, anything else blocked.
        /// </summary>
        public void LoadScene(string sceneName)
        {
            AssetBundleComponent.Instance.LoadBundle(AstarBundle);
            TextAsset textAsset = (TextAsset)AssetBundleComponent.Instance.GetAsset(AstarBundle, sceneName);
            // The text is parsed here, before the bundle and its loaded assets are unloaded below.
            AstarNodeJsonData data = JsonHelper.FromJson<AstarNodeJsonData>(textAsset.text);
            AssetBundleComponent.Instance.UnloadBundle(AstarBundle, true);

            AstarNode[][] nodes = new AstarNode[data.width][];
            for (int x = 0; x < data.width; ++x)
            {
                nodes[x] = new AstarNode[data.height];
                for (int z = 0; z < data.height; ++z)
                {
                    // Nodes is indexed [x][z] while the JSON list runs row by row: with width 4,
                    // cell (1, 2) reads SceneInfos[2 * 4 + 1], that is SceneInfos[9].
                    nodes[x][z] = new AstarNode { x = x, z = z, isWalkable = data.SceneInfos[z * data.width + x] == 0 };
                }
            }

            this.sceneInfoSize = data.SceneInfoSize;
            this.sceneData = new AstarSceneData { SceneName = sceneName, Width = data.width, Height = data.height, Nodes = nodes };
        }

        /// <summary>
        /// null outside the grid.
        /// </summary>
        public AstarNode GetNode(int x, int z)
        {
            if (x < 0 || z < 0 || x >= this.sceneData.Width || z >= this.sceneData.Height)
            {
                return null;
            }
            return this.sceneData.Nodes[x][z];
        }

        public Vector3 GetVectory3(int x, int z)
        {
            // Grid cells map to world positions scaled by SceneInfoSize on the y = 0 plane: with
            // size 2, cell (3, 5) becomes (6, 0, 10).
            return new Vector3(x * this.sceneInfoSize, 0, z * this.sceneInfoSize);
        }

        /// <summary>
        /// Calls back with the nodes from start to target, both included, or an empty list when the
        /// target cannot be reached.
        /// </summary>
        public void FindPath(AstarNode start, AstarNode target, AstarFindCallback callback)
        {
            foreach (AstarNode[] column in this.sceneData.Nodes)
            {
                foreach (AstarNode node in column)
                {
                    // Without this reset, costs and parents left by the previous search would
                    // carry into this one.
                    node.gCost = 0;
                    node.hCost = 0;
                    node.parentNode = null;
                }
            }

            List<AstarNode> open = new List<AstarNode> { start };
            HashSet<AstarNode> closed = new HashSet<AstarNode>();
            while (open.Count > 0)
            {
                AstarNode current = open[0];
                foreach (AstarNode node in open)
                {
                    // A linear scan of the open list picks the node with the lowest fCost,
                    // breaking ties by the lower hCost.
                    if (node.fCost < current.fCost || node.fCost == current.fCost && node.hCost < current.hCost)
                    {
                        current = node;
                    }
                }
                open.Remove(current);
                closed.Add(current);

                if (current.Compare(target))
                {
                    List<AstarNode> path = new List<AstarNode>();
                    // The walk back ends at the start node, whose parentNode the reset cleared,
                    // and Reverse puts the path in start-to-target order.
                    for (AstarNode node = current; node != null; node = node.parentNode)
                    {
                        path.Add(node);
                    }
                    path.Reverse();
                    callback(path);
                    return;
                }

                for (int dx = -1; dx <= 1; ++dx)
                {
                    for (int dz = -1; dz <= 1; ++dz)
                    {
                        // The 3 by 3 sweep includes current itself, which is skipped because it is
                        // already closed; cells off the grid come back null and are skipped too.
                        AstarNode neighbour = this.GetNode(current.x + dx, current.z + dz);
                        if (neighbour == null || !neighbour.isWalkable || closed.Contains(neighbour))
                        {
                            continue;
                        }

                        float gCost = current.gCost + GetDistance(current, neighbour);
                        bool isOpen = open.Contains(neighbour);
                        // A node already open keeps its old cost and parent unless this route is
                        // strictly cheaper.
                        if (isOpen && gCost >= neighbour.gCost)
                        {
                            continue;
                        }

                        neighbour.gCost = gCost;
                        neighbour.hCost = GetDistance(neighbour, target);
                        neighbour.parentNode = current;
                        if (!isOpen)
                        {
                            open.Add(neighbour);
                        }
                    }
                }
            }

            // Reached only when the open list empties without meeting the target.
            callback(new List<AstarNode>());
        }

        /// <summary>
        /// 10 a straight step, 14 a diagonal one.
        /// </summary>
        private static float GetDistance(AstarNode a, AstarNode b)
        {
            int dx = Math.Abs(a.x - b.x);
            int dz = Math.Abs(a.z - b.z);
            // Octile distance: for dx = 3 and dz = 1, one diagonal and two straight steps give 14
            // * 1 + 10 * 2 = 34.
            return 14 * Math.Min(dx, dz) + 10 * Math.Abs(dx - dz);
        }
    }
}
