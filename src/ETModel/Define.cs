/*
 * Holds static settings: an editor flag fixed to false, platform name strings and two changeable
 * switches.
 */
using UnityEngine;
namespace ETModel
{
	public static class Define 
	{
		public static readonly bool IsEditor = false;
												
		/// <summary>
		/// 平台
		/// </summary>
		public static string AndroidPlatfrom = "android";
		public static string IOSPlatfrom = "ios";

		public static bool IsProps = true;
		public static bool IsAsync = true;
	}
}
