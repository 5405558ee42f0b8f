using System;
using System.IO;
using MiniJSON;
using RSG;
using UnityEngine;

/// <summary>
/// Static file helpers that read and write JSON and text under the Resources, persistent-data and
/// StreamingAssets folders.
/// </summary>
public class SerializeService
{
    static string persistentDir;

    /// <summary>
    /// Saves a data object as a JSON file to the location provided, creating any missing directories if needed
    /// </summary>
    /// <param name="path"></param>
    /// <param name="data"></param>
    public static void SaveJson(string path, object data)
    {
        string rawData = Json.Serialize(data);

        // The directory is created first because File.Create fails when the folder does not exist.
        string dirPath = Path.GetDirectoryName(path);
        Debug.Log(dirPath);

        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }

        WriteToFile(rawData, path);
    }

    static void WriteToFile(string str, string filename = null)
    {
        Debug.Log(filename);
        // A null filename writes to a fixed file relative to the working directory. File.Create
        // truncates any existing file.
        FileStream stream = File.Create(filename ?? "test_output.txt");
        StreamWriter writer = new StreamWriter(stream);
        writer.Write(str);
        writer.Flush();
        stream.Close();
    }
    
    /// <summary>
    /// Safe load of any json type file
    /// It first checks if the path location is valid before attempting to load the file
    /// </summary>
    /// <param name="path">file location, excluding extension</param>
    /// <returns></returns>
    public static object LoadJson(string path, SerializeLocations location = SerializeLocations.UsersDir)
    {
        string data = LoadText(path, location);

        return data == null ? null : Json.Deserialize(data);
    }

    public static string LoadText(string path, SerializeLocations location = SerializeLocations.UsersDir)
    {
        string str;

        // Outside the editor, Resources content is reachable only through Resources.Load, so path
        // must then be a Resources-relative path without an extension.
        if (!Application.isEditor && location == SerializeLocations.ResourcesDir)
        {
            str = (Resources.Load(path) as TextAsset).text;
        }
        else
        {
            // PathExists may swap the path for a .txt variant, and that resolved path is then the
            // one read.
            if (!PathExists(path, location, out path))
            {
                Debug.LogError("IOError: Could not load raw data at the path " + path);
                return null;
            }

            StreamReader reader = File.OpenText(path);
            str = reader.ReadToEnd();
            reader.Close();
        }
        
        return str;
    }

    public static void SaveText(string data, string path,
        SerializeLocations location = SerializeLocations.UsersDir)
    {
        if (!Application.isEditor && location == SerializeLocations.ResourcesDir)
        {
            // Outside the editor the Resources folder is packed into the build and cannot be
            // written.
            throw new NotSupportedException("Can't save to resources directory at runtime");
        }

        // The location is only checked here; the write always goes to path as given.
        WriteToFile(data, path);
    }

    public static bool PathExists(string path, SerializeLocations location = SerializeLocations.UsersDir)
    {
        string dummy;
        return PathExists(path, location, out dummy);
    }
    
    static bool PathExists(string path, SerializeLocations location, out string modifiedPath)
    {
        modifiedPath = null;

        if (!Application.isEditor && location == SerializeLocations.ResourcesDir)
        {
            throw new NotSupportedException(
                "PathExists does not support checking the Resources folder in playable builds, because it's not possible without loading the file");
        }

        if (File.Exists(path))
        {
            modifiedPath = path;
            return true;
        }

        // Path.ChangeExtension also works on a path with no extension, so "Data/a" and
        // "Data/a.json" are both tried as "Data/a.txt".
        string altPath = Path.ChangeExtension(path, ".txt");

        if (File.Exists(altPath))
        {
            modifiedPath = altPath;
            return true;
        }
        // On failure the original path is still returned, so callers can log it.
        modifiedPath = path;
        return false;
    }

    /// <summary>
    /// May be Deprecated. Use LoadJson instead with a relative path + name.
    /// Where the relative path is the directory inside either StreamingAssets or persistentData
    /// (Resources assets in persistent data path).
    /// If using LoadJson, try to reference the load location with the enum SerializeLocations, instead of passing a nating
    /// location string
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static object LoadFile(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }

        Debug.Log("Serialize is loading " + filePath);

        StreamReader reader = File.OpenText(filePath);
        string data = reader.ReadToEnd();
        reader.Close();
        // MiniJSON returns null for text it cannot parse, so that case is turned into an exception
        // here instead of being passed on as null.
        object obj = Json.Deserialize(data);
        if (obj == null)
        {
            throw new FileLoadException("Attempting to laod a file that is not in the json file format. Filepath " +
                                        filePath);
        }

        return obj;
    }


    /// <summary>
    /// <para>Deletes an editor file at path. This is a permanent action and can't be undone.
    /// <para>IE this file won't go to the recycle bin.
    /// </summary>
    /// <param name="path"></param>
    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        else
        {
            Debug.LogError("Could not delete file, does not exist. Path " + path);
        }

        // The Unity .meta file is removed too, even when the main file was missing.
        if (File.Exists(path + ".meta"))
        {
            File.Delete(path + ".meta");
        }
    }

    /// <summary>
    /// Returns a FileDir for the specific location provided.
    /// It is the callers responbility to perform parsing of the directory list. This includes checking for
    /// meta files in the assets(Resource) case.
    /// </summary>
    /// <param name="location">Either Resources, StreamingAssets or PersistentData</param>
    /// <param name="folderName">The Directory name relative to given location. ie SONG </param>
    /// <returns></returns>
    public static Promise<DirectoryInfo> GetFiles(SerializeLocations location, string folderName)
    {
        // The promise is resolved at once. The directory itself is not checked for existence.
        Promise<DirectoryInfo> itPromises = new Promise<DirectoryInfo>();

        DirectoryInfo dir = new DirectoryInfo(GetFolderPath(location, folderName));
        itPromises.Resolve(dir);

        return itPromises;
    }

    /// <summary>
    /// Extensions are checked in order of priority: .cdl, then .cds, then .txt. Within one
    /// extension, which of several matching files comes first depends on Directory.GetFiles order.
    /// </summary>
    public static string ScanFolderForFile(string dirPath)
    {
        string[] files = Directory.GetFiles(dirPath, "*.cdl");

        if (files.Length > 0)
        {
            return files[0];
        }

        files = Directory.GetFiles(dirPath, "*.cds");

        if (files.Length > 0)
        {
            return files[0];
        }

        files = Directory.GetFiles(dirPath, "*.txt");

        if (files.Length > 0)
        {
            return files[0];
        }

        return null;
    }

    public static void MakeDir(SerializeLocations relativePath, string dirName)
    {
        Directory.CreateDirectory(GetFolderPath(relativePath, dirName));
    }
    
    public static string GetFolderPath(SerializeLocations relativePath, string dirName)
    {
        string path = null;

        // This is the runtime Resources case: the path is relative for Resources.Load and has no
        // trailing slash. Note the early return.
        if (!Application.isEditor && relativePath == SerializeLocations.ResourcesDir)
        {
            path = "Data/" + dirName + "/";
            return path;
        }
        
        switch (relativePath)
        {
            case SerializeLocations.ResourcesDir:
                path = Application.dataPath + "/Resources/Data/" + dirName + "/";
                break;
            case SerializeLocations.UsersDir:
                path = Application.persistentDataPath + "/Data/" + dirName + "/";
                break;
            case SerializeLocations.StreamingAssets:
                path = Application.streamingAssetsPath + "/Data/" + dirName + "/";
                break;
            // Any other location, such as Steam, logs an error and returns null.
            default:
                Debug.LogError("Can not handle SerializeLocation " + relativePath + " as no Mapping exists");
                break;
        }

        return path;
    }

    public static string GetPath(SerializeLocations relativePath, string dirName, string fileName, string extension)
    {
        string path = null;

        // This runtime Resources path leaves out the extension, since Resources.Load expects none.
        if (!Application.isEditor && relativePath == SerializeLocations.ResourcesDir)
        {
            path = "Data/" + dirName + "/" + fileName;
            return path;
        }
        
        switch (relativePath)
        {
            case SerializeLocations.ResourcesDir:
                path = Application.dataPath + "/Resources/Data/" + dirName + "/";
                break;
            case SerializeLocations.UsersDir:
                path = Application.persistentDataPath + "/Data/" + dirName + "/";
                break;
            case SerializeLocations.StreamingAssets:
                path = Application.streamingAssetsPath + "/Data/" + dirName + "/";
                break;
            default:
                Debug.LogError("Can not handle SerializeLocation " + relativePath + " as no Mapping exists");
                break;
        }

        // On an unmapped location path is still null here, so the result is just fileName plus
        // extension.
        path += fileName + extension;
        return path;
    }
}
