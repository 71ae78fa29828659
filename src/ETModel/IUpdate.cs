/*
 * Interface with one parameterless Update method for implementing types.
 */
namespace ETModel
{
	public interface IUpdate
	{
		void Update();
	}
}
