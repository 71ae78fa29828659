/*
 * Internal interface whose only method returns a non-generic IEqualityComparer instance.
 */
using System.Collections;

namespace ETModel
{
	internal interface IWellKnownStringEqualityComparer
	{
		IEqualityComparer GetRandomizedEqualityComparer();
	}
}
