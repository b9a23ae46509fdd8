/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

public class sys_debugDataTracker : MonoBehaviour
{
}
