// Stand-in for Unity Behavior's blackboard, event channels, agent and attributes (package Unity.Behavior). Inert: values are only stored.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Behavior
{
	[Serializable]
	public abstract class BlackboardVariable
	{
	}

	/// <summary>A typed value a node reads from the graph's blackboard.</summary>
	[Serializable]
	public class BlackboardVariable<DataType> : BlackboardVariable
	{
		[SerializeField] DataType m_Value;

		public BlackboardVariable()
		{
		}

		public DataType Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}
	}

	/// <summary>Base of the event channel assets.</summary>
	public abstract class EventChannelBase : ScriptableObject
	{
	}

	/// <summary>An event channel carrying one value.</summary>
	public abstract class EventChannel<T> : EventChannelBase
	{
	}

	/// <summary>The component that runs a behaviour graph on its GameObject; here it keeps the variables set on it.</summary>
	public class BehaviorGraphAgent : MonoBehaviour
	{
		readonly Dictionary<string, object> variables = new Dictionary<string, object>();

		public bool SetVariableValue<TValue>(string variableName, TValue value)
		{
			variables[variableName] = value;
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class NodeDescriptionAttribute : Attribute
	{
		public NodeDescriptionAttribute(string name = "", string story = "", string category = "", string id = "")
		{
			Name = name;
			Story = story;
			Category = category;
			Id = id;
		}

		public string Name { get; }
		public string Story { get; }
		public string Category { get; }
		public string Id { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class EventChannelDescriptionAttribute : Attribute
	{
		public EventChannelDescriptionAttribute(string name = "", string message = "", string category = "", string id = "")
		{
			Name = name;
			Message = message;
			Category = category;
			Id = id;
		}

		public string Name { get; }
		public string Message { get; }
		public string Category { get; }
		public string Id { get; }
	}
}
