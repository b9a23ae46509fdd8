/*
 * Static helpers over Steamworks for user lookups, avatar textures and lobby data. GetAvatar_Async
 * fetches the avatar at the asked size, turns it into an RGBA32 Texture2D with its rows flipped by
 * FlipRows, and keeps it in a cache shared by every caller until AvatarCache_Clear. The lobby
 * helpers read and write lobby data. The joinable state goes both to Steam and under the Joinable
 * key. RefreshAsyncTimeout waits for Steam's data-changed callback for that one lobby.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Steamworks;
using Steamworks.Data;
using UnityEngine;

/// <summary>Helpers over Steam users, avatars and lobbies (its lobby data, joinable flag and seat count).</summary>
public static class LorvotiaSteamUtils
{
    /// <summary>
    /// Also part of the cache key, so each size is cached separately.
    /// </summary>
    public enum AvatarSize
    {
        Small,
        Medium,
        Large,
    }

    const string JoinableKey = "Joinable";

    public static bool IsSteamClientOnline() => SteamClient.IsValid && SteamClient.IsLoggedOn;

    public static Friend GetSteamUser(SteamId _steamId) => new Friend(_steamId);

    public static string GetSteamUserIdName(ulong _steamId) => GetSteamUser(_steamId).Name;

    #region Avatars
    static readonly Dictionary<(ulong, AvatarSize), Texture2D> avatarCache = new Dictionary<(ulong, AvatarSize), Texture2D>();

    public static void AvatarCache_Clear() => avatarCache.Clear();

    /// <summary>The user's Steam avatar as a texture (null when the user has none), cached.</summary>
    public static async UniTask<Texture2D> GetAvatar_Async(SteamId _steamId, AvatarSize _avatarSize)
    {
        // A cached null is returned as well, so a user without an avatar is not asked for again
        // until AvatarCache_Clear.
        if (avatarCache.TryGetValue((_steamId.Value, _avatarSize), out Texture2D cached)) return cached;
        Image? image;
        switch (_avatarSize)
        {
            case AvatarSize.Small: image = await SteamFriends.GetSmallAvatarAsync(_steamId); break;
            case AvatarSize.Medium: image = await SteamFriends.GetMediumAvatarAsync(_steamId); break;
            // Large, and any other value, fetch the large avatar.
            default: image = await SteamFriends.GetLargeAvatarAsync(_steamId); break;
        }
        Texture2D texture = null;
        if (image.HasValue)
        {
            // Four bytes per pixel, matching the RGBA32 format and the row width FlipRows uses.
            texture = new Texture2D((int)image.Value.Width, (int)image.Value.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(FlipRows(image.Value.Data, (int)image.Value.Width, (int)image.Value.Height));
            texture.Apply();
        }
        avatarCache[(_steamId.Value, _avatarSize)] = texture;
        return texture;
    }
    /// <summary>Reverses the row order of RGBA32 pixel data (top-down to bottom-up).</summary>
    static byte[] FlipRows(byte[] _data, int _width, int _height)
    {
        // For a 2x3 image a row is 8 bytes: row 0 (bytes 0 to 7) goes to offset 16, row 2 goes to
        // offset 0, and row 1 stays at 8.
        int rowBytes = _width * 4;
        byte[] flipped = new byte[_data.Length];
        for (int y = 0; y < _height; y++)
            Buffer.BlockCopy(_data, y * rowBytes, flipped, (_height - 1 - y) * rowBytes, rowBytes);
        return flipped;
    }
    #endregion

    #region Lobbies
    public static bool TryGetData(this Lobby _lobby, string _key, out string _value)
    {
        _value = _lobby.GetData(_key);
        // A key set to an empty string counts as missing.
        return !string.IsNullOrEmpty(_value);
    }

    /// <summary>
    /// Keys that are missing on _from leave any value on _to unchanged.
    /// </summary>
    public static void MetaDataCopyTo(Lobby _from, Lobby _to, HashSet<string> _keys)
    {
        foreach (string key in _keys)
            if (_from.TryGetData(key, out string value)) _to.SetData(key, value);
    }

    /// <summary>Nobody may join the lobby any more, and we leave it.</summary>
    public static void Close(Lobby _lobby)
    {
        // The lobby is made unjoinable and private while this client is still in it; Leave comes
        // last.
        _lobby.SetJoinable_meta(false);
        _lobby.SetPrivate();
        _lobby.Leave();
    }

    /// <summary>Sets whether the lobby can be joined, on Steam and in the lobby data browsers read.</summary>
    public static void SetJoinable_meta(this Lobby _lobby, bool _joinable)
    {
        _lobby.SetJoinable(_joinable);
        // GetJoinable returns this string as it is, so readers compare against "1" and "0".
        _lobby.SetData(JoinableKey, _joinable ? "1" : "0");
    }

    public static string GetJoinable(this Lobby _lobby) => _lobby.GetData(JoinableKey);

    public static int GetMaxMembers(this Lobby _lobby) => _lobby.MaxMembers;

    public static void SetMaxMembers(this Lobby _lobby, int _maxMembers) => _lobby.MaxMembers = _maxMembers;

    /// <summary>Asks Steam for the lobby's current data and waits until it came.</summary>
    public static async UniTask RefreshAsync(this Lobby _lobby) => await _lobby.RefreshAsyncTimeout(TimeSpan.FromSeconds(5));

    public static async UniTask<bool> RefreshAsyncTimeout(this Lobby _lobby, TimeSpan _timeout)
    {
        bool refreshed = false;
        void OnDataChanged(Lobby _changed) { if (_changed.Id == _lobby.Id) refreshed = true; }
        // The handler is subscribed before Refresh, so an answer that arrives at once is not
        // missed; the finally block unsubscribes on return, timeout or exception.
        SteamMatchmaking.OnLobbyDataChanged += OnDataChanged;
        try
        {
            _lobby.Refresh();
            DateTime end = DateTime.Now + _timeout;
            while (!refreshed && DateTime.Now < end) await UniTask.Yield();
            // False means the timeout passed first; RefreshAsync drops this result.
            return refreshed;
        }
        finally { SteamMatchmaking.OnLobbyDataChanged -= OnDataChanged; }
    }

    public static string MetaDataDebugString(this Lobby _lobby) =>
        $"Lobby({_lobby.Id.Value}): " + string.Join(", ", _lobby.Data.Select(kv => $"{kv.Key}={kv.Value}"));
    #endregion
}
