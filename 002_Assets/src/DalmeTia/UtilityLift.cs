/*
 * Moves a lift between a closed and an open local position with async UniTask routines, syncing
 * its shelf slot's stored utility every frame. Call runs an eased rise and then a damped bounce,
 * and marks the lift present. If asked, Call also starts a watcher that waits for the slot to fill
 * and then empty, and then triggers AutoDismiss. Dismiss and AutoDismiss return the lift to
 * closed, clear GameLogic's OngoingDelivery flag and have the slot destroy its stored utility.
 * Call, Dismiss and AutoDismiss share moveRoutineCts, so each new move replaces the token the
 * previous move listens to.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VInspector;
using MyBox;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;
using TMPro;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using XtraOps;                      //! Ops.

namespace DalmeTia
{
    public class UtilityLift : MonoBehaviour
    {
		[Header( "UtilityLift" )]
		[SerializeField, ReadOnly] bool isPresent;
		public bool IsPresent => isPresent;
        [SerializeField, MustBeAssigned] Locker shelfSlot;
        public Locker ShelfSlot => shelfSlot;
		[SerializeField] Vector3 positionClosed;
		[SerializeField] Vector3 positionOpen;
        public void SetPositionClosed( Vector3 position ) => positionClosed = position;
        public Vector3 GetPositionClosed() => positionClosed;
        public void SetPositionOpen( Vector3 position ) => positionOpen = position;
        public Vector3 GetPositionOpen() => positionOpen;
		/// <summary>
		/// Fraction of the remaining gap closed per fixed step in AutoDismiss_RT, not a distance
		/// per second.
		/// </summary>
		[SerializeField] float speed = 0.125f;
		[SerializeField] int timef = 50;
        /// <summary>
        /// Call splits this into two equal phases, so 1 second gives a 0.5 s rise and a 0.5 s
        /// bounce.
        /// </summary>
        [SerializeField] float travelSec = 1f;
        /// <summary>
        /// Dismiss reads this as 50 ticks per second, halved per phase: 50 gives 50/2/50 = 0.5 s
        /// each. AutoDismiss passes it to GameLogic.ScaledTime as a fixed-step loop count.
        /// </summary>
        [SerializeField] int dismissTicks = 50;
        //! SFX.
        [Header("SFX")]
        [SerializeField] AudioSFX sfxCall;
        [SerializeField] AudioSFX sfxArrived;
        [SerializeField] AudioSFX sfxDismissed;
		//! Camera Config.
		[Header("Camera Config")]
		[SerializeField, MustBeAssigned] Camera cameraRef;
        public Camera CameraRef => cameraRef;
		//! Counter.
		[SerializeField] TextMeshPro counter;
        [SerializeField, ReadOnly] int counterValue;
        //! Bounce Parameters.
        [Header("Bounce Parameters")]
        [SerializeField] float bounce_elerpSteepness = 0.05f;
        [SerializeField] float bounce_power = 0.05f;
        [SerializeField] float bounce_freq = 8f;
        [SerializeField] float bounce_dampening = 4f;
        /// <summary>
        /// Stores the value and shows it between dashes, so 3 displays "-3-". With no text
        /// assigned, the stored value is left unchanged as well.
        /// </summary>
        public void UpdateCounter( int _value )
        {
            if ( counter == null ) return;

            counterValue = _value;
            counter.text = string.Format( "-{0}-", counterValue );
        }
        /// <summary>
        /// Decrements and redraws through UpdateCounter, so 5 becomes "-4-".
        /// </summary>
        public void Countdown()
        {
            if ( counter == null ) return;

            counterValue -= 1;
            UpdateCounter( counterValue );
        }
        [SerializeField] float utilityFloatDistance = 0.33333334f;
        public float UtilityFloatDistance => utilityFloatDistance;
        public void Call( bool _allowDismissButton, bool _allowAutoDismiss, bool _disableInputAfterDismissal )
        {
			UniTaskOps.ReplaceCTS( ref moveRoutineCts, this );
            CallBounce_RT( _allowAutoDismiss, _disableInputAfterDismissal, moveRoutineCts.Token ).Forget();
        }
		System.Threading.CancellationTokenSource moveRoutineCts;
		bool isCalling;
        /// <summary>
        /// The delivery flag is raised before any motion and is cleared only by the dismiss
        /// routines. isCalling lets Dismiss run while the lift is still travelling.
        /// </summary>
        async UniTaskVoid CallBounce_RT( bool _allowAutoDismiss, bool _disableInputAfterDismissal, System.Threading.CancellationToken _token )
        {
			try
			{
				GameLogic.Instance.OngoingDelivery = true;
				isCalling = true;
				//! Start.
				float duration = travelSec / 2;
				float elapsed = 0;
				float f = 0;
				while ( elapsed < duration )
				{
					// elapsed/duration runs from 0 toward 1 and ELerp shapes it, so the lift eases
					// from closed to open.
					f = Ops.ELerp( 0, 1, elapsed / duration, bounce_elerpSteepness );
					transform.localPosition = Vector3.Lerp( positionClosed, positionOpen, f );
					ShelfSlot.SyncStoredUtilityPosition();
					// When the yield reports cancellation, the routine exits where it is, leaving
					// isCalling true and isPresent unchanged.
					if ( await UniTaskOps.Yield_SCT( _token, PlayerLoopTiming.Update ) ) return;

					elapsed += Time.deltaTime;
				}
				//! SFX.
				if ( sfxArrived.audioClip != null ) SFXSourcePool.Instance.SpawnSFX( transform.position, sfxArrived );
				//! Elasticity.
				elapsed = 0;
				f = 0;
				while ( elapsed < duration )
				{
					f = Ops.BounceCurve( bounce_power, bounce_freq, bounce_dampening, elapsed / duration );
					transform.localPosition = Vector3.Lerp( positionOpen, positionClosed, f );
					ShelfSlot.SyncStoredUtilityPosition();
					if ( await UniTaskOps.Yield_SCT( _token, PlayerLoopTiming.Update ) ) return;

					elapsed += Time.deltaTime;
				}
				transform.localPosition = positionOpen;
				isPresent = true;
				isCalling = false;
				//! Static.
				if ( _allowAutoDismiss ) AwaitAutoDismiss( _disableInputAfterDismissal );
			}
			catch ( Exception e ) { LogError( $"{e}" ); LogError( $"BREAK!" ); }
		}
        //* Call UtilityLift to Dismiss.
        public void Dismiss()
        {
			UniTaskOps.ReplaceCTS( ref moveRoutineCts, this );
            DismissBounce_RT( moveRoutineCts.Token ).Forget();
        }
        async UniTaskVoid DismissBounce_RT( System.Threading.CancellationToken _token )
        {
			try
			{
				//! Skip if lift is neither opened nor on its way.
				if ( !isPresent && !isCalling ) return;
				isCalling = false;
				//! SFX.
				SFXSourcePool.Instance.SpawnSFX( transform.position, sfxCall );
				//! Start.
				float elapsed = 0;
				float f = 0;
				float duration = dismissTicks/2f/50f;
				while ( elapsed < duration )
				{
					f = Ops.ELerp( 0, 1, elapsed / duration, bounce_elerpSteepness );
					transform.localPosition = Vector3.Lerp( positionOpen, positionClosed, f );
					ShelfSlot.SyncStoredUtilityPosition();
					// Unlike Call, this yield is also given this component.
					if ( await UniTaskOps.Yield_WhileAlive( _token, this, PlayerLoopTiming.Update ) ) return;

					elapsed += Time.deltaTime;
				}
				//! SFX.
				SFXSourcePool.Instance.SpawnSFX( transform.position, sfxDismissed );
				//! Elasticity.
				elapsed = 0;
				f = 0;
				while ( elapsed < duration )
				{
					f = Ops.BounceCurve( bounce_power, bounce_freq, bounce_dampening, elapsed / duration );
					// Mirrors Call's bounce, lerping closed toward open by the curve, before the
					// snap to closed.
					transform.localPosition = Vector3.Lerp( positionClosed, positionOpen, f );
					ShelfSlot.SyncStoredUtilityPosition();
					if ( await UniTaskOps.Yield_WhileAlive( _token, this, PlayerLoopTiming.Update ) ) return;

					elapsed += Time.deltaTime;
				}
				transform.localPosition = positionClosed;
				isPresent = false;
				GameLogic.Instance.OngoingDelivery = false;
				//! Destroy Stored Utility.
				shelfSlot.TryDestroyStoredUtility();
			}
			catch ( Exception e ) { LogError( $"{e}" ); LogError( $"BREAK!" ); }
        }
		void AwaitAutoDismiss( bool _disableInputAfterDismissal )
		{
			// Uses its own source, so replacing moveRoutineCts in Dismiss or AutoDismiss does not
			// stop this watcher.
			UniTaskOps.ReplaceCTS( ref awaitAutoDismissRoutineCts, this );
			AwaitAutoDismiss_RT( _disableInputAfterDismissal, awaitAutoDismissRoutineCts.Token ).Forget();
		}
        System.Threading.CancellationTokenSource awaitAutoDismissRoutineCts;
		async UniTaskVoid AwaitAutoDismiss_RT( bool _disableInputAfterDismissal, System.Threading.CancellationToken _token )
		{
			try
			{
				//! Wait until ShelfSlot.StoredUtility != null.
				for ( int i = 0; i < 50; i++ )
				{
					if ( ShelfSlot.StoredUtility != null ) break; else if ( await UniTaskOps.Yield_SCT( _token, PlayerLoopTiming.FixedUpdate ) ) return;
				}
				if ( ShelfSlot.StoredUtility == null ) { if ( await UniTaskOps.Yield_SCT( _token, PlayerLoopTiming.FixedUpdate ) ) return; }
				//! Await Utility deactivation.
				Log( $"AwaitAutoDismiss_RT()| Awaiting shelfSlot to be empty..." );
				while ( ShelfSlot.StoredUtility != null )
				{
					if ( await UniTaskOps.Yield_SCT( _token, PlayerLoopTiming.FixedUpdate ) ) return;
				}
				AutoDismiss( _disableInputAfterDismissal );
			}
			catch ( Exception e ) { LogError( $"{e}" ); LogError( $"BREAK!" ); }
		}
        //* Call ShelfSlot to Dismiss UtilityLift.
        public void AutoDismiss( bool _disableInputAfterDismissal )
        {
            // Cancels and disposes the old move source, then makes a new one that is cancelled
            // when this object is destroyed.
            if ( moveRoutineCts != null ) { moveRoutineCts.Cancel(); moveRoutineCts.Dispose(); }
            moveRoutineCts = new System.Threading.CancellationTokenSource();
            moveRoutineCts.RegisterRaiseCancelOnDestroy( this );
            AutoDismiss_RT( _disableInputAfterDismissal, moveRoutineCts.Token ).Forget();
        }
        async UniTaskVoid AutoDismiss_RT( bool _disableInputAfterDismissal, System.Threading.CancellationToken _token )
        {
			try
			{
				//! Destroy Stored Utility.
				shelfSlot.TryDestroyStoredUtility();
				//! Start.
				for ( int i = 0; i < GameLogic.ScaledTime( dismissTicks ); i++ )
				{
					transform.localPosition = Vector3.Lerp( transform.localPosition, positionClosed, speed );
					if ( await UniTaskOps.Yield_SCT( _token, PlayerLoopTiming.FixedUpdate ) ) return;
				}
				transform.localPosition = positionClosed;
				//! Wait until Utility is destroyed.
				while ( Utility.HeldUtility != null )
				{
					if ( await UniTaskOps.Yield_SCT( _token, PlayerLoopTiming.FixedUpdate ) ) return;
				}
				isPresent = false;
				GameLogic.Instance.OngoingDelivery = false;
			}
			catch ( Exception e ) { LogError( $"{e}" ); LogError( $"BREAK!" ); }
        }
        /// <summary>
        /// A static flag, shared by every lift, that gates all three log helpers.
        /// </summary>
        [SerializeField, ShowInInspector] public static bool s_debugLog = true;
        [Foldout("DEBUG OPTIONS")]
		byte f_do;
		/// <summary>
		/// Logs only when the dev console is enabled and s_debugLog is set. The routines' catch
		/// blocks report through LogError, so with either gate off their errors are not shown.
		/// </summary>
		void Log( string _message ) { if ( !GameConfig.IsDevConsoleEnabled() ) return; if ( !s_debugLog ) return; BraleDor.DebugConsole.Log( GetType(), _message, gameObject, true, false, true ); }
		void LogWarning( string _message ) { if ( !GameConfig.IsDevConsoleEnabled() ) return; if ( !s_debugLog ) return; BraleDor.DebugConsole.LogWarning( GetType(), _message, gameObject, true, false, true ); }
		void LogError( string _message ) { if ( !GameConfig.IsDevConsoleEnabled() ) return; if ( !s_debugLog ) return; BraleDor.DebugConsole.LogError( GetType(), _message, gameObject, true, false, true ); }
    }
}
