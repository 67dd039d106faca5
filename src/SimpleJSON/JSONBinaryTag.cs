/*
 * Binary JSON node tags numbered explicitly from 1, so zero matches no tag.
 */
using System;
namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Object = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
		LongValue = 8,
	}
}
