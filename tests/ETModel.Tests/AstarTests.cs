/*
 * Tests the A* component on one 12 × 10 grid that each test writes into a bundle and loads,
 * checking lookup, placement, paths around obstacles, an unreachable target, repeated searches and
 * the single-step chooser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ETModel;
using UnityEngine;
using Xunit;

namespace ETModel.Tests
{
    public class AstarTests
    {
        // 12 x 10 cells of size 2: a wall at x = 3 for z 0..3, (6,5) blocked, a closed ring around (9,8).
        private static AstarComponent LoadGrid()
        {
            // Row-major by z: cell (x, z) is at z * 12 + x, e.g. (3, 2) at 27; 1 marks a cell the
            // tests expect to be unwalkable.
            int[] cells = new int[12 * 10];
            foreach ((int x, int z) in new[] { (3, 0), (3, 1), (3, 2), (3, 3), (6, 5), (8, 7), (9, 7), (10, 7), (8, 8), (10, 8), (8, 9), (9, 9), (10, 9) })
            {
                cells[z * 12 + x] = 1;
            }
            TestEnv.Bundle(Path.Combine(Application.streamingAssetsPath, "astar.unity3d"), ("scene1.json",
                TestEnv.Text("{\"width\":12,\"height\":10,\"SceneInfoSize\":2,\"SceneInfos\":[" + string.Join(",", cells) + "]}")));
            Game.Scene.AddComponent<AssetBundleComponent>();
            Game.Scene.AddComponent<AstarComponent>().LoadScene("scene1");
            return AstarComponent.Instance;
        }

        private static List<AstarNode> Find(AstarComponent astar, int x, int z, int tx, int tz)
        {
            List<AstarNode> path = null;
            // FindPath must call back before returning, or path is still null here.
            astar.FindPath(astar.GetNode(x, z), astar.GetNode(tx, tz), nodes => path = nodes);
            return path;
        }

        // Checks the path runs from (x, z) to (tx, tz) in walkable single steps, and the target's fCost is its cost.
        private static int Cost(List<AstarNode> path, int x, int z, int tx, int tz)
        {
            Assert.Equal((x, z), (path[0].x, path[0].z));
            Assert.Equal((tx, tz), (path[path.Count - 1].x, path[path.Count - 1].z));
            int cost = 0;
            for (int i = 1; i < path.Count; ++i)
            {
                int dx = Math.Abs(path[i].x - path[i - 1].x), dz = Math.Abs(path[i].z - path[i - 1].z);
                Assert.True(path[i].isWalkable && Math.Max(dx, dz) == 1);
                // dx and dz are at most 1 after the check above, so a sum of 2 is a diagonal step.
                cost += dx + dz == 2 ? 14 : 10;
            }
            Assert.Equal(cost, path[path.Count - 1].fCost);
            return cost;
        }

        [Fact]
        public void LoadsTheSceneGridAndFindsAPathAroundTheWall()
        {
            using (TestEnv env = new TestEnv())
            {
                AstarComponent astar = LoadGrid();
                Assert.False(astar.GetNode(3, 0).isWalkable);
                Assert.True(astar.GetNode(0, 3).isWalkable);
                Assert.Equal((11, 9), (astar.GetNode(11, 9).x, astar.GetNode(11, 9).z));
                // Cell coordinates times the cell size 2, with y at 0: (4, 3) gives (8, 0, 6).
                Assert.Equal(new Vector3(8, 0, 6), astar.GetNode(4, 3).ToVector3());

                List<AstarNode> path = Find(astar, 0, 0, 6, 0);
                // The path must pass (3, 4): each half is 3 diagonals and 1 straight step, 2 × (3
                // × 14 + 10) = 104, over 9 nodes.
                Assert.Equal(104, Cost(path, 0, 0, 6, 0));
                Assert.Contains(path, n => n.x == 3 && n.z == 4);
            }
        }

        [Fact]
        public void EnclosedTargetGivesAnEmptyPathAndSearchesDoNotShareCosts()
        {
            using (TestEnv env = new TestEnv())
            {
                AstarComponent astar = LoadGrid();
                Find(astar, 0, 0, 6, 0);
                // (9, 8) is ringed by blocked cells; the result is an empty list, not null.
                Assert.Empty(Find(astar, 0, 0, 9, 8));
                Assert.Equal(104, Cost(Find(astar, 6, 0, 0, 0), 6, 0, 0, 0));
                // After a failed and a reversed search the first one must still give 104 over 9
                // nodes, so no costs carry over between searches.
                List<AstarNode> again = Find(astar, 0, 0, 6, 0);
                Assert.Equal((104, 9), (Cost(again, 0, 0, 6, 0), again.Count));
            }
        }

        [Fact]
        public void GetCanMoveAstarNodeTakesTheFirstWalkableCandidateOfItsDirection()
        {
            using (TestEnv env = new TestEnv())
            {
                AstarComponent astar = LoadGrid();
                // Per the table below, the first candidate up and right from (5, 5) is (6, 5),
                // which is blocked, so (5, 6) follows.
                AstarNode next = astar.GetCanMoveAstarNode(astar.GetNode(5, 5), astar.GetNode(8, 9));
                Assert.Equal((5, 6), (next.x, next.z));
                Assert.Null(astar.GetCanMoveAstarNode(astar.GetNode(9, 8), astar.GetNode(11, 9)));
                Assert.Null(astar.GetCanMoveAstarNode(astar.GetNode(5, 5), astar.GetNode(5, 5)));

                (int dx, int dz, int ex, int ez)[] cases = { (1, 1, 1, 0), (0, 1, 1, 1), (-1, 1, 0, 1), (-1, 0, -1, 1), (-1, -1, 0, -1), (0, -1, -1, -1), (1, -1, 1, 0), (1, 0, 1, 1) };
                foreach ((int dx, int dz, int ex, int ez) in cases)
                {
                    next = astar.GetCanMoveAstarNode(astar.GetNode(5, 2), astar.GetNode(5 + dx, 2 + dz));
                    Assert.Equal((5 + ex, 2 + ez), (next.x, next.z));
                }
            }
        }
    }
}
