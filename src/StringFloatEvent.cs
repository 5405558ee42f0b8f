/*
 * Serializable UnityEvent passing a string and a float, wirable from the Inspector.
 */
using UnityEngine.Events;

[System.Serializable] public class StringFloatEvent : UnityEvent<string,float> { }
