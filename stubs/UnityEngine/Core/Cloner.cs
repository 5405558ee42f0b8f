// Stand-in for Unity's Instantiate (engine): clones a hierarchy with its field values, remapping references inside it, then wakes the clone.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position = null, Quaternion? rotation = null)
		{
			if(original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if(original is GameObject || original is Component)
			{
				var sourceGo = original as GameObject ?? ((Component)original).gameObject;
				var map = new Dictionary<Object, Object>();
				var root = CloneTree(sourceGo, map);
				foreach(var pair in map.ToArray())
				{
					if(pair.Key is Component from && !(from is Transform && from.GetType() == typeof(Transform))) SerializedFields.CopyFields(from, pair.Value, map);
				}
				root.name = sourceGo.name + "(Clone)";
				var t = root.transform;
				if(parent != null) t.SetParent(parent, worldStays);
				if(position.HasValue) t.position = position.Value;
				if(rotation.HasValue) t.rotation = rotation.Value;
				if(sourceGo.activeSelf) root.SetActive(true);
				return original is GameObject ? root : map[original];
			}
			var type = original.GetType();
			Object clone = type.IsSubclassOf(typeof(ScriptableObject)) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
			SerializedFields.CopyFields(original, clone, new Dictionary<Object, Object>());
			clone.name = original.name + "(Clone)";
			return clone;
		}

		// Builds the copy inactive (so nothing wakes before its fields are set); the caller activates it.
		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.activeSelfFlag = false;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			var st = source.transform;
			if(st.GetType() != typeof(Transform)) go.ReplaceTransform((Transform)Activator.CreateInstance(st.GetType(), true));
			go.transform.localPosition = st.localPosition;
			go.transform.localRotation = st.localRotation;
			go.transform.localScale = st.localScale;
			map[st] = go.transform;
			if(st.GetType() != typeof(Transform)) SerializedFields.CopyFields(st, go.transform, map);
			foreach(var c in source.components)
			{
				if(c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				if(c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach(var child in st.children.ToArray())
			{
				var childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParent(go.transform, false);
				childCopy.activeSelfFlag = child.gameObject.activeSelf;
			}
			foreach(var c in go.components)
			{
				if(!(c is Transform)) Engine.ComponentAdded(c);
			}
			return go;
		}
	}
}
