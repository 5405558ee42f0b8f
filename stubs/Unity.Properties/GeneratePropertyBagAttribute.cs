// Stand-in for Unity.Properties' GeneratePropertyBagAttribute (package Unity.Properties): marks a type for property-bag generation. Inert.
using System;

namespace Unity.Properties
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class GeneratePropertyBagAttribute : Attribute
	{
	}
}
