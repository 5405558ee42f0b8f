/*
 * Numeric JSON node tags from 1 to 7; the default value 0 matches none of them.
 */
using System;

namespace I2.Loc.SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}
	

}
