/*
 * Connects the upload form's widgets to UploadFormPModel in both directions. Awake finds the model
 * and collects every UploadFormPage, including inactive ones. It then routes field edits and
 * button clicks to the model and binds each model property to a handler that copies the value into
 * a widget. The model's state picks which pages are active, and its visible flag switches the
 * whole form on or off.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The workshop upload form: mirrors UploadFormPModel (preview, title, description, submit label,
/// result) and shows the UploadFormPage whose targetState is the model's state. The fields and
/// buttons call the model's SetTitle, SetDescription, Publish and AcceptAndRestart.
/// </summary>
public class UploadFormView : MonoBehaviour
{
	public RawImage preview;
	public InputField titleField;
	public InputField descriptionField;
	public Button submitButton;
	public TextMeshProUGUI submitLabel;
	public TextMeshProUGUI resultText;
	public Button acceptButton;
	public Button closeButton;

	UploadFormPModel viewModel;
	List<UploadFormPage> pages = new List<UploadFormPage>();

	void Awake()
	{
		viewModel = Main.GetView<UploadFormPModel>();
		// Passing true also collects pages that start inactive, so state changes can show them.
		GetComponentsInChildren(true, pages);

		titleField.onEndEdit.AddListener(viewModel.SetTitle);
		descriptionField.onEndEdit.AddListener(viewModel.SetDescription);
		submitButton.onClick.AddListener(viewModel.Publish);
		acceptButton.onClick.AddListener(viewModel.AcceptAndRestart);
		closeButton.onClick.AddListener(OnCloseTriggered);

		viewModel.imagePreview.Bind(OnPreviewChanged);
		viewModel.title.Bind(OnTitleChanged);
		viewModel.description.Bind(OnDescriptionChanged);
		viewModel.submitLabel.Bind(OnSubmitLabelChanged);
		viewModel.result.Bind(OnResultChanged);
		// Bound only after the pages are collected, so the first state change finds them all.
		viewModel.state.Bind(OnStateChanged);
		viewModel.visible.Bind(OnVisibleChanged);
	}

	void OnVisibleChanged(bool isVisible)
	{
		// The form deactivates itself. Its bindings, made in Awake, stay in place while it is
		// hidden.
		gameObject.SetActive(isVisible);
	}

	void OnPreviewChanged(Texture2D texture)
	{
		preview.texture = texture;
	}

	void OnTitleChanged(string text)
	{
		titleField.text = text;
	}

	void OnDescriptionChanged(string text)
	{
		descriptionField.text = text;
	}

	void OnSubmitLabelChanged(string text)
	{
		submitLabel.text = text;
	}

	void OnResultChanged(string text)
	{
		resultText.text = text;
	}

	void OnStateChanged(UploadFormPModel.States state)
	{
		for (int i = 0; i < pages.Count; i++)
		{
			// Every page whose targetState matches is shown, and all others are hidden. If no page
			// matches, none is shown.
			pages[i].gameObject.SetActive(pages[i].targetState == state);
		}
	}

	void OnCloseTriggered()
	{
		// Closing only asks the model to hide the form, and the form then hides itself through the
		// visible binding.
		viewModel.SetVisilbe(false);
	}
}
