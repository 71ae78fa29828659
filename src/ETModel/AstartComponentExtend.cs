/*
 * Picks a walkable neighbouring cell to step onto when moving from one grid node toward another.
 * The sign of the x and z differences selects one of eight direction cases. Each case tries four
 * fixed neighbour cells through GetNode in a set order and returns the first one that is walkable.
 * If none of the four is walkable, or the two nodes share the same cell, the result is null.
 */
using UnityEngine;

namespace ETModel
{
    public static class AstartComponentExtend
    {
        /// <summary>
        /// Results depend only on the signs of the differences, not their sizes. Callers must check
        /// for null before using the returned node.
        /// </summary>
        public static AstarNode GetCanMoveAstarNode(this AstarComponent self, AstarNode lastNode, AstarNode targetNode) {
            int differentX = targetNode.x - lastNode.x;
            int differentZ = targetNode.z - lastNode.z;

            AstarNode retNode = null;

            // Case where x and z both grow. For example, last (5,5) and target (8,9) give
            // differences 3 and 4, so the order is (6,5), (5,6), (6,4), then (4,6).
            if (differentX > 0 && differentZ > 0) {
                retNode = self.GetNode(lastNode.x + 1, lastNode.z);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x, lastNode.z + 1);
                if (retNode.isWalkable) {  return retNode; }

                retNode = self.GetNode(lastNode.x + 1, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }

            retNode = self.GetNode(lastNode.x - 1, lastNode.z + 1);
                if (retNode.isWalkable) { return retNode; }
            }
            else if (differentX == 0 && differentZ > 0)
            {
                // Case where only z grows: the two forward diagonals are tried first, then the two
                // cells to the side.
                retNode = self.GetNode(lastNode.x + 1, lastNode.z + 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x - 1, lastNode.z + 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x + 1, lastNode.z);
                if (retNode.isWalkable) { return retNode; }

						retNode = self.GetNode(lastNode.x - 1, lastNode.z);
						if (retNode.isWalkable) {  return retNode; }
            }
            else if (differentX < 0 && differentZ > 0)
            {
						// Case where x falls and z grows: straight +z, then straight -x, then the
						// diagonals (x+1,z+1) and (x-1,z-1).
						retNode = self.GetNode(lastNode.x, lastNode.z + 1);
						if (retNode.isWalkable) {  return retNode; }

						retNode = self.GetNode(lastNode.x - 1, lastNode.z);
						if (retNode.isWalkable) {  return retNode; }

					retNode = self.GetNode(lastNode.x + 1, lastNode.z + 1);
						if (retNode.isWalkable) {  return retNode; }

						retNode = self.GetNode(lastNode.x - 1, lastNode.z - 1);
						if (retNode.isWalkable) {  return retNode; }
				}
            else if (differentX < 0 && differentZ == 0)
            {
                // Case where only x falls: the two diagonals on the -x side are tried first, then
                // the cells at z+1 and z-1.
                retNode = self.GetNode(lastNode.x - 1, lastNode.z + 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x - 1, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x, lastNode.z + 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }
            }
            else if (differentX < 0 && differentZ < 0)
            {
                // Case where both fall: straight -z, then straight -x, then the diagonals
                // (x+1,z-1) and (x-1,z+1).
                retNode = self.GetNode(lastNode.x, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x - 1, lastNode.z);
                if  (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x + 1, lastNode.z - 1);
                if  (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x - 1, lastNode.z + 1);
                if  (retNode.isWalkable) { return retNode; }
            }
            else if (differentX == 0 && differentZ < 0)
            {
                // Case where only z falls: the two diagonals on the -z side are tried first, then
                // the cells at x+1 and x-1.
                retNode = self.GetNode(lastNode.x - 1, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x + 1, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x + 1, lastNode.z);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x - 1, lastNode.z);
                if (retNode.isWalkable) { return retNode; }
            }
            else if (differentX > 0 && differentZ < 0)
            {
                // Case where x grows and z falls: straight +x, then straight -z, then the
                // diagonals (x+1,z+1) and (x-1,z-1).
                retNode = self.GetNode(lastNode.x + 1, lastNode.z);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x + 1, lastNode.z + 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x - 1, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }
            }
            else if (differentX > 0 && differentZ == 0)
            {
                // Case where only x grows: the two diagonals on the +x side are tried first, then
                // the cells at z+1 and z-1.
                retNode = self.GetNode(lastNode.x + 1, lastNode.z + 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x + 1, lastNode.z - 1);
                if (retNode.isWalkable) { return retNode; }

                retNode = self.GetNode(lastNode.x, lastNode.z + 1);
                if (retNode.isWalkable) { return retNode; }

						retNode = self.GetNode(lastNode.x, lastNode.z - 1);
						if (retNode.isWalkable) {  return retNode; }
				}

            // Reached when no candidate is walkable, or when both differences are zero, since no
            // case covers that.
            return null;
        }
    }
}
