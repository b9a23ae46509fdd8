/*
 * Declares a Unity component with no members, so attaching it to a GameObject adds no behaviour.
 */
using UnityEngine;
using VInspector;


public class LerpTest : MonoBehaviour
{   
}
