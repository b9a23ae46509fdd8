using System;
using System.IO;
using BraleDor;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's saved progress, kept as JSON in Application.persistentDataPath.
/// Instance is read from the file on first use; Save() or Save_Async() writes it back.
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
    public ushort Solo_Fair_GamesTaken;
    public ushort Solo_Pity_GamesTaken;
    public ushort Solo_Pity_GamesTaken_BEST;
    public int Solo_Pity_CreditsEarned_BEST;
    public ushort OnlineVS_GamesTaken;
    public bool Solo_RejectedFinalDeal;
    public bool Solo_AcceptedFinalDeal;
    public bool NotifShown_PityModeUnlocked;
    public bool NotifShown_DevilsDenUnlocked;
    public bool NotifShown_PityModeLevelIncrease;
    public bool NotifShown_UtilityCreditsScore;

    public void UtilityCreditsGain(int _credits) => UtilityCredits += _credits;

    /// <summary>Counts pity games taken in a row, keeping the best run.</summary>
    public void Solo_Pity_GamesTaken_Admit(int _games)
    {
        // The sum is cast back to ushort, so totals past 65535 wrap around (65535 + 1 gives 0).
        Solo_Pity_GamesTaken = (ushort)(Solo_Pity_GamesTaken + _games);
        if (Solo_Pity_GamesTaken > Solo_Pity_GamesTaken_BEST) Solo_Pity_GamesTaken_BEST = Solo_Pity_GamesTaken;
    }

    /// <summary>Keeps the most credits a pity game has earned.</summary>
    public void Solo_Pity_CreditsAdmit(int _credits) => Solo_Pity_CreditsEarned_BEST = Math.Max(Solo_Pity_CreditsEarned_BEST, _credits);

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

    /// <summary>
    /// Write errors are not caught here and reach the caller.
    /// </summary>
    public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Instance, Formatting.Indented));

    public static async UniTask Save_Async()
    {
        string _json = JsonConvert.SerializeObject(Instance, Formatting.Indented);
        string _path = FilePath;
        // Serializing and reading FilePath happen on the calling thread, and only the file write
        // goes to the pool. Unity APIs such as Application.persistentDataPath must be called on
        // the main thread. Changes made after this call are not in this write.
        await UniTask.RunOnThreadPool(() => File.WriteAllText(_path, _json));
    }
}
