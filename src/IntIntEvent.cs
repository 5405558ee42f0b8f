/*
 * Serializable two-int UnityEvent, so the Inspector can show and wire its listeners.
 */
using UnityEngine.Events;

[System.Serializable] public class IntIntEvent : UnityEvent<int,int> {}
