using BraleDor;
using DialogueLibrary;
using MyBox;
using TMPro;
using UnityEngine;
public class Ruler : MonoBehaviour
{
}
