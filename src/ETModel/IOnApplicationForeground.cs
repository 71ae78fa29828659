/*
 * Internal interface, having no access modifier, with one parameterless OnApplicationForeground
 * method.
 */
namespace ETModel
{
	interface IOnApplicationForeground
	{
		void OnApplicationForeground();
	}
}
