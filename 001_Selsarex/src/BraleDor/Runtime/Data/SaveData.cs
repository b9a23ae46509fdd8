using System;
using System.IO;
using BraleDor;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's saved progress, kept as JSON in Application.persistentDataPath.
/// Instance is read from the file on first use; Save_Async() writes it back.
/// </summary>
[Serializable]
public class SaveData
{
    const string FileName = "SaveData.json";
    static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

    static SaveData instance;
    public static SaveData Instance => instance ??= Load();

    public ushort Solo_Normal_GamesTaken;
    public int UtilityCredits;

    static SaveData Load()
    {
        try
        {
            if (File.Exists(FilePath))
                return JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(FilePath)) ?? new SaveData();
        }
        catch (Exception _ex) { DebugConsole.LogError<SaveData>($"[ERROR] Could not read {FilePath}: {_ex.Message}"); }

        return new SaveData();
    }

    public static async UniTask Save_Async()
    {
        string _json = JsonConvert.SerializeObject(Instance, Formatting.Indented);
        string _path = FilePath;
        await UniTask.RunOnThreadPool(() => File.WriteAllText(_path, _json));
    }
}
