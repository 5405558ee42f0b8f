// Stand-in for I2 Localization's Localize component (plug-in I2.Loc): shows its term's translation in the text on its object.
using TMPro;
using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// Writes the translation of its term into the TextMeshPro text of its GameObject when enabled,
	/// when the term is set and when the language changes. A term with no translation leaves the
	/// text as it is.
	/// </summary>
	public class Localize : MonoBehaviour
	{
		public string mTerm = string.Empty;

		public string Term
		{
			get { return mTerm; }
			set { SetTerm(value); }
		}

		/// <summary>An empty term keeps the current one; the text is refreshed either way.</summary>
		public void SetTerm(string primary)
		{
			if (!string.IsNullOrEmpty(primary)) mTerm = primary;
			OnLocalize(true);
		}

		public void OnLocalize(bool Force = false)
		{
			if (!Force && (!enabled || !gameObject.activeInHierarchy)) return;
			if (string.IsNullOrEmpty(mTerm)) return;
			string translation = LocalizationManager.GetTranslation(mTerm);
			if (translation == null) return;
			var ugui = GetComponent<TextMeshProUGUI>();
			if (ugui != null)
			{
				ugui.text = translation;
				return;
			}
			var world = GetComponent<TextMeshPro>();
			if (world != null) world.text = translation;
		}

		void OnEnable()
		{
			LocalizationManager.Register(this);
			OnLocalize();
		}

		void OnDisable()
		{
			LocalizationManager.Unregister(this);
		}
	}
}
