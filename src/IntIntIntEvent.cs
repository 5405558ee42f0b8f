/*
 * Serializable UnityEvent carrying three ints, so the Inspector can wire its listeners.
 */
using UnityEngine.Events;

[System.Serializable] public class IntIntIntEvent : UnityEvent<int,int,int> { }
