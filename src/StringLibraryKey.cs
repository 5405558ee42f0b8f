/// <summary>
/// Integer keys for dialog, level-select and tutorial strings, numbered in separate ranges (0–6,
/// 20–21, 100–150) with gaps between them.
/// </summary>
public enum StringLibraryKey
{
	DialogOk = 0,
	DialogCancel = 1,
	DialogNext = 2,
	DialogDelete = 3,
	DialogSave = 4,
	DialogDone = 5,
	DialogBegin = 6,

	LevelSelectDelete = 20,
	LevelSelectEdit = 21,

	TutOneStartBody = 100,
	TutOneTapNode = 105,
	TutOneNextLevel = 110,
	TutTwoDragBody = 150,
}
