/*
 * Internal interface, having no access modifier, with one parameterless OnApplicationQuit method.
 */
namespace ETModel
{
	interface IOnApplicationQuit
	{
		void OnApplicationQuit();
	}
}
