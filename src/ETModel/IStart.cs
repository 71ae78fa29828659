/*
 * Interface with one parameterless Start method for implementing types.
 */
namespace ETModel
{
	public interface IStart
	{
		void Start();
	}
}
