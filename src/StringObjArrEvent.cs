/*
 * Serializable UnityEvent passing a string and an object array to its listeners.
 */
using UnityEngine.Events;

[System.Serializable]public class StringObjArrEvent : UnityEvent<string, object[]> {}
