/*
 * Serializable UnityEvent passing two strings and an object array to its listeners.
 */
using UnityEngine.Events;

[System.Serializable]public class StringStringObjArrEvent : UnityEvent<string,string, object[]> {}
