/*
 * One serializable entry linking a string key to a Unity object and its type tag.
 */
using System;
using UnityEngine;

namespace ETModel
{
	[Serializable]
	public class MonoReferenceData
	{
		public MonoReferenceType type;
		
		public string key;

		public UnityEngine.Object obj;
	}
}
