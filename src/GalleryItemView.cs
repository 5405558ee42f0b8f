/*
 * Binds one gallery card's labels and image to its GalleryItemPModel, and turns a click on the
 * image into PlayItem.
 */
using UnityEngine;
using UnityEngine.UI;
using Views;
using TMPro;

public class GalleryItemView : MonoBehaviour
{
    public GalleryItemPModel viewModel;
	public FallbackLabel title;
	public FallbackLabel subtitle;
	public TextMeshProUGUI votes;
	public RawImage rawImage;
	public Button imgBtn;
	public Texture defaultImage;

	/// <summary>
	/// The model is assigned in the inspector rather than looked up.
	/// </summary>
	private void Awake()
	{
		imgBtn.onClick.AddListener(OnPlayTriggered);
		viewModel.title.Bind(OnTitleChanged);
		viewModel.username.Bind(OnUsernameChanged);
		viewModel.image.Bind(OnImageChanged);
        viewModel.voteLabel.Bind(OnVoteLabelChanged);
    }

	private void OnTitleChanged(string text)
	{
		title.Text = text;
	}

	private void OnUsernameChanged(string text)
	{
		subtitle.Text = text;
	}

	private void OnVoteLabelChanged(string text)
	{
		votes.text = text;
	}

	/// <summary>
	/// The model's image starts as null, so defaultImage shows until a preview texture is set.
	/// </summary>
	private void OnImageChanged(Texture2D texture)
	{
		if (texture != null)
		{
			rawImage.texture = texture;
		}
		else
		{
			rawImage.texture = defaultImage;
		}
	}

	private void OnPlayTriggered()
	{
		viewModel.PlayItem();
	}

}
