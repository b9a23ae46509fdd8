/*
 * Forwards Unity lifecycle messages and IForceInitialize's Init to UnityEvents assigned in the
 * Inspector, all gated by one bitmask field. Each callback checks its own bit in ueif with HasFlag
 * and invokes the matching event only when that bit is set. The same check is named in a
 * ConditionalField attribute, which ties the event's Inspector field to its flag. Clearing a bit
 * stops an event from firing but keeps its listeners, so setting the bit again restores it.
 */
using System;
using BraleDor;
using MyBox;
using UnityEngine;
using UnityEngine.Events;

namespace ZaltaTix
{
    /// <summary>
    /// Run various Events set in the Inspector
    /// </summary>
    public class UnityEventInvoker : MonoBehaviour, IForceInitialize
    {
        /// <summary>
        /// Flags enum backed by short, so it has room for 16 bits, of which bits 0 to 12 are used.
        /// Values combine with bitwise OR; for example OnAwake | OnUpdate is 4 + 16 = 20.
        /// </summary>
        [Flags]
        public enum UnityEventInvokerFlags : short
        {
            None = 0,
            OnForceInitialize = 1 << 0, OnValidate = 1 << 1, OnAwake = 1 << 2, OnStart = 1 << 3,
            OnUpdate = 1 << 4, OnFixedUpdate = 1 << 5, OnLateUpdate = 1 << 6,
            OnEnable = 1 << 7, OnDisable = 1 << 8,
            OnButtonA = 1 << 9, OnButtonB = 1 << 10, OnButtonC = 1 << 11, OnButtonD = 1 << 12
        }
        /// <summary>
        /// Bitmask read by every *_IsFlagged check; None (0) turns off all events. OverrideLabel
        /// sets the label shown in the Inspector.
        /// </summary>
        [OverrideLabel("UnityEventInvokerFlags")] public UnityEventInvokerFlags ueif;

        //IForceInitialize
        bool IForceInitialize.ForceInitialize => forceInitialize;
        /// <summary>
        /// Exposed through IForceInitialize.ForceInitialize and defaults to true.
        /// </summary>
        [Header("IForceInitialize"), SerializeField] private bool forceInitialize = true;
        [ConditionalField(true, nameof(OnForceInitialize_IsFlagged))] public UnityEvent OnForceInitialize_UnityEvent;
        /// <summary>
        /// HasFlag is true only when this one bit is set in ueif, whatever other bits are set.
        /// </summary>
        private bool OnForceInitialize_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnForceInitialize);

        //IForceInitialize
        bool IForceInitialize.Initialized { get; set; }
        void IForceInitialize.Init()
        {
            // The null-conditional call skips a null event; a flagged UnityEvent with no listeners
            // invokes nothing.
            if (OnForceInitialize_IsFlagged()) OnForceInitialize_UnityEvent?.Invoke();
        }

        //MonoBehaviour
        [ConditionalField(true, nameof(OnValidate_IsFlagged))] public UnityEvent OnValidate_UnityEvent;
        private bool OnValidate_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnValidate);
        /// <summary>
        /// Unity calls OnValidate in the editor when serialized values load or change, so these
        /// listeners can run outside play mode.
        /// </summary>
        private void OnValidate()
        {
            if (OnValidate_IsFlagged()) OnValidate_UnityEvent?.Invoke();
        }
        [ConditionalField(true, nameof(OnAwake_IsFlagged))] public UnityEvent OnAwake_UnityEvent;
        private bool OnAwake_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnAwake);
        private void Awake()
        {
            if (OnAwake_IsFlagged()) OnAwake_UnityEvent?.Invoke();
        }
        [ConditionalField(true, nameof(OnStart_IsFlagged))] public UnityEvent OnStart_UnityEvent;
        private bool OnStart_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnStart);
        private void Start()
        {
            if (OnStart_IsFlagged()) OnStart_UnityEvent?.Invoke();
        }
        [ConditionalField(true, nameof(OnUpdate_IsFlagged))] public UnityEvent OnUpdate_UnityEvent;
        private bool OnUpdate_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnUpdate);
        /// <summary>
        /// Update, FixedUpdate and LateUpdate check the flag again on every call, so a change to
        /// ueif at runtime takes effect on the next frame or physics step.
        /// </summary>
        private void Update()
        {
            if (OnUpdate_IsFlagged()) OnUpdate_UnityEvent?.Invoke();
        }
        [ConditionalField(true, nameof(OnFixedUpdate_IsFlagged))] public UnityEvent OnFixedUpdate_UnityEvent;
        private bool OnFixedUpdate_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnFixedUpdate);
        private void FixedUpdate()
        {
            if (OnFixedUpdate_IsFlagged()) OnFixedUpdate_UnityEvent?.Invoke();
        }
        [ConditionalField(true, nameof(OnLateUpdate_IsFlagged))] public UnityEvent OnLateUpdate_UnityEvent;
        private bool OnLateUpdate_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnLateUpdate);
        private void LateUpdate()
        {
            if (OnLateUpdate_IsFlagged()) OnLateUpdate_UnityEvent?.Invoke();
        }
        
        [ConditionalField(true, nameof(OnEnable_IsFlagged))] public UnityEvent OnEnable_UnityEvent;
        private bool OnEnable_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnEnable);
        /// <summary>
        /// OnEnable runs before Start and, like OnDisable, can fire many times as the object is
        /// turned on and off.
        /// </summary>
        private void OnEnable()
        {
            if (OnEnable_IsFlagged()) OnEnable_UnityEvent?.Invoke();
        }
        [ConditionalField(true, nameof(OnDisable_IsFlagged))] public UnityEvent OnDisable_UnityEvent;
        private bool OnDisable_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnDisable);
        private void OnDisable()
        {
            if (OnDisable_IsFlagged()) OnDisable_UnityEvent?.Invoke();
        }

        /// <summary>
        /// Shown when the OnButtonA bit is set.
        /// </summary>
        [ConditionalField(true, nameof(OnButtonA_IsFlagged))] public UnityEvent OnButton;
        private bool OnButtonA_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnButtonA);

        [ConditionalField(true, nameof(OnButtonB_IsFlagged))] public UnityEvent OnButtonB_UnityEvent;
        private bool OnButtonB_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnButtonB);

        [ConditionalField(true, nameof(OnButtonC_IsFlagged))] public UnityEvent OnButtonC_UnityEvent;
        private bool OnButtonC_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnButtonC);

        [ConditionalField(true, nameof(OnButtonD_IsFlagged))] public UnityEvent OnButtonD_UnityEvent;
        private bool OnButtonD_IsFlagged() => ueif.HasFlag(UnityEventInvokerFlags.OnButtonD);
    }
}
