using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Presents one level root (campaign or a user's levels) as list data: the root's levels are the
/// items, the open level is the selection. Changed follows the root's rescans, SelectionChanged
/// follows level loads.
/// </summary>
public class LevelManagerDecorator : IListDataProvider<LevelHeader>
{
	private LevelManager levelManager;
	private LevelsRoot levelsRoot;

	public event Action Changed;
	public event Action SelectionChanged;

	public LevelManagerDecorator(LevelManager levelManager, LevelsRoot levelsRoot)
	{
		this.levelManager = levelManager;
		this.levelsRoot = levelsRoot;
		if (levelsRoot != null)
		{
			levelsRoot.Changed += OnRootChanged;
		}
		levelManager.LevelLoaded += OnLevelLoaded;
	}

	public LevelsRoot LevelsRoot => levelsRoot;

	public IList<LevelHeader> Items
	{
		get { return levelsRoot != null ? levelsRoot.levels : new List<LevelHeader>(); }
	}

	/// <summary>
	/// The open level's entry in this root, or null when the open level lives elsewhere.
	/// </summary>
	public LevelHeader SelectedItem
	{
		get
		{
			var header = levelManager.CurrentLevelHeader;
			if (header == null || header.Root != levelsRoot)
			{
				return null;
			}
			return header;
		}
	}

	/// <summary>
	/// Moving levels between the campaign and the user's levels is a tool for making the game.
	/// </summary>
	public bool TransferEnabled
	{
		get { return Application.isEditor || Main.instance.devMode; }
	}

	private void OnRootChanged()
	{
		Changed.Dispatch();
	}

	private void OnLevelLoaded()
	{
		SelectionChanged.Dispatch();
	}
}
