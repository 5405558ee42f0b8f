using System.Collections.Generic;
using MonsterLove.Data;
using TMPro;
using UnityEngine;

/// <summary>
/// The gallery's result pane: one item card per result of GalleryPanePModel.items, spawned from
/// itemPrefab under content and handed its result through GalleryItemPModel.SetData, plus the
/// loading distractor and the empty or error text.
/// </summary>
public class GalleryPaneView : MonoBehaviour
{
	public GalleryPanePModel viewModel;
	public GalleryItemView itemPrefab;
	public Transform content;
	public GameObject distractor;
	public TextMeshProUGUI errorText;

	List<GalleryItemView> cards = new List<GalleryItemView>();
	bool dirty;

	void Awake()
	{
		viewModel.items.Bind(OnItemsChanged);
		viewModel.distractorVisible.Bind(OnDistractorVisibleChanged);
		viewModel.errorTextVisible.Bind(OnErrorVisibleChanged);
		viewModel.errorText.Bind(OnErrorTextChanged);
	}

	void OnEnable()
	{
		// Results that arrived while the gallery was closed are shown when it opens.
		if (dirty)
		{
			OnItemsChanged(viewModel.items);
		}
	}

	void OnItemsChanged(PropertyList<ShareQueryItemResultVO> items)
	{
		// Cards only look up their services once enabled, so they are filled while the pane is shown.
		if (!isActiveAndEnabled)
		{
			dirty = true;
			return;
		}
		dirty = false;

		for (int i = 0; i < items.Count; i++)
		{
			if (i >= cards.Count)
			{
				var card = Instantiate(itemPrefab, content, false);
				card.name = "Item" + i;
				cards.Add(card);
			}
			cards[i].gameObject.SetActive(true);
			cards[i].viewModel.SetData(items[i]);
		}

		for (int i = items.Count; i < cards.Count; i++)
		{
			cards[i].gameObject.SetActive(false);
		}
	}

	void OnDistractorVisibleChanged(bool isVisible)
	{
		distractor.SetActive(isVisible);
	}

	void OnErrorVisibleChanged(bool isVisible)
	{
		errorText.gameObject.SetActive(isVisible);
	}

	void OnErrorTextChanged(string text)
	{
		errorText.text = text;
	}
}
