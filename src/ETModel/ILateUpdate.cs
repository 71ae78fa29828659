/*
 * Interface with one parameterless LateUpdate method for implementing types.
 */
namespace ETModel
{
	public interface ILateUpdate
	{
		void LateUpdate();
	}
}
