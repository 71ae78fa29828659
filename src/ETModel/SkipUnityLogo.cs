/*
 * Registers a static hook that Unity calls before the first scene loads, which starts AsyncSkip on
 * a thread-pool task.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Scripting;

namespace ETModel
{
    [Preserve]
    public class SkipUnityLogo 
    {
	    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void BeforeSplashScreen()
        {
            Task.Run(() =>AsyncSkip());
        }

	    private static void AsyncSkip()
		{
		}
    }
}
