using BraleDor;
using MyBox;
using TMPro;
using UnityEngine;
public class Ruler : MonoBehaviour
{
}
