/*
 * Static helpers that lock or unlock the room by setting the approval handler's IsUnlocked flag,
 * and return false when no handler instance exists yet.
 */
using Unity.Netcode;
using XtraOps;

namespace DalmeTia
{
    public static class ConnectionApprovalHandlerUtils
    {
        [UnusedAttribute]
        public static bool TryLockRoom()
        {
            if (ConnectionApprovalHandler.Instance == null)
                return false;

            // While locked, CheckApprovalConditions denies every new connection with
            // CRR_RoomLocked.
            ConnectionApprovalHandler.Instance.IsUnlocked = false;
            DebugOps.Warning($"SteamLobbyUtils.TryCloseLobby();");

            return true;
        }

        [UnusedAttribute]
        public static bool TryUnlockRoom()
        {
            if (ConnectionApprovalHandler.Instance == null)
                return false;

            ConnectionApprovalHandler.Instance.IsUnlocked = true;
            DebugOps.Warning($"SteamLobbyUtils.TryOpenLobby();");

            return true;
        }
    }
}
