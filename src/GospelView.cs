/*
 * Shows a gospel entry one page at a time using three recycled text fields. The newest page types
 * out at the anchor, and older pages are pushed upward, shrunk and faded. The field for page n is
 * always textFields[n % 3]. NextPage and OnPrevComplete assign that field as textFieldPrime, page
 * n-1 as textField2 and page n-2 as textField3; the shared tween animates the latter two. Update
 * handles arrow and Return keys, applies deferred first-page text and switches to a compact layout
 * based on the view's width every frame. Buttons are refreshed after each page change and when a
 * typewriter finishes.
 */
using UnityEngine;
using MonsterLove;
using MonsterLove.Collections;
using System.Collections.Generic;
using Utils.UI;
using Views.Gospel;
using TMPro;
using UnityEngine.UI;

public class GospelView : MonoBehaviour
{
	public GospelPModel gospelPModel;
	public SettingsPModel settingsPModel;
	public GospelConfig config;
	public FontSizeConfigDB fontSizeDB;

	public GospelTextField textField;
	public TextMeshProUGUI textFieldChapter;
	public RectTransform textFieldAnchor;
	public GospelNextButton btnNextLvl;
	public CadenceButton btnNext;
	public CadenceButton btnPrev;
	public CadenceButton btnClose;
	public PointerTrigger bgTrigger;
	public PointerTrigger paintTrigger;
	public GospelBg bgView;
	public LayoutElement rightPanel;
	public GameObject catImage;

	GospelEntry currentEntry;
	int index;
	bool hasScrolled;

	/// <summary>
	/// It holds the scene field plus the two clones made in Awake, three in all. The modulo-3
	/// indexing depends on that count.
	/// </summary>
	List<GospelTextField> textFields = new List<GospelTextField>(4);

	GospelTextField textFieldPrime;
	GospelTextField textField2;
	GospelTextField textField3;

	public TweenInstance textTween;

	bool dirty;

	float rightPanelPreferredWidth;

	void Awake()
	{
		// The designed width is kept so SetCompact can restore it after setting it to -1.
		rightPanelPreferredWidth = rightPanel.preferredWidth;

		fontSizeDB.GetLocalisedConfig();

		textField.text = string.Empty;
		textField.transform.position = textFieldAnchor.position;
		textFields.Add(textField);

		var prefab = textField;

		for (var i = 0; i < 2; i++)
		{
			var instance = Instantiate(prefab, textField.transform.parent, false);
			instance.text = string.Empty;
			instance.name = string.Format("Speech_{0} (Cloned)", (i + 1));
			instance.index = (i + 1);
			textFields.Add(instance);
		}

		for (var i = 0; i < textFields.Count; i++)
		{
			textFields[i].TypewriterCompleted += OnTypeWriterCompleted;
		}

		// For t from 0 to 1, textField2 moves from the anchor up one offset, scales from 1 to
		// config.scale and fades from startColor to endColor. textField3 moves from one offset to
		// two and shrinks further; with scale 0.8 it goes from 0.8 to 0.6. Both positions are set
		// again from the anchor every update, so offsets do not pile up. PrevPage plays the same
		// mapping backwards.
		textTween.Updated += (float t) =>
		{
			textField2.color = Color.Lerp(config.startColor, config.endColor, config.easeScale.Evaluate(t));
			textField2.transform.position = textFieldAnchor.position;

			var p0 = textField2.RectTransform.anchoredPosition;
			var p1 = p0 + (Vector2.up * config.GetOffset());
			textField2.RectTransform.anchoredPosition = Vector2.Lerp(p0, p1, config.easePos.Evaluate(t));
			textField2.transform.localScale = Vector3.one * Mathf.Lerp(1, config.scale, config.easeScale.Evaluate(t));

			if (textField3 != null && textField3.gameObject.activeSelf)
			{
				var p2 = p1 + (Vector2.up * config.GetOffset());
				textField3.RectTransform.anchoredPosition = Vector2.Lerp(p1, p2, config.easePos.Evaluate(t));
				textField3.transform.localScale = Vector3.one * Mathf.Lerp(config.scale, 1 - (1 - config.scale) * 2, t);
				textField3.color = Color.Lerp(config.endColor, config.endEndColor, config.easeScale.Evaluate(t));
			}
		};

		btnNext.Triggered += OnNextClicked;
		btnNextLvl.Triggered += OnNextLevelClicked;
		btnPrev.Triggered += OnPrevClicked;
		btnClose.Triggered += OnCloseTriggered;
		bgTrigger.Triggered += OnBgTriggered;
		paintTrigger.Triggered += OnBgTriggered;
		btnNextLvl.gameObject.SetActive(false);

		gospelPModel.entry.Bind(OnEntryChanged);
		gospelPModel.visible.Bind(OnVisibleChanged);
		settingsPModel.lang.Bind(OnLanguageChagned);
	}

	void OnLanguageChagned(string lang)
	{
		var config = fontSizeDB.GetLocalisedConfig();

		for (var i = 0; i < textFields.Count; i++)
		{
			textFields[i].SetSize(config);
		}

		btnNextLvl.SetSize(config);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			PrevPage();
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			NextPage();
		}
		if (Input.GetKeyDown(KeyCode.Return))
		{
			NextPage();
		}

		if (dirty)
		{
			SetTextPrime();
			dirty = false;
		}

		var isCompact = GetComponent<RectTransform>().rect.size.x < config.compactSizeThres;
		SetCompact(isCompact);
	}

	void OnVisibleChanged(bool isVisible)
	{
		gameObject.SetActive(isVisible);

		// An entry can arrive while the view is inactive, and then no page is started. Replaying
		// it when the view is shown restarts from page 0.
		if(isVisible && currentEntry.IsValid())
		{
			OnEntryChanged(currentEntry);
		}
	}

	void OnEntryChanged(GospelEntry entry)
	{
		currentEntry = entry;
		// -1 means no page is shown yet, so the first NextPage advances to page 0.
		index = -1;
		hasScrolled = false;

		for(var i = 0; i < textFields.Count; i++)
		{
			textFields[i].text = string.Empty;
			textFields[i].gameObject.SetActive(false);
		}

		if(currentEntry.IsValid())
		{
			bgView.ApplyColor(currentEntry.world);
			textFieldChapter.text = string.Format("{0}-{1}", entry.world, entry.level);

			if(this.gameObject.activeInHierarchy)
				NextPage();
		}
	}

	void PrevPage()
	{
		if(index <= 0)
			return;
		
		if (textFieldPrime != null)
			textFieldPrime.gameObject.SetActive(false);

		// The handler is removed before it is added, so repeated presses leave a single
		// subscription. index only changes once the reverse tween ends.
		textTween.Play(true);

		textTween.CompletedReverse -= OnPrevComplete;
		textTween.CompletedReverse += OnPrevComplete;
	}

	void OnPrevComplete()
	{
		index--;
		RefreshButtons();

		if(index < 0)
			return;

		// C# remainders keep the sign, so (index - 1) % 3 is -1 at index 0 and gives null. For
		// example, going back from page 3 to 2 gives prime fields[2], textField2 fields[1] and
		// textField3 fields[0]. fields[0] now holds page 0 and is placed two offsets up.
		var i = index % 3;
		var i1 = (index - 1) % 3;
		var i2 = (index - 2) % 3;

		textFieldPrime = textFields[i];
		textField2 = i1 >= 0 ? textFields[i1] : null;
		textField3 = i2 >= 0 ? textFields[i2] : null;

		if (textField3 != null)
		{
			textField3.transform.position = textFieldAnchor.position;
			var p0 = textField3.RectTransform.anchoredPosition;
			p0 += Vector2.up * config.GetOffset() * 2;
			textField3.RectTransform.anchoredPosition = p0;
			textField3.transform.localScale = Vector3.one * (1 - (1 - config.scale) * 2);
			textField3.color = config.endEndColor;
			textField3.SetTextSilently(currentEntry.GetText(index - 2));
			textField3.gameObject.SetActive(true);
		}
	}

	void NextPage()
	{
		if (!currentEntry.IsValid())
			return;

		// On the last page, Next does not advance. It finishes the current typewriter animation at
		// once.
		if (!currentEntry.HasNext(index))
		{
			if (textFieldPrime != null)
				textFieldPrime.SkipAnim();

			return;
		}

		index++;

		// hasScrolled becomes true on reaching the third page and is not cleared until the entry
		// changes. It controls whether the Prev button appears.
		if(index > 1)
			hasScrolled = true;

		switch (index) {
			case 0:
				textFieldPrime = textFields[0];
				textField2 = null;
				textField3 = null;
				break;
			case 1:
				textFieldPrime = textFields[1];
				textField2 = textFields[0];
				textField3 = null;
				break;
			case 2:
				textFieldPrime = textFields[2];
				textField2 = textFields[1];
				textField3 = textFields[0];
				break;
			default:

				if(index > 2)
				{
					// The fields rotate. At index 4, prime is fields[1], textField2 is fields[0]
					// and textField3 is fields[2], which is reused from page 2.
					textFieldPrime = textFields[index % 3];
					textField2 = textFields[(index - 1) % 3];
					textField3 = textFields[(index - 2) % 3];
				}

				break;
		}

		if (textField2 != null)
		{
			// The outgoing page is completed before it moves up, so its full text is shown while
			// it shrinks.
			textField2.SkipAnim();
		}

		textFieldPrime.transform.position = textFieldAnchor.position;
		textFieldPrime.transform.localScale = Vector3.one;
		textFieldPrime.color = config.startColor;
		textFieldPrime.gameObject.SetActive(true);

		textFieldPrime.Reset();

		if (index > 0)
		{
			textTween.Play();
			// The new text starts part-way through the tween, at duration × tDelay seconds. For
			// example, 0.5 × 0.6 gives 0.3 s. Page 0 has no tween, so its text is left to the next
			// Update through dirty.
			MonsterTween.SetTimeout(SetTextPrime, textTween.duration * config.tDelay);
		}
		else {
			dirty = true;
		}

		RefreshButtons();
	}

	void SetTextPrime()
	{
		textFieldPrime.transform.position = textFieldAnchor.position;
		textFieldPrime.SetLocTerm(currentEntry.GetLocTerm(index));
	}

	void RefreshButtons()
	{
		// Prev is hidden until the third page has been reached. After that it stays visible and is
		// only disabled on page 0.
		if (index > 0 && hasScrolled)
			{
				btnPrev.gameObject.SetActive(true);
				btnPrev.GetComponent<Button>().interactable = true;
			}
			else if(hasScrolled) {
				
				btnPrev.GetComponent<Button>().interactable = false;
			} else {
				btnPrev.gameObject.SetActive(false);
			}

		// On the last page Next stays while the typewriter runs. OnTypeWriterCompleted calls this
		// again, and Next is then replaced by the next-level button.
		if (index == currentEntry.items.Length - 1)
		{
			if (textFieldPrime.IsAnimating)
			{
				btnNext.gameObject.SetActive(true);
			}
			else {
				btnNext.gameObject.SetActive(false);
				btnNextLvl.gameObject.SetActive(true);
			}
		} else {
			btnNext.gameObject.SetActive(true);
			btnNextLvl.gameObject.SetActive(false);
		}
	}

	void OnTypeWriterCompleted(int index)
	{
		RefreshButtons();
	}

	void OnCloseTriggered(CadenceButton btn)
	{
		gospelPModel.SetVisible(false);
	}

	void OnPrevClicked(CadenceButton btn)
	{
		PrevPage();
	}

	void OnBgTriggered()
	{
		NextPage();
	}

	void OnNextClicked(CadenceButton btn)
	{
		NextPage();
	}

	void OnNextLevelClicked()
	{
		gospelPModel.NextLevel();
	}

	void SetCompact(bool isCompact)
	{
		var rect = btnClose.GetComponent<RectTransform>();

		if(isCompact)
		{			
			// A LayoutElement preferred width of -1 is treated as unset, so the right panel no
			// longer asks for its designed width. The close button moves to the compact padding
			// and the cat image is hidden.
			rightPanel.preferredWidth = -1;
			var p = rect.anchoredPosition;
			p.y = config.compactCloseButtonPadding;
			rect.anchoredPosition = p;
			catImage.SetActive(false);
		} else {
			rightPanel.preferredWidth = rightPanelPreferredWidth;
			var p = rect.anchoredPosition;
			p.y = 0;
			rect.anchoredPosition = p;
			catImage.SetActive(true);
		}
	}
}
