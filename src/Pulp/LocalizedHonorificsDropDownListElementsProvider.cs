/*
 * Obsolete abstract provider of drop-down elements for localized honorifics.
 */
using System;

namespace Pulp
{
	[Obsolete]
	public abstract class LocalizedHonorificsDropDownListElementsProvider : ItemDisplayersProvider<LocalizedHonorific, LocalizedHonorificEvent, LocalizedHonorificsDropDownListElement>
	{
		
	}
}
