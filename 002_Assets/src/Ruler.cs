using BraleDor;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using DialogueLibrary;
#endif
using MyBox;
using TMPro;
using UnityEngine;
public class Ruler : MonoBehaviour
{
}
