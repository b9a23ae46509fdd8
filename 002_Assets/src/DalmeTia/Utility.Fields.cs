/*
 * Holds the Utility's inspector settings and its dev-console logging helpers: the storage, discard
 * and crowbar rules, the camera, burnaway, fade and hold settings of its cinematics, the localized
 * inspection texts, and the card type the server revealed to this client.
 */
using System;
using BraleDor;
using LocalizationManagerRuntime;
using Unity.Netcode;
using UnityEngine;
using XtraOps;

namespace DalmeTia
{
    public partial class Utility : NetworkBehaviour, IInteractable
    {
        [Multiline, SerializeField] private string _desc = "";
        [SerializeField] private bool reportMissingTranslation = true;

        [Header("Rules")]
        [SerializeField, Tooltip("May be stored in a locker.")] private bool allowStorage = true;
        [SerializeField, Tooltip("May be thrown in the trash bin.")] private bool allowDiscard = true;
        [SerializeField] private bool allowCrowbarUseDuringDeliveries = true;

        [Header("Cinematics")]
        [SerializeField, Tooltip("Where the camera looks at the utility from (local to the utility).")] private Vector3 utility_lookFromLocalPoint = new Vector3(0f, 0.5f, -0.5f);
        /// <summary>
        /// Counted in physics ticks, so the burnaway's real length follows the fixed timestep.
        /// </summary>
        [SerializeField, Tooltip("Physics ticks the burnaway lasts.")] private int burnSpeed = 50;
        /// <summary>
        /// These renderers are the ones faded together, so a model left out of this list stays
        /// visible while the others fade.
        /// </summary>
        [SerializeField, Tooltip("Every renderer of the models that fade in and out.")] private Renderer[] renderers = new Renderer[0];
        [SerializeField] private Vector3 holdLocalPos;
        /// <summary>
        /// Values stay strings. A Vector3 entry such as "0,0.5,-0.5" must be split and parsed by
        /// whatever reads it.
        /// </summary>
        [SerializeField, Tooltip("Cinematic settings read by key (Vector3 values as \"x,y,z\").")] private UDictionary<string, string> metaData = new UDictionary<string, string>();

        [SerializeField] private Lowk LK_InspectText_Utility_DeliveryBlock = new Lowk { TableName = "Inspection Text", EntryKeyName = "Cannot use this during delivery!" };
        [SerializeField] private Lowk LK_InspectText_Utility_LockerDesc = new Lowk { TableName = "Inspection Text", EntryKeyName = "LOCKER\nStore utility" };

        /// <summary>The card type the server revealed to this client (Null while none was).</summary>
        private AcreCard.AcreEvents serverSideCardType = AcreCard.AcreEvents.Null;

        [Serializable]
        private class Config_DebugProperties { }

        /// <summary>The animation slots of a player's <see cref="CinematicRig"/> the utilities play.</summary>
        private enum AnimationName { Idle = 0, Water_ThirdPerson = 9, Place = 10 }
        private enum INTERACTION_TYPE { UTILITY = 9 }
        private enum ALL_ANIMATIONS { IDLE1 = 0 }

        /// <summary>
        /// All three helpers return early unless the dev console is enabled, and pass this
        /// GameObject as context, so a log entry points at the utility that wrote it.
        /// </summary>
        private void Log(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled()) return;
            DebugConsole.Log(GetType(), _message, gameObject);
        }

        private void LogWarning(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled()) return;
            DebugConsole.LogWarning(GetType(), _message, gameObject);
        }

        private void LogError(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled()) return;
            DebugConsole.LogError(GetType(), _message, gameObject);
        }
    }
}
