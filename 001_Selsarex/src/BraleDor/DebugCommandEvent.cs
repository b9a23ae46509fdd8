/*
 * Serializable pair of a command string and the UnityEvent tied to it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BraleDor
{
    [System.Serializable]
    public class DebugCommandEvent
    {
        public string Command;
        public UnityEvent UnityEvent;
    }
}
