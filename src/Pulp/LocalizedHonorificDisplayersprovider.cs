/*
 * Obsolete abstract provider of LocalizedHonorificDisplayer instances.
 */
using System;

namespace Pulp
{
	[Obsolete]
	public abstract class LocalizedHonorificDisplayersprovider : ItemDisplayersProvider<LocalizedHonorific, LocalizedHonorificEvent, LocalizedHonorificDisplayer>
	{
		
	}
}
