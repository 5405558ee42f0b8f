/*
 * Appends the given subfolder of the data path to this process's PATH, with slashes turned into
 * the platform separator. It is skipped when PATH already contains that text anywhere.
 */
using System;
using System.IO;
using UnityEngine;

public class PluginUtils
{
 	public static void ResolvePath(string folder) {
		var curPath = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);
		var pluginsPath = $"{Application.dataPath}/{folder}".Replace("/", Path.DirectorySeparatorChar.ToString());
		Debug.Log($"Plugin path: {pluginsPath}");
		if (curPath.Contains(pluginsPath) == false) {
			Environment.SetEnvironmentVariable("PATH", $"{curPath}{Path.PathSeparator}{pluginsPath}", EnvironmentVariableTarget.Process);
		}
	}
}
