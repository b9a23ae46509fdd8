/*
 * Audio memory options as powers of two, combinable with bitwise OR.
 */
using System;
using UnityEngine;
using XtraOps;



[System.Flags]
public enum AudioSFXMemoryOptions : Int32
{
	Preload				= 1,
	LoadInBackground	= 2,
	UnloadOnceFinished	= 4,
}
