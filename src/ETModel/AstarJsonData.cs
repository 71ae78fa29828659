using System.Collections.Generic;

namespace ETModel
{
	public class AstarNodeJsonData
	{
		public int width { get; set; }
		public int height { get; set; }

		public int SceneInfoSize { get; set; }
		public List<int> SceneInfos { get; set; }
	}

	/// <summary>
	/// Nodes is a jagged array, so each row may have its own length.
	/// </summary>
	public class AstarSceneData
	{
		public string SceneName { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public AstarNode[][] Nodes { get; set; }
	}

}
