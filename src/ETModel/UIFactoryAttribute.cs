/*
 * Attribute for classes only, carrying one read-only string set by its constructor.
 */
using System;

namespace ETModel
{
	[AttributeUsage(AttributeTargets.Class)]
	public class UIFactoryAttribute: BaseAttribute
	{
		public string Type { get; }

		public UIFactoryAttribute(string type)
		{
			this.Type = type;
		}
	}
}
