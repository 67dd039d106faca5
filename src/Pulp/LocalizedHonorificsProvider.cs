/*
 * Obsolete abstract source of LocalizedHonorific items.
 */
using System;
using UnityEngine;

namespace Pulp
{
	[Obsolete]
	public abstract class LocalizedHonorificsProvider : ItemsProvider<LocalizedHonorific>
	{
	}
}
