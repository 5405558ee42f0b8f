/*
 * Keeps the gallery's visibility, filter and date choices as bindable properties and turns changes
 * into level queries for the gallery manager. Setters only mark the model invalid. Update runs one
 * reload per frame at most, and only while the gallery is visible, so several changes in a frame,
 * or changes made while hidden, lead to a single later query.
 */
using UnityEngine;
using MonsterLove.Data;

public class GalleryPModel : MonoBehaviour
{
	LevelManager levelManager;
	SteamGalleryManager steamGalleryManager;

	bool invalid = false;

	void Start()
	{
		steamGalleryManager = Main.GetManager<SteamGalleryManager>();
		Invalidate();
	}

	void Update()
	{
		// The flag is cleared before reloading. If the manager is missing, that request is dropped
		// until something invalidates the model again.
		if(invalid && visible.Value)
		{
			invalid = false;
			ReloadLevels();
		}
	}

	public void SetVisible(bool isVisible)
	{
		visible.Value = isVisible;
	}

	public void SetFilter(GalleryFilterOptions filterOption)
	{
		this.filterOption.Value = filterOption;
		// The date choice only applies to the All filter, so the date control is hidden for any
		// other filter. The stored date option is kept.
		this.dateEnabled.Value = (filterOption == GalleryFilterOptions.All);
		Invalidate();
	}

	public void SetDate(GalleryDateOptions dateOption)
	{
		this.dateOption.Value = dateOption;
		Invalidate();
	}

	void Invalidate()
	{
		invalid = true;
	}

	void ReloadLevels()
	{
		var query = new ShareQueryVO();
		query.filterOption = this.filterOption.Value;
		query.dateOption = this.dateOption.Value;

		if(steamGalleryManager != null)
			steamGalleryManager.LoadLevels(query);
	}

	public PropertyStore<bool> visible = new PropertyStore<bool>(true);
	public PropertyStore<bool> dateEnabled = new PropertyStore<bool>(true);

	public PropertyStore<GalleryFilterOptions> filterOption = new PropertyStore<GalleryFilterOptions>(GalleryFilterOptions.All);

	public PropertyStore<GalleryDateOptions> dateOption = new PropertyStore<GalleryDateOptions>(GalleryDateOptions.Week);
}
