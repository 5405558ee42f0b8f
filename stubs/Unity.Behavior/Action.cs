// Stand-in for Unity Behavior's node base classes (package Unity.Behavior): Status, Node, Action. Inert: no graph runs them.
using UnityEngine;

namespace Unity.Behavior
{
	public enum Status
	{
		Uninitialized,
		Running,
		Success,
		Failure
	}

	/// <summary>A behaviour graph node: started, updated while Running, then ended.</summary>
	[System.Serializable]
	public abstract class Node
	{
		protected virtual Status OnStart()
		{
			return Status.Success;
		}

		protected virtual Status OnUpdate()
		{
			return Status.Success;
		}

		protected virtual void OnEnd()
		{
		}

		/// <summary>Reports why the node failed.</summary>
		protected void LogFailure(string message, bool isError = false)
		{
			string text = GetType().Name + ": " + message;
			if (isError) Debug.LogError(text);
			else Debug.LogWarning(text);
		}
	}

	/// <summary>A leaf node that does something.</summary>
	[System.Serializable]
	public abstract class Action : Node
	{
	}
}
