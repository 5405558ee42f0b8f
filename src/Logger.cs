using System.Text;
using UnityEngine;

/// <summary>
/// Logs any number of values on one line, separated by spaces: Logger.Log("mu", mu, "lamda", lamda).
/// Global, so it is found before UnityEngine.Logger in files that import UnityEngine.
/// </summary>
public static class Logger
{
    public static void Log(params object[] values)
    {
        var line = new StringBuilder();
        if (values != null)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0) line.Append(' ');
                line.Append(values[i] == null ? "null" : values[i].ToString());
            }
        }
        Debug.Log(line.ToString());
    }
}
