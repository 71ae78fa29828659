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
				string appPath = Application.streamingAssetsPath;
				string location = Application.persistentDataPath + "/PC/" + projectPath + "/";
	            return location;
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
