/*
 * Holds two public static strings that give the preview tool's version and credit text.
 */
namespace LordaDex.Preview
{
    public class UniversalDevicePreview
    {
        public static string VERSION = "Universal Device Preview v1.8.3";
        public static string AUTHOR = "(c)Sam Porter - support@studio.example";
    }
}
