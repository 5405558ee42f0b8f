/*
 * Serializable UnityEvent passing two strings, wirable from the Inspector.
 */
using UnityEngine.Events;

[System.Serializable] public class StringStringEvent : UnityEvent<string,string> { }
