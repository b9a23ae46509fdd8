// Stand-in for TextMeshPro's font asset (the package is not available here): a named placeholder.
namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.ScriptableObject { }
}
