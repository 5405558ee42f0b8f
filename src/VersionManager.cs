/*
 * Holds the version numbers, logs the formatted version on Awake, and shows a new-version dialog
 * sequence once whenever its flag is set. It also packs major and minor into one int and unpacks
 * them again.
 */
using UnityEngine;

public class VersionManager : MonoBehaviour {
    public enum Platforms {
        Steam,
        Humble,
        DesktopPC, // If Steam not installed
        DesktopOSX,
        AppStore
    }
    public int major;
    public int minor;
    public string label;
    public DialogSequence alertNewVersion;
    
    private bool showNotifcation;
    
    void Awake() {
        Debug.Log("Cadence " + GetVersionString());
    }
    
    void Start() {
    }
    
    void Update() {
        if(showNotifcation) {
            showNotifcation = false;
            Main.GetView<DialogPModel>().ShowSequence(alertNewVersion);
        }
    }
    
    public string GetVersionString() {
        return GetVersionString(major, minor);
    }
    
    public string GetVersionString(int major, int minor) {
        string version = string.Format("v{0}.{1}", major, minor);
        if(!string.IsNullOrEmpty(label)) {
            version += "-" + label;
        }
        return version;
    }
    
    public int ToAbsoluteVersion(int major, int minor) {
        // Major fills bits 24 and up and minor fills bits 16 to 23, so 1.2 gives 0x01020000.
        return (major << 24) | (minor << 16);
    }
    
    public void ToDotVersion(int absoluteVersion, out int major, out int minor) {
        major = absoluteVersion >> 24;
        minor = (absoluteVersion >> 16);
        // The mask keeps minor to 8 bits, dropping the major bits that were shifted down with it;
        // 0x01020000 gives minor 2.
        minor &= 255;
    }
}
