using UnityEngine;

namespace LordaDex.Preview
{
    public class DeviceInfo
    {
        public static string GetName()
        {
            return SystemInfo.deviceModel;
        }

        public static Vector2 GetResolution()
        {
            return new Vector2(Screen.width, Screen.height);
        }

        public static int GetDPI()
        {
            return (int)Screen.dpi;
        }

        // Tells if the current device orientation is vertical
        public static bool IsPortrait()
        {
            // A square screen counts as not portrait.
            return Screen.height > Screen.width;
        }

        // Returns the safe area on screen where the gui should be displayed
        // to not be covered by a notch
        public static Rect GetSafeArea()
        {
            Rect safearea = Screen.safeArea;
            // An all-zero rect means no safe area was reported, so the full screen is used
            // instead.
            if (safearea == default(Rect))
            {
                safearea = new Rect(0, 0, Screen.width, Screen.height);
            }
            return safearea;
        }

        public static bool IsIOS()
        {
            return false;
        }

        public static bool IsAndroid()
        {
            return false;
        }

        /// <summary>
        /// Hard-coded, so this build always reports a desktop machine.
        /// </summary>
        public static bool IsStandalone()
        {
            return true;
        }
    }
}
