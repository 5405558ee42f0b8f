// Stand-in for UnityEngine.UI's auto layout (UI package): LayoutElement, the horizontal/vertical/grid layout groups, ContentSizeFitter and LayoutRebuilder; children are placed from the top-left, with simple preferred sizes.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	/// <summary>Overrides the sizes a layout group reads for this object; -1 leaves a value alone.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		/// <summary>
		/// Unity's LayoutElement also has flexibleWidth, flexibleHeight and layoutPriority; none of
		/// them exist in this stub.
		/// </summary>
		public bool ignoreLayout { get; set; }
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	// The sizes the layout groups read: LayoutElement values first, then a nested group's or a text's own size, else the current size.
	internal static class LayoutSizes
	{
		internal static bool Ignored(RectTransform rt)
		{
			var le = rt.GetComponent<LayoutElement>();
			return le != null && le.isActiveAndEnabled && le.ignoreLayout;
		}

		internal static float Min(RectTransform rt, int axis)
		{
			var le = rt.GetComponent<LayoutElement>();
			if(le != null && le.isActiveAndEnabled)
			{
				float v = axis == 0 ? le.minWidth : le.minHeight;
				if(v >= 0f) return v;
			}
			// In Unity the minimum also comes from a nested group or a text. Here only a
			// LayoutElement gives one, so a MinSize ContentSizeFitter reads 0 without it.
			return 0f;
		}

		internal static float Preferred(RectTransform rt, int axis)
		{
			float min = Min(rt, axis);
			var le = rt.GetComponent<LayoutElement>();
			if(le != null && le.isActiveAndEnabled)
			{
				float v = axis == 0 ? le.preferredWidth : le.preferredHeight;
				if(v >= 0f) return Mathf.Max(min, v);
			}
			var group = rt.GetComponent<LayoutGroup>();
			if(group != null && group.isActiveAndEnabled) return Mathf.Max(min, group.PreferredSize(axis));
			var element = rt.GetComponent<ILayoutElement>();
			if(element != null && (!(element is Behaviour b) || b.isActiveAndEnabled)) return Mathf.Max(min, axis == 0 ? element.preferredWidth : element.preferredHeight);
			// With no layout source Unity gives 0, or the minimum if larger. Here the object's
			// current size is used instead.
			var r = rt.rect;
			return Mathf.Max(min, axis == 0 ? r.width : r.height);
		}

		internal static List<RectTransform> Children(RectTransform rt)
		{
			var list = new List<RectTransform>();
			for(int i = 0; i < rt.childCount; i++)
			{
				var c = rt.GetChild(i) as RectTransform;
				if(c != null && c.gameObject.activeSelf && !Ignored(c)) list.Add(c);
			}
			return list;
		}

		// Places child with its top-left corner at (x, y) below the parent's top-left corner, size w x h.
		internal static void Place(RectTransform child, float x, float y, float w, float h)
		{
			var topLeft = new Vector2(0f, 1f);
			if(child.anchorMin != topLeft) child.anchorMin = topLeft;
			if(child.anchorMax != topLeft) child.anchorMax = topLeft;
			var size = new Vector2(w, h);
			if(child.sizeDelta != size) child.sizeDelta = size;
			var pivot = child.pivot;
			var pos = new Vector2(x + pivot.x * w, -y - (1f - pivot.y) * h);
			if(child.anchoredPosition != pos) child.anchoredPosition = pos;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutController
	{
		RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value ?? new RectOffset(); } }
		protected RectTransform rectTransform { get { return transform as RectTransform; } }

		internal abstract float PreferredSize(int axis);
		protected abstract void Arrange();

		public virtual void SetLayoutHorizontal() { Arrange(); }
		public virtual void SetLayoutVertical() { Arrange(); }

		// Unity lays out dirty groups before drawing; here every active group lays out once a frame.
		protected virtual void LateUpdate() { Arrange(); }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;
		public bool childControlWidth { get; set; } = true;
		public bool childControlHeight { get; set; } = true;

		protected abstract int MainAxis { get; }

		float Pad(int axis) { return axis == 0 ? padding.horizontal : padding.vertical; }

		internal override float PreferredSize(int axis)
		{
			var children = LayoutSizes.Children(rectTransform);
			float total = 0f;
			foreach(var c in children)
			{
				float s = ChildSize(c, axis, 0f);
				total = axis == MainAxis ? total + s : Mathf.Max(total, s);
			}
			if(axis == MainAxis && children.Count > 1) total += spacing * (children.Count - 1);
			return total + Pad(axis);
		}

		float ChildSize(RectTransform c, int axis, float inner)
		{
			bool control = axis == 0 ? childControlWidth : childControlHeight;
			bool expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
			if(!control) return axis == 0 ? c.rect.width : c.rect.height;
			float pref = LayoutSizes.Preferred(c, axis);
			// Across the stacking direction a forced expansion fills the group.
			if(axis != MainAxis && expand && inner > pref) return inner;
			return pref;
		}

		protected override void Arrange()
		{
			var rt = rectTransform;
			if(rt == null) return;
			var children = LayoutSizes.Children(rt);
			if(children.Count == 0) return;
			var r = rt.rect;
			int main = MainAxis, cross = 1 - main;
			float innerMain = (main == 0 ? r.width : r.height) - Pad(main);
			float innerCross = (cross == 0 ? r.width : r.height) - Pad(cross);
			var sizes = new float[children.Count];
			float used = spacing * (children.Count - 1);
			for(int i = 0; i < children.Count; i++)
			{
				sizes[i] = ChildSize(children[i], main, 0f);
				used += sizes[i];
			}
			bool controlMain = main == 0 ? childControlWidth : childControlHeight;
			bool expandMain = main == 0 ? childForceExpandWidth : childForceExpandHeight;
			// When the preferred sizes do not fit, children keep them here and overflow the group.
			// Unity shrinks them towards their minimum sizes.
			if(controlMain && expandMain && used < innerMain)
			{
				float extra = (innerMain - used) / children.Count;
				for(int i = 0; i < sizes.Length; i++) sizes[i] += extra;
			}
			float pos = main == 0 ? padding.left : padding.top;
			float crossStart = cross == 0 ? padding.left : padding.top;
			for(int i = 0; i < children.Count; i++)
			{
				float crossSize = ChildSize(children[i], cross, innerCross);
				if(main == 0) LayoutSizes.Place(children[i], pos, crossStart, sizes[i], crossSize);
				else LayoutSizes.Place(children[i], crossStart, pos, crossSize, sizes[i]);
				pos += sizes[i] + spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override int MainAxis { get { return 0; } }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override int MainAxis { get { return 1; } }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		int m_ConstraintCount = 2;

		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; } = Vector2.zero;
		public Corner startCorner { get; set; } = Corner.UpperLeft;
		public Axis startAxis { get; set; } = Axis.Horizontal;
		public Constraint constraint { get; set; } = Constraint.Flexible;
		public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

		void Count(int n, out int columns, out int rows)
		{
			if(constraint == Constraint.FixedColumnCount)
			{
				columns = m_ConstraintCount;
				rows = Mathf.Max(1, Mathf.CeilToInt(n / (float)columns));
			}
			else if(constraint == Constraint.FixedRowCount)
			{
				rows = m_ConstraintCount;
				columns = Mathf.Max(1, Mathf.CeilToInt(n / (float)rows));
			}
			else
			{
				// As many columns as fit the current width.
				float width = rectTransform.rect.width - padding.horizontal;
				columns = Mathf.Max(1, Mathf.FloorToInt((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
				rows = Mathf.Max(1, Mathf.CeilToInt(n / (float)columns));
			}
		}

		internal override float PreferredSize(int axis)
		{
			int n = LayoutSizes.Children(rectTransform).Count;
			Count(n, out int columns, out int rows);
			// In Flexible mode, Unity's preferred width uses the ceiling of the square root of the
			// child count as the column count, not the columns that fit the current width.
			if(axis == 0) return padding.horizontal + columns * cellSize.x + (columns - 1) * spacing.x;
			return padding.vertical + rows * cellSize.y + (rows - 1) * spacing.y;
		}

		protected override void Arrange()
		{
			var rt = rectTransform;
			if(rt == null) return;
			var children = LayoutSizes.Children(rt);
			if(children.Count == 0) return;
			Count(children.Count, out int columns, out int rows);
			var r = rt.rect;
			for(int i = 0; i < children.Count; i++)
			{
				int col, row;
				if(startAxis == Axis.Horizontal) { col = i % columns; row = i / columns; }
				else { row = i % rows; col = i / rows; }
				if(startCorner == Corner.UpperRight || startCorner == Corner.LowerRight) col = columns - 1 - col;
				if(startCorner == Corner.LowerLeft || startCorner == Corner.LowerRight) row = rows - 1 - row;
				float x = padding.left + col * (cellSize.x + spacing.x);
				float y = padding.top + row * (cellSize.y + spacing.y);
				LayoutSizes.Place(children[i], x, y, cellSize.x, cellSize.y);
			}
		}
	}

	/// <summary>Resizes its own RectTransform to its layout group's (or text's) preferred or minimum size.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour, ILayoutController
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		public FitMode horizontalFit { get; set; } = FitMode.Unconstrained;
		public FitMode verticalFit { get; set; } = FitMode.Unconstrained;

		void Fit(int axis)
		{
			var rt = transform as RectTransform;
			var mode = axis == 0 ? horizontalFit : verticalFit;
			if(rt == null || mode == FitMode.Unconstrained) return;
			float size = mode == FitMode.MinSize ? LayoutSizes.Min(rt, axis) : LayoutSizes.Preferred(rt, axis);
			var current = axis == 0 ? rt.rect.width : rt.rect.height;
			if(!Mathf.Approximately(current, size)) rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		public virtual void SetLayoutHorizontal() { Fit(0); }
		public virtual void SetLayoutVertical() { Fit(1); }

		protected virtual void LateUpdate()
		{
			Fit(0);
			Fit(1);
		}
	}

	public static class LayoutRebuilder
	{
		/// <summary>Lays out layoutRoot and everything below it now: fitters size, then groups place, top down.</summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if(layoutRoot == null || !layoutRoot.gameObject.activeInHierarchy) return;
			foreach(var fitter in layoutRoot.GetComponents<ContentSizeFitter>())
			{
				if(!fitter.isActiveAndEnabled) continue;
				fitter.SetLayoutHorizontal();
				fitter.SetLayoutVertical();
			}
			foreach(var group in layoutRoot.GetComponents<LayoutGroup>())
			{
				if(!group.isActiveAndEnabled) continue;
				group.SetLayoutHorizontal();
				group.SetLayoutVertical();
			}
			for(int i = 0; i < layoutRoot.childCount; i++)
			{
				var child = layoutRoot.GetChild(i) as RectTransform;
				if(child != null) ForceRebuildLayoutImmediate(child);
			}
		}
	}
}
