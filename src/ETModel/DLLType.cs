/*
 * Two assembly kinds, Model and Hotfix, numbered 0 and 1 by default.
 */
namespace ETModel
{
	public enum DLLType
	{
		Model,
		Hotfix,
	}
}
