/*
 * Serializable UnityEvent with one string argument, wirable from the Inspector.
 */
using UnityEngine.Events;

[System.Serializable] public class StringEvent : UnityEvent<string> { }
