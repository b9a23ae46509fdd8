/*
 * Declares an empty UI Graphic subclass that requires a CanvasRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class UIBezierGraph : Graphic
{
}
