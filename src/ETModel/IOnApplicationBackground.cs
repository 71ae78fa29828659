/*
 * Internal interface, having no access modifier, with one parameterless OnApplicationBackground
 * method.
 */
namespace ETModel
{
	interface IOnApplicationBackground
	{
		void OnApplicationBackground();
	}
}
