/*
 * Asset type that pairs a system language with a dictionary from phrases to their translations.
 */
using UnityEngine;
using XtraOps;

[CreateAssetMenu(fileName = "New Locale Data", menuName = "Locale Data", order = 51)]
public class Locale : ScriptableObject
{
    public SystemLanguage language;
    public UDictionary<string, string> phraseTranslations;
}
