/*
 * Holds one A* grid cell: its coordinates, whether it can be walked on, the path costs, and a
 * parent link for tracing a path back.
 */
namespace ETModel {
	public class AstarNode
	{
		public bool isWalkable = true;
		public int x;
		public int z;
		
		public float hCost;
		public float gCost;
		
		public float fCost => gCost + hCost;
		public AstarNode parentNode;

		/// <summary>
		/// Two nodes match when their x and z are equal; the costs, walkability and parent are
		/// ignored, and null never matches.
		/// </summary>
		public bool Compare(AstarNode node) {
			if (node == null) {
                return false;
            }
            if (node.x != x || node.z != z) {
                return false;
            }
            return true;
        }
    }
}
