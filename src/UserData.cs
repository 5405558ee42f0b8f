/*
 * Holds one user's saved state and passes level changes on to listeners. The constructor gives
 * each user their own levels store and forwards that store's Changed event through this object's
 * Changed event. Serialize builds a dictionary from the API metadata, metaData, progress and
 * settings. Deserialize restores only progress and settings.
 */
using System;
using System.Collections.Generic;

public class UserData: ISerializable {
	public APIMetaData apiMetaData = new APIMetaData();
	public UserMetaData metaData;
	public LevelsRoot levelsRoot;
	public UserProgressData progress;
	public UserSettingsData settings;
	public DateTime lastPlaySession;

	public event Action<UserData> Changed;

	public static UserData CreateNewUser(UserMetaData metaData) => new UserData(metaData);

	public static UserData CreateExistingUser(UserMetaData metaData) {
		var user = new UserData(metaData);
		user.levelsRoot.Invalidate();
		return user;
	}

	UserData(UserMetaData metaData) {
		this.metaData = metaData;
		// The levels path is keyed by uid, so uid "42" gives "Saves/42/Levels".
		string levelsFilePath = "Saves/" + metaData.uid + "/Levels";
		levelsRoot = new LevelsRoot(SerializeLocations.UsersDir, levelsFilePath);
		levelsRoot.Changed += OnLevelsRootChanged;
		progress = new UserProgressData();
		settings = new UserSettingsData();
	}

	void OnLevelsRootChanged() => Changed.Dispatch(this);

	public object Serialize() {
		var root = new Dictionary<string, object>();
		apiMetaData.CurrySerialized(root);

		root.Add("metaData", metaData.Serialize());
		root.Add("progress", progress.Serialize());
		root.Add("settings", settings.Serialize());

		return root;
	}

	public void Deserialize(object data) {
		// Any other payload type makes this cast throw InvalidCastException; absent keys leave the
		// defaults from the constructor.
		var root = (Dictionary<string, object>)data;
		if (root.ContainsKey("progress")) {
			var progressData = root["progress"];
			progress.Deserialize(progressData);
		}
		if (root.ContainsKey("settings")) {
			settings.Deserialize(root["settings"]);
		}
	}
}
