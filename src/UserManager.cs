/*
 * Keeps the list of user profiles and the one profile in play, and writes both to text files under
 * the users location. On start-up LoadUsers reads the users index file. If that file exists,
 * Deserialize rebuilds the list and loads the profile whose uid was stored as current; otherwise a
 * first profile is created and saved. Each frame, Update saves the current profile while its
 * progress or settings report dirty. Each profile is stored in its own file inside a folder named
 * after its uid, next to the shared index file.
 */
using MonsterLove.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class UserManager : MonoBehaviour, ISerializable
{
    public const string USERS_FOLDER = "Saves";
    public const string USERS_FILENAME = "users";

    /// <summary>
    /// Stays null until a profile is created or loaded; Update and Serialize both check for that.
    /// </summary>
    public PropertyStore<UserData> currentUser = new PropertyStore<UserData>(null);

    private LevelManager levelManager;
    private List<UserMetaData> users;
    private APIMetaData apiMetaData = new APIMetaData();

    private void Awake()
    {
        levelManager = Main.GetManager<LevelManager>();
        users = new List<UserMetaData>();
    }

    private void LateStart()
    {
        this.LoadUsers();
    }

    private void Update()
    {
        // Protect for when the user resets, otherwise it wants to save with null
        if (this.currentUser.Value != null)
        {
            // dirty checks
            if (this.currentUser.Value.progress.IsDirty || this.currentUser.Value.settings.IsDirty)
            {
                // Saving repeats on every frame while either flag stays set; UserProgressData and
                // UserSettingsData clear their flags only inside their Serialize methods.
                this.SaveUser(this.currentUser.Value);
            }
        }
    }

    public void CreateNewUser()
    {
        // The number comes from the list size, padded to three digits: with 0 users the name is
        // "User 001", and with 11 it is "User 012".
        int id = users.Count + 1;
        string username = $"User {id:D3}";
        CreateNewUser(username);
    }

    /// <summary>
    /// Create new user with specific name
    /// </summary>
    public void CreateNewUser(string username)
    {
        // create user
        UserMetaData newUserMetaData = new UserMetaData();
        newUserMetaData.username = username;
        newUserMetaData.uid = System.Guid.NewGuid().ToString();
        // The metadata must be in the list before SaveUsers below runs, so that the index file
        // names this profile.
        users.Add(newUserMetaData);

        // create user data
        UserData userData = UserData.CreateNewUser(newUserMetaData);
        // A loaded profile gets every hint kind from its Deserialize; a new one needs them too.
        NodeHintController.GetDefaultSeenHints(userData.progress.seenHints);

        // user directory
        CreateUserLevelsDir(userData);

        // set current user
        SetCurrentUser(userData);

        // Save progress
        SaveUser(userData);
        // Runs after SetCurrentUser, so the index records this profile's uid as the current user.
        SaveUsers();
    }

    private void SetCurrentUser(UserData user)
    {
        currentUser.Value = user;
    }

    // Saves current user info to json file
    public void SaveUser(UserData user)
    {
        if (user == null) return;
        Debug.Log($"Saving user {user.metaData.uid} at frame {Time.frameCount}");

        // Uses the same layout that LoadUser reads back: Saves/<uid>/<uid> with a .txt extension.
        string usersDir = $"Saves/{user.metaData.uid}";
        string userFile = user.metaData.uid;
        SerializeService.SaveJson(SerializeService.GetPath(SerializeLocations.UsersDir, usersDir, userFile, ".txt"), user.Serialize());
    }

    // Saves overall users to json file
    public void SaveUsers()
    {
        // These values match USERS_FOLDER and USERS_FILENAME, which LoadUsers uses to find this
        // file.
        string usersDir = $"Saves";
        string metaFile = $"users";
        SerializeService.SaveJson(SerializeService.GetPath(SerializeLocations.UsersDir, usersDir, metaFile, ".txt"),
            Serialize());
    }

    // Loads user info from json file
    public void LoadUser(UserMetaData userMetaData)
    {
        string usersDir = $"Saves/{userMetaData.uid}";
        object data = SerializeService.LoadJson(SerializeService.GetPath(SerializeLocations.UsersDir, usersDir, userMetaData.uid, ".txt"), SerializeLocations.UsersDir);

        // create user
        UserData userData = UserData.CreateExistingUser(userMetaData);
        userData.Deserialize(data);

        SetCurrentUser(userData);
    }

    public void LoadUsers()
    {
        string usersDir = $"{USERS_FOLDER}";
        string userFile = $"{USERS_FILENAME}";
        string path = SerializeService.GetPath(SerializeLocations.UsersDir, usersDir, userFile, ".txt");
        if (SerializeService.PathExists(path, SerializeLocations.UsersDir))
        {
            object jsonData = SerializeService.LoadJson(path, SerializeLocations.UsersDir);
            Deserialize(jsonData);
        }
        else
        {
            // With no index file yet, a default profile is created and made current, and both
            // files are written.
            CreateNewUser();
        }
    }

    private void CreateUserLevelsDir(UserData user)
    {
        SerializeService.MakeDir(user.levelsRoot.Location, user.levelsRoot.FolderName);
    }

    public UserData CurrentUser => currentUser;


    public object Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        apiMetaData.CurrySerialized(data);

        var usersData = new List<object>();
        for (int i = 0; i < users.Count; i++)
        {
            usersData.Add(users[i].Serialize());
        }
        data.Add(USERS_FILENAME, usersData);
        if (this.currentUser.Value != null)
        {
            data.Add("currentUser", this.currentUser.Value.metaData.uid);
        }
        else
        {
            // Deserialize compares this marker against uids, which come from Guid.ToString, so it
            // matches none and no profile is loaded.
            data.Add("currentUser", "nil");
        }

        return data;
    }
    public void Deserialize(object data)
    {
        Dictionary<string, object> castedData = (Dictionary<string, object>)data;
        // Entries are appended to the list as it stands; a missing users or currentUser key throws
        // KeyNotFoundException.
        var usersData = (List<object>)castedData[USERS_FILENAME];
        for (int i = 0; i < usersData.Count; i++)
        {
            UserMetaData newUserMetaData = new UserMetaData();
            newUserMetaData.Deserialize(usersData[i]);
            users.Add(newUserMetaData);
        }

        var playedUser = (string)castedData["currentUser"];
        for (int i = 0; i < users.Count; i++)
        {
            if (users[i].uid == playedUser)
            {
                LoadUser(users[i]);
                // Only the first entry with a matching uid is loaded.
                break;
            }
        }
    }

    private object OnAPIUpgrade(object data, int apiLevel)
    {
        // Returns the data unchanged for every apiLevel.
        return data;
    }
}
