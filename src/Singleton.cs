/*
 * ScriptOrder is an attribute that only stores an order number. Singleton<T> gives a MonoBehaviour
 * subclass a lazily resolved static Instance: it adopts the one scene copy if exactly one exists,
 * destroys every copy if several exist, and creates a fresh GameObject otherwise.
 */
using UnityEngine;

public class ScriptOrder : System.Attribute
{
	public int order;
	public ScriptOrder(int order)
	{
		this.order = order;
	}
}

public class Singleton<T>: MonoBehaviour where T: Singleton<T>
{
	private static T instance;

	protected virtual void OnDestroy()
	{
		// Clearing on destroy makes the next Instance access search or create again.
		instance = null;
	}

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				// Check for any currently existing instances (in a scene, for example)
				var objs = FindObjectsOfType(typeof(T)) as T[];
				if (objs.Length > 0)
				{
					if (objs.Length == 1)
					{
						instance = objs[0];
                        // The adopted object is renamed to the type name, like a created one.
                        instance.gameObject.name = typeof(T).Name;
                        return instance;
						// keep this instance
					} else
					{
						Debug.LogError("Class " + typeof(T).Name + " exists multiple times in violation of singleton pattern. Destroying all copies");
						foreach (T obj in objs)
						{
							// Destroy runs later in the frame, so a new instance is created while
							// the old copies are still around.
							GameObject.Destroy(obj.gameObject);
						}
					}
				}

				// Otherwise, create a new instance
				GameObject go = new GameObject(typeof(T).Name, typeof(T));
				instance = go.GetComponent<T>();
			}

			return instance;
		}
		set {
			// Lets code register an instance directly, skipping the search.
			instance = value;
		}
	}
}
