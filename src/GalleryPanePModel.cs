/*
 * Turns the gallery manager's loading events into display state for the results pane: the item
 * list, the loading indicator and an error message. On Awake it binds to the manager's loading and
 * empty properties and subscribes to its update and error events. Each handler writes only to the
 * public properties below, which a view binds to. An empty gallery and a loading failure share the
 * same error text field; errorAttract tells them apart, false for empty and true for a failure.
 */
using System;
using UnityEngine;
using I2.Loc;
using MonsterLove.Data;

public class GalleryPanePModel : MonoBehaviour
{
	SteamGalleryManager galleryManager;

	void Awake()
	{
		galleryManager = Main.GetManager<SteamGalleryManager>();
		galleryManager.loadingLevels.Bind(OnLoadingLevelsChanged);
		galleryManager.galleryIsEmpty.Bind(OnGalleryEmptyChanged);
		galleryManager.LevelsUpdated += OnLevelsChanged;
		galleryManager.LoadingError += OnLoadingError;
	}

	void OnLevelsChanged()
	{
		var levels = galleryManager.Levels;
		// The list is cleared and refilled, so items always mirrors the manager's current Levels
		// in order.
		items.Clear();

		for(int i = 0; i < levels.Count; i++)
			items.Add(levels[i]);
	}

	void OnLoadingLevelsChanged(bool isLoading)
	{
		distractorVisible.Value = isLoading;

		// A new load hides any old error. Finishing a load does not show it again; that is left to
		// the empty and error handlers.
		if(isLoading)
			errorTextVisible.Value = false;
	}

	void OnGalleryEmptyChanged(bool isEmpty)
	{
		if(isEmpty)
		{
			errorTextVisible.Value = true;
			errorAttract.Value = false;
			errorText.Value = ScriptLocalization.Browser.BrowserNoCotent;
		}
		else
		{
			errorTextVisible.Value = false;
		}
	}

	void OnLoadingError(Exception ex)
	{
		errorTextVisible.Value = true;
		errorAttract.Value = true;
		string str = string.Empty;

		if (ex is ServiceException)
		{
			// Each known ServiceException code maps to a localized message. A code not listed here
			// leaves str empty. Unknown codes and other exception types add the exception message
			// after the localized text.
			switch (((ServiceException)ex).error)
			{
				case ServiceExceptionError.ConnectionError:						str = ScriptLocalization.Sharing.ShareResultConnectionError; break;
				case ServiceExceptionError.CurrentOperationInProgress:			str = ScriptLocalization.Sharing.ShareResultCurrentOperationInProgress; break;
				case ServiceExceptionError.FileIOError:							str = ScriptLocalization.Sharing.ShareResultFileIOError; break;
				case ServiceExceptionError.SteamNeedsToAcceptTerms:				str = ScriptLocalization.Sharing.ShareResultSteamNeedsToAcceptTerms; break;
				case ServiceExceptionError.SteamNotAvailable:					str = ScriptLocalization.Sharing.ShareResultSteamNotAvailable; break;
				case ServiceExceptionError.SteamNotLoggedIn:					str = ScriptLocalization.Sharing.ShareResultSteamNotLoggedIn; break;
				case ServiceExceptionError.Timeout:								str = ScriptLocalization.Sharing.ShareResultTimeout; break;
				case ServiceExceptionError.UserIsBanned:						str = ScriptLocalization.Sharing.ShareResultUserIsBanned; break;
				case ServiceExceptionError.Unknown:								str = ScriptLocalization.Sharing.ShareResultUnknown + "\n Error code: " + ex.Message; break;
			}
		} else {
			str = ScriptLocalization.Sharing.ShareResultUnknown + "\n Error code: " + ex.Message;
		}

		errorText.Value = str;
	}

	public PropertyList<ShareQueryItemResultVO> items = new PropertyList<ShareQueryItemResultVO>();

	public PropertyStore<bool> distractorVisible = new PropertyStore<bool>(false);
	public PropertyStore<bool> errorTextVisible = new PropertyStore<bool>(false);
	public PropertyStore<bool> errorAttract = new PropertyStore<bool>(false);
	public PropertyStore<string> errorText = new PropertyStore<string>(string.Empty);
}
