/*
 * Moves UI focus away from this Selectable when it gets selected, to another Selectable chosen by
 * screen-space direction and world-space distance. OnSelect either deflects to a fallback target
 * or calls the auto-focus path. That path resolves a search root, gathers and filters the
 * Selectables below it, then picks the nearest (or farthest) one within range and inside an
 * angular cone around the requested direction. The pick is handed to BullyEventSystem, which
 * re-selects it over several frames. When nothing qualifies, the nearest path falls back to the
 * parent's Selectable while the farthest path only warns.
 */
using Cysharp.Threading.Tasks;
using MyBox;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XtraOps;
using VInspector;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;


namespace BraleDor
{
	/// <summary>
	/// Requiring a Selectable means Start can normally find thisSelectable on the same GameObject.
	/// This component also excludes its own object from searches, because the candidate filter
	/// drops every Selectable that carries a UISelectableAutoNav.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.UI.Selectable))]
	public class UISelectableAutoNav : MonoBehaviour, ISelectHandler
	{
		/// <summary>
		/// Direction used by the parameterless auto-focus calls and by OnSelect; the four
		/// directional callbacks ignore it.
		/// </summary>
		[Tooltip("(None = any direction)")]
		[SerializeField, ReadOnly(nameof(afns))] private OpsVector2.Direction8 navDirection = OpsVector2.Direction8.None;
		/// <summary>
		/// Master switch: when false, AutoFocusNearestSelectable returns immediately, so OnSelect
		/// does nothing unless it deflects.
		/// </summary>
		[SerializeField, OverrideLabel("Auto Focus Nearest Selectable")] private bool afns = true;
		[Tooltip("Select farthest object instead of nearest.")]
		[SerializeField, ReadOnly(nameof(afns))] private bool selectFarthest = false;
		/// <summary>
		/// Number of parent hops when root is unset. The walk stops early at the hierarchy top, and
		/// 0 searches from this transform itself.
		/// </summary>
		[Tooltip("Used in case root is not assigned.\nScript will navigate up the hierarchy and use the resulting GameObject as the search scope.\n*(1 = this.parent)\n*(2 = this.parent.parent)\n*(3 = this.parent.parent.parent)...")]
		[SerializeField, ReadOnly(nameof(afns), nameof(root))] private ushort searchScope = 2;
		[Tooltip("Defines starting point of the object search within the scene hierarchy.")]
		[SerializeField, ReadOnly(nameof(afns))] private Transform root = null;
		/// <summary>
		/// First link of GetRefCamera's chain: this camera, then Camera.current, then Camera.main.
		/// </summary>
		[Tooltip("Camera to use instead of Camera.current or Camera.main.")]
		[SerializeField, ReadOnly(nameof(afns))] private Camera defaultCamera = null;
		/// <summary>
		/// Compared by Contains against every candidate in each search.
		/// </summary>
		[Tooltip("Selectables that are exempt from the search. Typically used to ignore self.")]
		[SerializeField] private Selectable[] ignoreSelectables = null;
		/// <summary>
		/// Cutoff on 3D world-space distance from this transform; zero or negative makes every
		/// search fail at once.
		/// </summary>
		[SerializeField, ReadOnly(nameof(afns))] private float worldSpaceSearchRange = 1f;
		/// <summary>
		/// Full cone width; each side of the direction gets half, so 90 allows candidates up to 45°
		/// off-axis.
		/// </summary>
		[SerializeField, ReadOnly(nameof(afns)), Tooltip("Defines field of view to search within a given direction.")] private float angleDegSearchRange = 90f;
		[Tooltip("Set to false by default because screen dimensions don't seem accurate. (fixed i think.)")]
		[SerializeField, ReadOnly(nameof(afns))] private bool selectablesMustBeOnScreen = false;
		/// <summary>
		/// Excludes only the direct parent's Selectable, and only when a parent exists.
		/// </summary>
		[SerializeField, ReadOnly(nameof(afns)), Tooltip("Prevents parent from using this to navigate to itself.")] private bool ignoreParent = true;
		[SerializeField, ReadOnly(nameof(afns)), Tooltip("Avoids navigating to InputFields.")] private bool ignoreInputFields = true;
		[SerializeField, ReadOnly(nameof(afns)), Tooltip("Avoids navigating to Scrollbars.")] private bool ignoreScrollbars = true;
		[SerializeField, Tooltip("Avoids navigating to Selectables that have \"Interactable\" toggled off."), ReadOnly(nameof(afns))] private bool ignoreUninteractableSelectables = true;
		[Tooltip("Avoids navigating to SelectionForcers. \n(In case they get in the way.)"), SerializeField, ReadOnly(nameof(afns))] private bool ignoreSelectionForcers = true;
		/// <summary>
		/// Checked in OnSelect together with the component's enabled state and
		/// thisSelectable.interactable.
		/// </summary>
		[Tooltip("Deflect navigation if THIS Selectable is uninteractable.")]
		[SerializeField] private bool deflectNavigationIfUninteractable = false;
		[SerializeField, ConditionalField(nameof(deflectNavigationIfUninteractable)), Tooltip("Selectable to reference when deflecting navigation to this Selectable. If unassigned, selection deflection will reference parent Selectable instead.")] private Selectable fallbackTarget = null;
		/// <summary>
		/// Interactable state read by OnSelect; filled in by Start when left empty.
		/// </summary>
		[Tooltip("Used in DeflectNavigation().")]
		[SerializeField, MustBeAssigned] private UnityEngine.UI.Selectable thisSelectable = null;
		/// <summary>
		/// Static, so one value is shared by every instance; it gates Log, LogWarning and LogError
		/// alongside the dev-console check.
		/// </summary>
		[ShowInInspector] [SerializeField] public static bool s_debugLog = true;
		public static bool s_redirectLogs = false;



		[Foldout("DEBUG OPTIONS")]
		private byte f_do = 0;



		/// <summary>
		/// Null checks run in order, so an assigned defaultCamera always wins over the scene
		/// cameras.
		/// </summary>
		private Camera GetRefCamera() =>
			defaultCamera != null ? defaultCamera :
			Camera.current != null ? Camera.current :
			Camera.main;

		/// <summary>
		/// Entry point for nearest-in-direction focus; returns early when auto-focus is off and
		/// routes to the farthest variant when selectFarthest is set.
		/// </summary>
		public void AutoFocusNearestSelectable(OpsVector2.Direction8 _direction)
		{
			if (!afns) { return; }
			if (selectFarthest) { AutoFocusFarthestSelectable(_direction); return; }

			// The selection runs as a fire-and-forget task, so this method returns before the
			// target is actually selected.
			if (TryGetNearestScreenSpaceSelectable(_direction, worldSpaceSearchRange, angleDegSearchRange, out Selectable result))
				BullyEventSystem(result).Forget();
			else TryFallbackToParent($"AutoFocusNearestSelectable(): Couldn't find selectable (_direction:{_direction}).");
		}

		/// <summary>
		/// Parameterless overload usable from UnityEvents; it reads the serialized navDirection.
		/// </summary>
		[UnityEventCallback]
		public void AutoFocusNearestSelectable() => AutoFocusNearestSelectable(navDirection);



		/// <summary>
		/// Skips the afns check that the nearest variant makes. A failed search logs a warning and
		/// does not fall back to the parent.
		/// </summary>
		public void AutoFocusFarthestSelectable(OpsVector2.Direction8 _direction)
		{
			if (TryGetFarthestScreenSpaceSelectable(_direction, worldSpaceSearchRange, angleDegSearchRange, out Selectable result))
				BullyEventSystem(result).Forget();
			else LogWarning("Couldn't find selectable.");
		}

		[UnityEventCallback]
		public void AutoFocusFarthestSelectable() => AutoFocusFarthestSelectable(navDirection);



		/// <summary>
		/// Fixed-direction wrappers for UnityEvent wiring; each goes through the nearest path and
		/// its afns and selectFarthest checks.
		/// </summary>
		[UnityEventCallback] 
		public void AutoFocusNearestSelectable_Left() => AutoFocusNearestSelectable(OpsVector2.Direction8.Left);

		[UnityEventCallback]
		public void AutoFocusNearestSelectable_Right() => AutoFocusNearestSelectable(OpsVector2.Direction8.Right);

		[UnityEventCallback]
		public void AutoFocusNearestSelectable_Up() => AutoFocusNearestSelectable(OpsVector2.Direction8.Up);

		[UnityEventCallback]
		public void AutoFocusNearestSelectable_Down() => AutoFocusNearestSelectable(OpsVector2.Direction8.Down);



		/// <summary>
		/// Re-applies the selection once per frame, so a selection overwritten by other code in the
		/// same frames gets restored. It stops once the target is current, the target is destroyed,
		/// the yield helper reports true, or _ticks iterations pass (25 by default).
		/// </summary>
		public async UniTaskVoid BullyEventSystem(Selectable _selectable, int _ticks = 25)
		{
			// Ties the yields to this component's lifetime, so destroying it ends the loop.
			var ctod = this.GetCancellationTokenOnDestroy();

			for (int i = 0; i < _ticks; i++)
			{
				// The target is checked only after waiting a frame, so the first
				// SetSelectedGameObject happens at the earliest one yield after the call.
				if (await UniTaskOps.Yield_SCT(ctod)) return;

				// break if destroyed
				if (_selectable == null) { return; }

				// break if already selected
				if (EventSystem.current.currentSelectedGameObject == _selectable.gameObject)
				{ return; }

				// punch it in the face
				if (!EventSystem.current.alreadySelecting)
					EventSystem.current.SetSelectedGameObject(_selectable.gameObject);
			}
		}



		/// <returns> Whether search was completed successfully </returns>
		private bool TryGetNearestScreenSpaceSelectable(OpsVector2.Direction8 _direction, float _worldSpaceMaxRange, float _angleDegThreshold, out Selectable _result)
		{
			// _result is assigned first, so callers see null on every false return.
			_result = null;
			if (_worldSpaceMaxRange <= 0) { return false; }

			// An assigned root overrides searchScope entirely.
			Transform rootTransform = root;

			if (root == null)
			{
				rootTransform = transform;

				// Example: with searchScope 2 and a parent chain this → A → B → C, the root
				// becomes B; if A had no parent, it stops at A.
				for (int i = 0; i < searchScope; i++)
				{
					if (rootTransform.parent == null) break;

					rootTransform = rootTransform.parent;
				}
			}

			// GetComponentsInChildren(true) includes inactive objects, which the activeInHierarchy
			// filter then removes. Each ignore filter passes everything when its flag is off and
			// applies its test when on. The result holds GameObjects because the screen-space
			// search works on transforms.
			List<GameObject> gameObjects = rootTransform.GetComponentsInChildren<Selectable>(true)
				.Where(x => !ignoreSelectables.Contains(x))		// ignore listed selectables
				.Where(x => !x.TryGetComponent(out UISelectableAutoNav _))		// ignore any UISelectableAutoNav types

				.Where(x => !ignoreParent || ignoreParent && (transform.parent != null ? x.transform != transform.parent : true))		// ignore parent

				.Where(x => !ignoreInputFields || ignoreInputFields && (!x.TryGetComponent(out InputField ipf) && !x.TryGetComponent(out TMPro.TMP_InputField tmp)))		// ignore input fields

				.Where(x => !ignoreScrollbars || ignoreScrollbars && !x.TryGetComponent(out Scrollbar _))		// ignore scrollbars

				.Where(x => !ignoreUninteractableSelectables || ignoreUninteractableSelectables && x.interactable)		// ignore uninteractable selectables

				.Where(x => !ignoreSelectionForcers || ignoreSelectionForcers && !x.TryGetComponent(out UISelectionForcer _))		// ignore selection forcers

				.Select(x => x.gameObject)

				.Where(go => go.activeInHierarchy)

			.ToList();


			// The direction enum becomes a 2D vector that TryFindClosestGameObjectInScreenSpace
			// normalizes and compares against.
			Vector2 direction = OpsVector2.DirectionToVector(_direction);

			GameObject nearestObject = null;

			Camera refCamera = GetRefCamera();
			if (TryFindClosestGameObjectInScreenSpace
				(camera: refCamera, _worldSpacePosition: transform.position, _screenSpaceDirection: direction, _worldSpaceMaxRange: _worldSpaceMaxRange,
				_angleDegThreshold: _angleDegThreshold, gameObjects, ref nearestObject)
				)
			{
				// The winner came from a Selectable, so GetComponent finds one on its GameObject.
				_result = nearestObject.GetComponent<UnityEngine.UI.Selectable>();
				return true;
			}

			return false;
		}




		/// <summary>
		/// Candidates are ranked by world-space distance but gated by screen-space angle and a
		/// world-space range. The winner is the in-range, in-cone candidate with the smallest
		/// distance. _result is left untouched unless a winner exists.
		/// </summary>
		private bool TryFindClosestGameObjectInScreenSpace
		(Camera camera, Vector3 _worldSpacePosition, Vector2 _screenSpaceDirection, float _worldSpaceMaxRange,
		float _angleDegThreshold, List<GameObject> gameObjects, ref GameObject _result)
		{
			if (_worldSpaceMaxRange <= 0) { return false; }

			// A zero vector stays zero after normalizing, and the cone test below is then skipped,
			// so any in-range candidate qualifies.
			Vector2 comparedDirection = _screenSpaceDirection.normalized;

			// Starting at MaxValue lets the first qualifying candidate always win its comparison.
			float closestDistance = float.MaxValue;
			GameObject closestObject = null;

			float distance;
			// Only x and y of the projected point are kept, so depth never affects the direction
			// test.
			Vector2 screenSpaceOrigin = camera.WorldToScreenPoint(_worldSpacePosition);
			Vector2 screenSpaceTarget;
			Vector3 targetPosition;
			Vector2 screenSpaceDirection;
			Vector2 normalizedScreenSpaceDirection;

			// Half the full cone: 90 gives 45° on each side of the direction.
			float halfTheAngleThreshold = _angleDegThreshold / 2;


			foreach (GameObject go in gameObjects)
			{
				// Range is measured in 3D world units, independent of how far apart objects appear
				// on screen.
				distance = OpsVector3.DistanceTo(_worldSpacePosition, go.transform.position);
				if (distance > _worldSpaceMaxRange) { continue; }


				// Optional extra filter that runs before projection, using the same reference
				// camera.
				if (selectablesMustBeOnScreen)
					if (!CameraOps.IsWorldPointOnScreen(camera, go.transform.position)) { continue; }

				targetPosition = camera.WorldToScreenPoint(go.transform.position);
				screenSpaceTarget = new Vector2(targetPosition.x, targetPosition.y);

				// Vector on screen from this object to the candidate, in pixels.
				screenSpaceDirection = screenSpaceTarget - screenSpaceOrigin;
				normalizedScreenSpaceDirection = screenSpaceDirection.normalized;

				// Angle between the unit vectors is acos of their dot product. Example: direction
				// (1,0) and offset (10,10) give dot ≈ 0.707 and 45°, which passes a 45° half-cone.
				// A candidate at the same screen point normalizes to zero, giving dot 0 and 90°,
				// which a 45° half-cone rejects.
				if (comparedDirection != Vector2.zero && (Mathf.Acos(Vector2.Dot(comparedDirection, normalizedScreenSpaceDirection)) * Mathf.Rad2Deg) > halfTheAngleThreshold)
				{ continue; }


				// A strict less-than keeps the earliest of equally distant candidates, in
				// hierarchy order.
				if (distance < closestDistance)
				{
					closestDistance = distance;
					closestObject = go;
				}
			}


			// No candidate survived the range, screen and cone filters.
			if (closestObject == null) { return false; }

			_result = closestObject;
			return true;
		}
		/// <summary>
		/// Same root resolution and filter chain as the nearest search; only the ranking helper
		/// differs.
		/// </summary>
		private bool TryGetFarthestScreenSpaceSelectable(OpsVector2.Direction8 _direction, float _worldSpaceMaxRange, float _angleDegThreshold, out Selectable _result)
		{
			_result = null;
			if (_worldSpaceMaxRange <= 0) { return false; }

			Transform rootTransform = root;

			if (root == null)
			{
				rootTransform = transform;

				for (int i = 0; i < searchScope; i++)
				{
					if (rootTransform.parent == null) break;

					rootTransform = rootTransform.parent;
				}
			}

			List<GameObject> gameObjects = rootTransform.GetComponentsInChildren<Selectable>(true)
				.Where(x => !ignoreSelectables.Contains(x))     // ignore listed selectables
				.Where(x => !x.TryGetComponent(out UISelectableAutoNav _))      // ignore any UISelectableAutoNav types

				.Where(x => !ignoreParent || ignoreParent && (transform.parent != null ? x.transform != transform.parent : true))       // ignore parent

				.Where(x => !ignoreInputFields || ignoreInputFields && (!x.TryGetComponent(out InputField ipf) && !x.TryGetComponent(out TMPro.TMP_InputField tmp)))     // ignore input fields

				.Where(x => !ignoreScrollbars || ignoreScrollbars && !x.TryGetComponent(out Scrollbar _))       // ignore scrollbars

				.Where(x => !ignoreUninteractableSelectables || ignoreUninteractableSelectables && x.interactable)      // ignore uninteractable selectables

				.Where(x => !ignoreSelectionForcers || ignoreSelectionForcers && !x.TryGetComponent(out UISelectionForcer _))      // ignore selection forcers

				.Select(x => x.gameObject)

				.Where(go => go.activeInHierarchy)

			.ToList();


			Vector2 direction = OpsVector2.DirectionToVector(_direction);

			GameObject farthestObject = null;

			Camera refCamera = GetRefCamera();
			if (TryFindFarthestGameObjectInScreenSpace
				(camera: refCamera, _worldSpacePosition: transform.position, _screenSpaceDirection: direction, _worldSpaceMaxRange: _worldSpaceMaxRange,
				_angleDegThreshold: _angleDegThreshold, gameObjects, ref farthestObject)
				)
			{
				_result = farthestObject.GetComponent<UnityEngine.UI.Selectable>();
				return true;
			}

			return false;
		}
		/// <summary>
		/// Mirrors the closest search with the comparison reversed, returning the qualifying
		/// candidate with the largest world-space distance.
		/// </summary>
		private bool TryFindFarthestGameObjectInScreenSpace
		(Camera camera, Vector3 _worldSpacePosition, Vector2 _screenSpaceDirection, float _worldSpaceMaxRange,
		float _angleDegThreshold, List<GameObject> gameObjects, ref GameObject _result)
		{
			if (_worldSpaceMaxRange <= 0) { return false; }

			Vector2 comparedDirection = _screenSpaceDirection.normalized;

			// Starting at MinValue means any qualifying candidate, even one at distance 0,
			// replaces the initial value.
			float farthestDistance = float.MinValue;
			GameObject farthestObject = null;

			float distance;
			Vector2 screenSpaceOrigin = camera.WorldToScreenPoint(_worldSpacePosition);
			Vector2 screenSpaceTarget;
			Vector3 targetPosition;
			Vector2 screenSpaceDirection;
			Vector2 normalizedScreenSpaceDirection;

			float halfTheAngleThreshold = _angleDegThreshold / 2;



			foreach (GameObject go in gameObjects)
			{
				distance = OpsVector3.DistanceTo(_worldSpacePosition, go.transform.position);
				if (distance > _worldSpaceMaxRange) { continue; }


				if (selectablesMustBeOnScreen)
					if (!CameraOps.IsWorldPointOnScreen(camera, go.transform.position)) { continue; }

				targetPosition = camera.WorldToScreenPoint(go.transform.position);
				screenSpaceTarget = new Vector2(targetPosition.x, targetPosition.y);

				screenSpaceDirection = screenSpaceTarget - screenSpaceOrigin;
				normalizedScreenSpaceDirection = screenSpaceDirection.normalized;

				if (comparedDirection != Vector2.zero && (Mathf.Acos(Vector2.Dot(comparedDirection, normalizedScreenSpaceDirection)) * Mathf.Rad2Deg) > halfTheAngleThreshold)
				{ continue; }



				// A strict greater-than keeps the earliest of equally distant candidates.
				if (distance > farthestDistance)
				{
					farthestDistance = distance;
					farthestObject = go;
				}
			}


			if (farthestObject == null) { return false; }

			_result = farthestObject;
			return true;
		}


		/// <summary>
		/// Applies the same root resolution and ignore filters, with no direction or screen test;
		/// range is checked directly on world distance. Returns null, not an empty array, for a
		/// non-positive range.
		/// </summary>
		private Selectable[] GetAllSelectablesInRange(float _worldSpaceMaxRange)
		{
			if (_worldSpaceMaxRange <= 0) { return null; }


			Transform rootTransform = root;

			if (root == null)
			{
				rootTransform = transform;

				for (int i = 0; i < searchScope; i++)
				{
					if (rootTransform.parent == null) break;

					rootTransform = rootTransform.parent;
				}
			}


			// The activeInHierarchy and range filters here run on the Selectable itself, since no
			// GameObject projection is done.
			return rootTransform.GetComponentsInChildren<Selectable>(true)
				.Where(x => !ignoreSelectables.Contains(x))     // ignore listed selectables
				.Where(x => !x.TryGetComponent(out UISelectableAutoNav _))      // ignore any UISelectableAutoNav types

				.Where(x => !ignoreParent || ignoreParent && (transform.parent != null ? x.transform != transform.parent : true))      // ignore parent

				.Where(x => !ignoreInputFields || ignoreInputFields && (!x.TryGetComponent(out InputField ipf) && !x.TryGetComponent(out TMPro.TMP_InputField tmp)))     // ignore input fields

				.Where(x => !ignoreScrollbars || ignoreScrollbars && !x.TryGetComponent(out Scrollbar _))       // ignore scrollbars

				.Where(x => !ignoreUninteractableSelectables || ignoreUninteractableSelectables && x.interactable)      // ignore uninteractable selectables

				.Where(x => !ignoreSelectionForcers || ignoreSelectionForcers && !x.TryGetComponent(out UISelectionForcer _))     // ignore selection forcers

				.Where(x => x.gameObject.activeInHierarchy)

				.Where(x => OpsVector3.DistanceTo(transform.position, x.transform.position) <= _worldSpaceMaxRange)

				.ToArray();
		}





		/// <summary>
		/// Selects preconfigured selectable if the default one is uninteractable.
		/// </summary>
		private void DeflectNavigation()
		{
			// An assigned fallbackTarget takes priority; the parent is tried only without one.
			if (fallbackTarget != null) { BullyEventSystem(fallbackTarget).Forget(); return; }
			TryFallbackToParent(nameof(DeflectNavigation));
		}

		/// <summary>
		/// Looks only at the direct parent, never further up. The context string prefixes each
		/// warning so the caller shows in the log.
		/// </summary>
		private void TryFallbackToParent(string _context = "")
		{
			// On success, selection is queued through BullyEventSystem before the warning is
			// logged.
			if (transform.parent.TryGetComponent(out Selectable selectable))
			{
				BullyEventSystem(selectable).Forget();
				LogWarning($"{_context} Backtracking to parent selectable.");
			}
			else
			{
				LogWarning($"{_context} Transform.parent has no selectable to backtrack to.");
			}
		}





		/// <summary>
		/// Called by the EventSystem when this object becomes selected, so every selection triggers
		/// either deflection or an auto-focus jump in navDirection.
		/// </summary>
		public void OnSelect(BaseEventData _data)
		{
			// Deflection needs all three conditions; otherwise auto-focus runs even when this
			// Selectable is uninteractable.
			if (enabled && deflectNavigationIfUninteractable && !thisSelectable.interactable)
			{ DeflectNavigation(); return; }

			AutoFocusNearestSelectable();
		}

		/// <summary>
		/// Fills thisSelectable from the same GameObject when it is unassigned, and warns that it
		/// did so.
		/// </summary>
		void Start()
		{
			if (thisSelectable == null)
			{
				// Throws when no Selectable is found, so the warning is reached only after a
				// successful lookup.
				if (!gameObject.TryGetComponent(out thisSelectable))
				{ throw new System.NullReferenceException("Selectable Ref is unassigned!"); }

				DebugOps.Warning(gameObject, "Selectable Ref wasn't assigned! Assigning automatically...");
			}
		}


		/// <summary>
		/// All three log helpers return silently unless the dev console is enabled and s_debugLog
		/// is true, in that order.
		/// </summary>
		private void Log(string _message)
		{
			if (!GameConfig.IsDevConsoleEnabled()) { return; }
			if (!s_debugLog) { return; }
			DebugConsole.Log(GetType(), _message, gameObject, true);
		}

		private void LogWarning(string _message)
		{
			if (!GameConfig.IsDevConsoleEnabled()) { return; }
			if (!s_debugLog) { return; }
			DebugConsole.LogWarning(GetType(), _message, gameObject, true);
		}

		private void LogError(string _message)
		{
			if (!GameConfig.IsDevConsoleEnabled()) { return; }
			if (!s_debugLog) { return; }
			DebugConsole.LogError(GetType(), _message, gameObject, true);
		}
	}
}
