/*
 * Keeps an in-memory catalog of level headers built from the .cdl files in one directory, with
 * lookups by name for a header or its position. ParseDirInfo clears and rebuilds the list and both
 * dictionaries together, so each stored index equals that header's position in levels. Invalidate
 * only sets a dirty flag, which ParseDirInfo clears. BroadcastChanged hands the Changed event to
 * Dispatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RSG;
using UnityEngine;

public class LevelsRoot
{
    public event Action Changed;

    public List<LevelHeader> levels = new List<LevelHeader>();
    private SerializeLocations location;
    private string folderName;

    private bool dirty = false;
    private Dictionary<string, LevelHeader> levelsLookup = new Dictionary<string, LevelHeader>();
    private Dictionary<string, int> indexLookup = new Dictionary<string, int>();

    private FileInfoComparer fileInfoComparer = new FileInfoComparer();

    private APIMetaData apiMeta = new APIMetaData();

    /// <summary>
    /// Sorts by full path with invariant-culture comparison, so level indexes don't depend on the
    /// order the file system returns files.
    /// </summary>
    class FileInfoComparer : IComparer<FileInfo> {
        public int Compare(FileInfo x, FileInfo y)
        {
            return string.Compare(x.FullName, y.FullName, StringComparison.InvariantCulture);
        }
    }

    public LevelsRoot(SerializeLocations location, string folderName) {
        this.location = location;
        this.folderName = folderName;
    }

    public int GetIndex(LevelMetaData metaData)
    {
        return GetIndex(metaData.name);
    }

    /// <summary>
    /// An unknown name logs an error and returns -1, so callers must check before indexing levels.
    /// </summary>
    public int GetIndex(string name)
    {
        var index = -1;
        if (indexLookup.TryGetValue(name, out index))
        {
            return index;
        }
        Debug.LogError($"Could not find index of level called {name}");
        return -1;
    }

    public LevelHeader GetHeader(LevelMetaData metaData)
    {
        return GetHeader(metaData.name);
    }
    
    public LevelHeader GetHeader(string name)
    {
        LevelHeader header = null;
        levelsLookup.TryGetValue(name, out header);
        return header;
    }

    /// <summary>
    /// A linear scan. Headers with a null or empty md5 never match, so an empty argument returns
    /// null.
    /// </summary>
    public LevelHeader GetHeaderByMd5(string md5)
    {
        for (var i = 0; i < levels.Count; i++)
        {
            var t = levels[i];
            if (!string.IsNullOrEmpty(t.md5) && t.md5 == md5) return t;
        }
        return null;
    }
    
    public string FolderName
    {
        get { return folderName; }
    }

    public SerializeLocations Location
    {
        get { return location; }
    }

    public int Count
    {
        get { return levels.Count; }
    }

    public bool IsDirty
    {
        get { return dirty; }
    }

    public void Invalidate() {
        dirty = true;
    }
    
    /// <summary>
    /// The promise is already resolved when it is returned.
    /// </summary>
    public IPromise<LevelsRoot> ParseDirInfo(DirectoryInfo dirInfo) {
        var p = new Promise<LevelsRoot>();
        levels.Clear();
        levelsLookup.Clear();
        indexLookup.Clear();

        FileInfo[] fileInfos = dirInfo.GetFiles("*.cdl");
        Array.Sort(fileInfos, fileInfoComparer);
        
        for (var i = 0; i < fileInfos.Length; i++) {
            var file = fileInfos[i];
            var header = new LevelHeader();
            // For example, "forest.cdl" becomes the key "forest" in both lookups.
            header.name = Path.GetFileNameWithoutExtension(file.Name);
            header.Root = this;
            levels.Add(header);
            levelsLookup.Add(header.name, header);
            indexLookup.Add(header.name, i);
        }
        // This is the only place the dirty flag is reset.
        dirty = false;
        p.Resolve(this);
        return p;
    }

    public void BroadcastChanged()
    {
        Changed.Dispatch();
    }
}
