/*
 * Tracks one profile's game progress: a completion record per level keyed by md5, the last
 * recorded level, which hint kinds have been seen, and several one-time flags. Changes made
 * through the property setters, RecordLevel, ClearAllLevels or the delegate from GetInvalidator
 * set a dirty flag, and Serialize clears it, so a poller can tell when a save is needed.
 * Deserialize writes the fields directly and leaves the flag unset.
 */
using System;
using System.Collections.Generic;

public class UserProgressData : ISerializable
{
	public string currentLevelMd5 = string.Empty;
	public List<UserProgressEntry> levels = new List<UserProgressEntry>();
	/// <summary>
	/// Edits to these public fields do not set the dirty flag on their own; the delegate from
	/// GetInvalidator can do that.
	/// </summary>
	public Dictionary<Kind, bool> seenHints = new Dictionary<Kind, bool>();

	private bool unlockAll;
	private bool hasSeenNextSection;
	private bool hasSeenDifficultLevel;
	private bool hasSeenEndGame;

	private bool dirty;


	public bool IsDirty { get { return dirty; } }

	public bool UnlockAll
	{
		get { return unlockAll; }
		set
		{
			// Only a real change marks the object dirty; setting the same value again does
			// nothing.
			if (unlockAll != value)
			{
				unlockAll = value;
				Invalidate();
			}
		}
	}

	public bool HasSeenNextSection
	{
		get { return hasSeenNextSection; }
		set
		{
			if (hasSeenNextSection != value)
			{
				hasSeenNextSection = value;
				Invalidate();
			}
		}
	}

	public bool HasSeenDifficultLevel
	{
		get { return hasSeenDifficultLevel; }
		set
		{
			if (hasSeenDifficultLevel != value)
			{
				hasSeenDifficultLevel = value;
				Invalidate();
			}
		}
	}

    public bool HasSeenEndGame
    {
        get { return hasSeenEndGame; }
        set
        {
            if (hasSeenEndGame != value)
            {
                hasSeenEndGame = value;
                Invalidate();
            }
        }
    }

	private void Invalidate()
	{
		dirty = true;
	}

    public void RecordLevel(LevelMetaData lvl)
    {
		bool exists = false;
		// There is no break, so every entry with a matching md5 takes the new completion state,
		// not just the first one.
		for (int i = 0; i < levels.Count; i++)
        {
			UserProgressEntry entry = this.levels[i];
			if (entry.md5 == lvl.md5)
            {
				exists = true;
				entry.completed = lvl.Complete;
			}
        }
		// Recording a level whose md5 is not yet listed adds one entry holding its name, md5 and
		// completion state.
		if (!exists)
		{
			UserProgressEntry entry = new UserProgressEntry();
			entry.name = lvl.name;
			entry.md5 = lvl.md5;
			entry.completed = lvl.Complete;
			levels.Add(entry);
		}
		currentLevelMd5 = lvl.md5;
		// Marks the object dirty even when the stored state was already the same.
		Invalidate();
    }

	public void ClearAllLevels()
    {
		levels.Clear();
		Invalidate();
    }

	public bool HasCompletedLevel(LevelHeader level)
    {
		return this.HasCompletedLevel(level.md5);
	}

	public bool HasCompletedLevel(string md5)
	{
		for (int i = 0; i < levels.Count; i++)
		{
			UserProgressEntry entry = this.levels[i];
			// Entries with a null or empty md5 are skipped, so asking about an empty md5 returns
			// false; the first match decides the answer.
			if (!string.IsNullOrEmpty(entry.md5) && entry.md5 == md5)
			{
				return entry.completed;
			}
		}
		return false;
	}

	public Action GetInvalidator()
    {
		// The delegate captures this instance, so it still marks this object dirty after being
		// handed to other code.
		return () =>
		{
			this.Invalidate();
		};
    }

	public object Serialize()
	{
		List<object> levelData = new List<object>();
		for (int i = 0; i < levels.Count; i++)
        {
			levelData.Add(levels[i].Serialize());
		}
		Dictionary<string, object> methodReturn = new Dictionary<string, object>();
		methodReturn.Add("levels", levelData);

		var seenEntries = new List<object>();
		foreach (var e in this.seenHints)
		{
			// Only hints marked true are written; false entries are dropped and come back from the
			// defaults on load.
			if (e.Value)
			{
				seenEntries.Add(e.Key.Serialize());
			}
		}
		methodReturn.Add("seenHints", seenEntries);

		methodReturn.Add("currentLevelMd5", currentLevelMd5);
		methodReturn.Add("unlockAll", this.UnlockAll);
		methodReturn.Add("hasSeenNextSection", this.HasSeenNextSection);
		methodReturn.Add("hasSeenDifficultLevel", this.HasSeenDifficultLevel);
        methodReturn.Add("hasSeenEndGame", this.HasSeenEndGame);

        // Clearing the flag here means the object reports clean again as soon as it has been
        // turned into save data.
        this.dirty = false;
		return methodReturn;
	}

	public void Deserialize(object data)
	{
		Dictionary<string, object> dict = (Dictionary<string, object>)data;

		// The levels key is required, and its entries are appended to any already present; the
		// keys below are optional and keep their current values when absent.
		var levelData = (List<object>)dict["levels"];
		for (int i = 0; i < levelData.Count; i++)
		{
			UserProgressEntry newEntry = new UserProgressEntry();
			newEntry.Deserialize(levelData[i]);
			this.levels.Add(newEntry);
		}

		if (dict.ContainsKey("currentLevelMd5"))
        {
			currentLevelMd5 = (string)dict["currentLevelMd5"];
		}
        if (dict.ContainsKey("unlockAll"))
        {
            unlockAll = (bool)dict["unlockAll"];
        }
		if (dict.ContainsKey("hasSeenNextSection"))
		{
			hasSeenNextSection = (bool)dict["hasSeenNextSection"];
		}
		if (dict.ContainsKey("hasSeenDifficultLevel"))
		{
			hasSeenDifficultLevel = (bool)dict["hasSeenDifficultLevel"];
		}
        if (dict.ContainsKey("hasSeenEndGame"))
        {
            hasSeenEndGame = (bool)dict["hasSeenEndGame"];
        }

        // The hints are rebuilt from the defaults first, then each saved kind is set true, so
        // kinds missing from the file still have an entry.
        this.seenHints = new Dictionary<Kind, bool>();
		NodeHintController.GetDefaultSeenHints(this.seenHints);
		if (dict.ContainsKey("seenHints"))
		{
			var seenEntries = (List<object>)dict["seenHints"];
			for (int i = 0; i < seenEntries.Count; i++)
			{
				var entryKind = new Kind();
				entryKind.Deserialize(seenEntries[i]);
				this.seenHints[entryKind] = true;
			}
		}
	}
}

public class UserProgressEntry : ISerializable
{
    public string name;
    public string md5;
    public bool completed;

	public object Serialize()
	{
		var data = new Dictionary<string, object>();
		data.Add("name", this.name);
		data.Add("md5", this.md5);
		data.Add("completed", this.completed);
		return data;
	}

	public void Deserialize(object data)
	{
		var castedData = (Dictionary<string, object>)data;
		if (castedData.ContainsKey("name")) this.name = (string)castedData["name"];
		if (castedData.ContainsKey("md5")) this.md5 = (string)castedData["md5"];
		// name and md5 are optional, but completed must be present and hold a boxed bool, or this
		// line throws.
		this.completed = (bool)castedData["completed"];
	}
}
