// Stand-in for the QuickOutline asset's Outline component (the asset is not available here): it holds
// the outline's colour; nothing is drawn.
using UnityEngine;

[DisallowMultipleComponent]
public class Outline : MonoBehaviour
{
    public Color OutlineColor { get; set; } = Color.white;
}
