/*
 * Declares state for a component: a static instance reference, GCHandle and IntPtr pairs for two
 * buffers, a readiness flag, a tick counter, an event list, active patch handles and a sample
 * rate. It defines no methods.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class LibPdFilterRead : MonoBehaviour
{
    private static LibPdFilterRead instance;

    private GCHandle pdBufferHandle;
    private IntPtr pdBufferPtr;

    private GCHandle dataHandle;
    private IntPtr dataPtr;

    private bool islibpdready;
    private int numberOfTicks;

    public string nameOfPatch;
    private AudioEventList eventList;
    private List<int> activePatchHandles;
    private float[] pdBuffer;
    private int sampleRate;
    public int dataCount;
}
