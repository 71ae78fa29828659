using UnityEngine;

namespace ETModel
{
    public static class PathHelper
    {
        public static string AppHotfixResPath
        {
	        get
	        {
				string projectPath = Application.productName;
				// Resolves to persistentDataPath/PC/<productName>/ with a trailing slash, so
				// callers append file names directly.
				return Application.persistentDataPath + "/PC/" + projectPath + "/";
	        }
        }
        public static string AppResPath4Web
        {
	        get
	        {
	        	return "file://" + Application.streamingAssetsPath + "/";
	        }
        }
    }
}
