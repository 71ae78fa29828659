/*
 * Queues incoming SDK message strings in arrival order and announces each arrival with a
 * "SDK_MESSAGE" event. Listeners are expected to check the count, read the front with GetMessage,
 * then drop it with RemoveMessage.
 */
using System.Collections.Generic;
using System.Timers;
using UnityEngine;

namespace ETModel
{
	public class SDKMessageCallback : MonoBehaviour
	{
		public static SDKMessageCallback Instance {get;private set;}

		private List<string> externalMesgPool = new List<string>();

		public void Start() {
			// Instance stays null until Unity runs Start on this component.
			Instance = this;
		}

		public void OnSDKMessage(string msg)
		{
			Log.DebugBrown("Request OnSDKMessage");
			externalMesgPool.Add(msg);
			Game.EventManager.BroadcastEvent("SDK_MESSAGE");
		}

		public string GetMessage()
		{
			// Reads the oldest message without removing it; on an empty pool this throws
			// ArgumentOutOfRangeException.
			return externalMesgPool[0];
		}

		public void RemoveMessage()
		{
			externalMesgPool.RemoveAt(0);
		}

		public int GetExternalMesgPoolCount()
		{
			return externalMesgPool.Count;
		}
	}
}
