using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>A client of the room and the Steam user behind it.</summary>
[Serializable]
public struct SteamLobbyClient
{
    public ulong ClientId;
    public ulong SteamId;
    public string SteamName;

    /// <summary>
    /// The avatar is looked up by SteamId, not ClientId, and arrives asynchronously.
    /// </summary>
    public UniTask<Texture2D> GetAvatarTex2D(LorvotiaSteamUtils.AvatarSize _avatarSize) => LorvotiaSteamUtils.GetAvatar_Async(SteamId, _avatarSize);
}
