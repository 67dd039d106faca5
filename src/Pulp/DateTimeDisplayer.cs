using UnityEngine;
using System;

namespace Pulp
{
	/// <summary>
	/// Only there to close the generic arguments for DateTime? values.
	/// </summary>
	[DisallowMultipleComponent]
	public class DateTimeDisplayer : ItemDisplayer<DateTime?,NullableDateTimeEvent>
	{
		//nothing, just a subclass which doesn't need the verbose syntax
	}
	
	public abstract class DateTimePropertyDisplayer : PropertyDisplayer<DateTime?,NullableDateTimeEvent,DateTimeDisplayer>
	{
		//nothing, just a subclass which doesn't need the verbose syntax
	}
}
