/*
 * Interface with one parameterless FixedUpdate method for implementing types.
 */
namespace ETModel
{
	public interface IFixedUpdate
	{
		void FixedUpdate();
	}
}
