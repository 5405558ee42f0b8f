/*
 * Declares an empty component class.
 */
using System;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Sprite = UnityEngine.Sprite;
using UnityEngine;
using DG.Tweening;

public class LevelCreator : MonoBehaviour {}
