using System;
using System.Linq;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

using UnityEngine;
using UnityEngine.Animations;
using Unity.Netcode;
using XtraOps;
using BraleDor;
using XtraOps.Types;

using static XtraOps.DebugOps;
using static XtraOps.CollectionOps;
using Object = UnityEngine.Object;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using static DalmeTia.AcreCardAccessor;
#endif
using static XtraOps.NetworkOps;
using MyBox;

#pragma warning disable CS8073

namespace DalmeTia
{
	public class UtilityShelf : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		private string d_enforceUtility = string.Empty;

		private Locker[,] shelfSlots;

		[CachedResult]
		private AIPlayer aiPlayer_c;

		[CachedResult]
		private (byte[], UtilityShelf[]) allyUtilityShelfs_cached = (new byte[] { }, null);

		[CachedResult]
		private Cache<byte[], UtilityShelf[]> enemyUtilityShelfs_c;

		[CachedResult]
		private (byte[], Locker[]) allyLockers_c = (new byte[] { }, null);
		[CachedResult]
		private (byte[], Locker[]) enemyLockers_c = (new byte[] { }, null);

		#endregion

		#region Fields - Inspector

		#region Shelf Configuration

		[SerializeField]
		[Header("Shelf Configuration")]
		[Tooltip("GameObject that will serve as the ShelfSlot. \nHolds one Utility.")]
		private GameObject ShelfSlotPrefab;
		[Tooltip("How many Utilities along the X and Y axis?")]
		[SerializeField]
		private Vector2 shelfDimensions;
		[SerializeField]
		[Tooltip("How far apart is each Utility?")]
		private Vector2 shelfSpacing;

		[SerializeField]
		[Tooltip("Which direction is each ShelfSlot facing?")]
		private Vector3 shelfSlotRotation;

		private Vector3[,] shelfSlotPositions;

		#endregion
		#region Utility Prefabs

		[Serializable]
		public struct UtilityPrefabNetObjs
		{
			public GameObject BearTrap;
			[MustBeAssigned]
			public GameObject Hatchet;
			[MustBeAssigned]
			public GameObject Spyglass;
			[MustBeAssigned]
			public GameObject Water;
			[MustBeAssigned]
			public GameObject Arson;
			[MustBeAssigned]
			public GameObject Crowbar;
			public GameObject Key;
			public GameObject Deck;
			public GameObject FiremanMask;
			[MustBeAssigned]
			public GameObject Padlock;
		}

		[Tooltip("NetworkObjects associated with each UtilityType.")]
		[SerializeField]
		private UtilityPrefabNetObjs utilityPrefabNetObjs;

		[SerializeField]
		[Tooltip("NetworkObjects associated with each UtilityType.")]
		private UDictionary<UtilityType, GameObject> utilityPrefabNetObjs_;

		#endregion

		#endregion
		#region Properties

		#region Lockers

		public Locker[,] Lockers => shelfSlots;

		#endregion
		#region Enumerator

		public string EnforceUtility { get => d_enforceUtility; set => d_enforceUtility = value; }

		/// <summary>
		/// Returns all Utilities stored in the Lockers of this UtilityShelf.
		/// </summary>
		/// <returns></returns>
		public Utility[] GetUtilities() =>
			shelfSlots.FlattenArray()
			.Where(slot => slot.StoredUtility != null)
			.Select(slot => slot.StoredUtility)
			.ToArray();

		/// <summary>
		/// Returns a count of how many Utilities of specified UtilityType are found in this UtilityShelf. If includeTeamInventory is set to True, also checks Utility Shelfs of Ally Players.
		/// </summary>
		/// <param name="_utilityType"></param>
		/// <param name="includeTeamInventory"></param>
		/// <returns></returns>
		public int CountOfUtilityType(UtilityType _utilityType, bool includeTeamInventory)
		{
			if(!includeTeamInventory)
				return GetUtilities().Where(x => x.UtilityType == _utilityType).Count();
			else
			{
				int counter = 0;
				foreach(UtilityShelf utilityShelf in GetAllyUtilityShelfs())
				{
					counter += utilityShelf.GetUtilities().Where(x => x.UtilityType == _utilityType).Count();
				}
				return counter;
			}
		}

		#endregion

		#region AIPlayer

		private AIPlayer GetAIPlayer()
		{
			//cached
			if(aiPlayer_c != null)
				return aiPlayer_c;
			//calc
			for (int i = 0; i < GameLogic.Instance.AIPlayers.Length; i++)
			{
				AIPlayer aiPlayer = GameLogic.Instance.AIPlayers[i];
				if (GameLogic.Instance.GetPlayerNumberUtilityShelf(aiPlayer.PlayerNumber) == this)
				{
					aiPlayer_c = aiPlayer;
					break;
				}
			}
			//else
			if(aiPlayer_c == null)
				LogError($"[WARNING] UtilityShelf.GetAIPlayer() returned null! This UtilityShelf has no owner???");
			return aiPlayer_c;
		}

		public AIPlayer AIPlayer => GetAIPlayer();

		/// <summary>
		/// Same as this.AIPlayer.PlayerIndex.
		/// </summary>
		public int PlayerIndex => AIPlayer.PlayerIndex;
		/// <summary>
		/// Same as this.AIPlayer.PlayerIndex + 1. Used for many player functions!
		/// </summary>
		public int PlayerNumber => AIPlayer.PlayerIndex + 1;
		/// <summary>
		/// Same as this.AIPlayer.TeamNumber.
		/// </summary>
		public int TeamNumber => AIPlayer.TeamNumber;

		public UtilityShelf[] GetAllyUtilityShelfs()
		{
			//cached
			//   - "SequenceEqual" is used for deep equality.
			if (allyUtilityShelfs_cached.Item2 != null && allyUtilityShelfs_cached.Item1.SequenceEqual(GameLogic.Instance.GetSetupValues.TeamNumbers))	
				return allyUtilityShelfs_cached.Item2;
			//calc
			List<UtilityShelf> shelfs = new();
			foreach (var player in AIPlayer.GetAllyAIPlayers())
			{
				shelfs.Add(GameLogic.Instance.GetPlayerIndexUtilityShelf(player.PlayerIndex));
			}
			allyUtilityShelfs_cached.Item2 = shelfs.ToArray();
			allyUtilityShelfs_cached.Item1 = GameLogic.Instance.GetSetupValues.TeamNumbers.CreateCopy<byte>();
			return allyUtilityShelfs_cached.Item2;
		}

		/// <summary>
		/// Returns all UtilityShelfs belonging to not-allied players.
		/// </summary>
		/// <returns></returns>
		public UtilityShelf[] GetEnemyUtilityShelfs()
		{
			//cached
			enemyUtilityShelfs_c ??= new(k => null, new StructuralComparer<byte[]>());
			var current_key = GameLogic.Instance.TeamNumbers;
			if (enemyUtilityShelfs_c.TryGet(current_key, out var cachedResult))
				return cachedResult;
			//calc
			List<UtilityShelf> shelfs = new();
			foreach (var player in AIPlayer.GetEnemyAIPlayers()) //enemy = NOT ally
			{
				shelfs.Add(GameLogic.Instance.GetPlayerIndexUtilityShelf(player.PlayerIndex));
			}
			enemyUtilityShelfs_c.Store(current_key, shelfs.ToArray());
			return shelfs.ToArray();
		}

		[Unused]
		public Locker[] GetAllyLockers()
		{
			//cached
			if (allyLockers_c.Item2 != null && allyLockers_c.Item1.SequenceEqual(GameLogic.Instance.GetSetupValues.TeamNumbers))
				return allyLockers_c.Item2;
			//calc
			List<Locker> lockers = new();
			foreach (var shelf in GetAllyUtilityShelfs())
				lockers.AddRange(shelf.Lockers.FlattenArray<Locker>());
			//cache
			allyLockers_c.Item2 = lockers.ToArray();
			allyLockers_c.Item1 = GameLogic.Instance.GetSetupValues.TeamNumbers.CreateCopy();
			return allyLockers_c.Item2;
		}
		
		public Locker[] GetEnemyLockers()
		{
			//cached
			if (enemyLockers_c.Item2 != null && enemyLockers_c.Item1.SequenceEqual(GameLogic.Instance.GetSetupValues.TeamNumbers))
				return enemyLockers_c.Item2;
			//calc
			List<Locker> lockers = new();
			foreach (var shelf in GetEnemyUtilityShelfs())
				lockers.AddRange(shelf.Lockers.FlattenArray<Locker>());
			//cache
			enemyLockers_c.Item2 = lockers.ToArray();
			enemyLockers_c.Item1 = GameLogic.Instance.GetSetupValues.TeamNumbers.CreateCopy();
			return enemyLockers_c.Item2;
		}

		#endregion

		#region ShelfOperators

		public Locker[] GetOccupiedLockers()
		{
			List<Locker> occupied = new();
			for (int idx = 0; idx < shelfSlots.Length; idx++)
			{
				Locker locker = shelfSlots.GetElementAtFlatIndex(idx);
				if (locker.StoredUtility == null)
					continue;
				occupied.Add(locker);
			}
			return occupied.ToArray();
		}

		public int GetIndexOfFirstEmptyLocker()
		{
			for (int i = 0; i < shelfSlots.Length; i++)
			{
				shelfSlots.CoordsAtFlatIndex(i, out int y, out int x);
				if (shelfSlots[y, x].StoredUtility != null)
					continue;
				return i;
			}
			return -1;
		}

		/// <summary>
		/// Attempts to store utility in Locker at specified index.
		/// Will fail if occupied.
		/// </summary>
		/// <param name="_utility"></param>
		/// <param name="_index"></param>
		/// <returns></returns>
		public bool TryAddUtilityToLockupAtIndex(Utility _utility, int _index, bool _ignoreLock)
		{
			shelfSlots.CoordsAtFlatIndex(_index, out int row, out int col);
			var locker = shelfSlots[row,col];
			if (locker.StoredUtility != null)
				return false;
			return locker.TryStoreUtility(_utility, _ignoreLock);
		}

		public bool TryAddUtilityToFirstEmptyLocker(Utility _utility, bool _ignoreLock)
		{
			int idx = GetIndexOfFirstEmptyLocker();
			if (idx < 0)
				return false;
			return TryAddUtilityToLockupAtIndex(_utility, idx, _ignoreLock);
		}

		/// <summary>
		/// Returns true if Locker containing specified utility is found.
		/// Otherwise returns false.
		/// </summary>
		/// <param name="_shelfSlot"></param>
		/// <param name="_utilityType"></param>
		/// <returns></returns>
		public bool TryGetFirstLockerContainingUtility(ref Locker _shelfSlot, UtilityType _utilityType)
		{
			foreach (var locker in shelfSlots.FlattenArray<Locker>())
			{
				if(locker.StoredUtility == null)
					continue;
				if (locker.StoredUtility.UtilityType != _utilityType)
					continue;
				_shelfSlot = locker;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if Lockers containing at least one Utility of specified type is located.
		/// This function will attempt to get a random Locker which contains said Utility.
		/// </summary>
		/// <param name="_locker"></param>
		/// <param name="_utilityType"></param>
		/// <returns></returns>
		[Unused]
		public bool TryGetRandomLockerContainingUtility(ref Locker _locker, UtilityType _utilityType)
		{
			List<Locker> containing = new();
			for (int idx = 0; idx < shelfSlots.Length; idx++)
			{
				Locker locker = shelfSlots.GetElementAtFlatIndex(idx);
				if (locker.StoredUtility == null || locker.StoredUtility.UtilityType != _utilityType)
					continue;
				containing.Add(locker);
			}
			if (containing.Count < 1)
				return false;
			_locker = containing.X_GetRandom();
			return true;
		}

		public void CloseAllLockers()
		{
			for (int idx = 0; idx < shelfSlots.Length; idx++)
			{
				shelfSlots.CoordsAtFlatIndex(idx, out int row, out int col);
				var locker = shelfSlots[row,col];
				if (locker.IsAjar)
					locker.Close();
			}
		}

		public bool AnyOpenLockers()
		{
			for (int idx = 0; idx < shelfSlots.Length; idx++)
			{
				shelfSlots.CoordsAtFlatIndex(idx, out int row, out int col);
				var locker = shelfSlots[row,col];
				if (locker.IsAjar)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if Locker containing specified utility is found.
		/// Will return Lockers from ally teams as well.
		/// </summary>
		/// <param name="_shelfSlot"></param>
		/// <param name="_utilityType"></param>
		/// <returns></returns>
		public bool TryGetAllyFirstLockerContainingUtility(ref Locker _shelfSlot, UtilityType _utilityType)
		{
			if (TryGetFirstLockerContainingUtility(ref _shelfSlot, _utilityType))
				return true;
			foreach (var shelf in GetAllyUtilityShelfs())
			{
				if (!shelf.TryGetFirstLockerContainingUtility(ref _shelfSlot, _utilityType))
					continue;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Will attempt to return the first enemy Locker containing Utility of specified type.
		/// </summary>
		/// <param name="_shelfSlot"></param>
		/// <param name="_utilityType"></param>
		/// <returns></returns>
		[Obsolete("Use 'TryGetEnemyRandomLockerContainingUtility' instead. Trying not to pick on P1.")]
		public bool TryGetEnemyFirstLockerContainingUtility(ref Locker _shelfSlot, UtilityType _utilityType)
		{
			foreach (UtilityShelf shelf in GetEnemyUtilityShelfs())
			{
				if (shelf.TryGetFirstLockerContainingUtility(ref _shelfSlot, _utilityType))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Will attempt to return a random Locker containing Utility of specified type.
		/// </summary>
		/// <param name="_locker"></param>
		/// <param name="_utilityType"></param>
		/// <returns></returns>
		public bool TryGetEnemyRandomLockerContainingUtility(ref Locker _locker, UtilityType _utilityType)
		{
			List<Locker> containing = new();
			foreach (Locker locker in GetEnemyLockers())
			{
				if (locker.StoredUtility == null || locker.StoredUtility.UtilityType != _utilityType)
					continue;
				containing.Add(locker);
			}
			if (containing.Count < 1)
				return false;
			_locker = containing.X_GetRandom();
			return true;
		}
		#endregion

		

		#endregion
		#region References
		#region Camera

		[SerializeField]
		[MustBeAssigned]
		private Camera cameraRef;

		public Camera CameraRef => cameraRef;

		#endregion
		#region Light

		[SerializeField]
		[MustBeAssigned]
		private Light lightRef;
		
		public Light LightRef => lightRef;

		#endregion
		#region UtilityLift

		[SerializeField]
		private UtilityLift utilityLift;

		public UtilityLift UtilityLiftRef => utilityLift;

		#endregion
		#endregion

		#region Privates

		#region Utilty Utilities

		private UtilityType GetRandomUtilityType()
		{
			UtilityPoolConfig upc = GameLogic.Instance.GetSetupValues.utilityPoolConfig;

			if (GameConfig.IsDevConsoleEnabled() && Enum.TryParse(EnforceUtility, true, out UtilityType enforced))
				return enforced;

			//filter random pool for things that aren't is limits
			UtilityType[] filteredPool = upc.UtilityPool.Where((ut) => CountOfUtilityType(ut, false) < upc.GetLimit(ut)).ToArray();


			_ = $"DELIVERY INFO:\n" +
			$"PlayerNumber: {PlayerNumber.Colored()}\n" +
			$"upc.UtilityPool: {upc.UtilityPool.AsArrayString().Clrd("#FF5A5A")}\n" +
			$"filteredPool: {filteredPool.AsArrayString().Clrd("#FF5A5A")}\n" +
			$"inventory: {GetUtilities().Select((u) => u.UtilityType).AsArrayString().Clrd("#FF5A5A")}\n" +
			$"filteredPool: {filteredPool.AsArrayString().Clrd("#FF5A5A")}\n";

			if (filteredPool.Length < 1)
				return upc.UtilityPool.X_GetRandom();
			else
				return filteredPool.X_GetRandom();
		}

		public Vector3 LockerRelativeRotation => (transform.rotation * Quaternion.Euler(shelfSlotRotation)).eulerAngles;
		public string D_enforceUtility { get => d_enforceUtility; set => d_enforceUtility = value; }

		#endregion
		#region Shelf Functions

		private void Setup()
		{
			shelfSlotPositions = GetShelfSlotPositions2D();
			SpawnShelfSlotsAtPositions(shelfSlotPositions);
			SetShelfSlotRotations(LockerRelativeRotation);
			Invoke("InitializeShelfSlotControllerNavigation", 1f);
		}

		private Vector3[,] GetShelfSlotPositions2D()
		{
			var vec2 = GenerateGridPositions2D(shelfDimensions, shelfSpacing);
			var vec3 = vec2.Convert_2DVector2Array_To_2DVector3Array();
			vec3.Vec3Matrix_ApplyTransformation(transform.position, transform.rotation.eulerAngles);
			return vec3;
		}

		private Vector2[,] GenerateGridPositions2D(Vector2 _gridSize, Vector2 _offset)
		{
			int row = Mathf.FloorToInt(_gridSize.x);  //col
			int col = Mathf.FloorToInt(_gridSize.y);  //row

			Vector2[,] matrix2 = new Vector2[col, row];
			for (int y = 0; y < col; y++) //col
			{
				for (int x = 0; x < row; x++) //row
				{
					matrix2[y, x] = new Vector2(x * _offset.x, y * _offset.y);
				}
			}

			return matrix2;
		}

		private void SpawnShelfSlotsAtPositions(Vector3[,] _positions)
		{
			shelfSlots = new Locker[_positions.GetLength(0), _positions.GetLength(1)];
			for (int i = 0; i < _positions.Length; i++)
			{
				_positions.CoordsAtFlatIndex(i, out int y, out int x);
				Vector3 currentPos = _positions[y, x];
				GameObject go = BraleDor.FInitUtils.Instantiate(ShelfSlotPrefab);
				go.transform.position = currentPos;
				go.transform.SetParent(gameObject.transform);
				shelfSlots[y, x] = go.GetComponent<Locker>();
			}
		}

		private void SetShelfSlotRotations(Vector3 _eulerRotation)
		{
			for (int idx = 0; idx < shelfSlots.Length; idx++)
			{
				shelfSlots.CoordsAtFlatIndex(idx, out int row, out int col);
				shelfSlots[row, col].transform.eulerAngles = _eulerRotation;
			}
		}

		#endregion
		#region Utility Generation / Delivery

		[ServerOnly]
		public void TEST_SpawnRandomUtility_Online() => TEST_SpawnUtility_Online(GetRandomUtilityType());

		[ServerOnly]
		public void TEST_SpawnUtility_Online(UtilityType _utilityType)
		{
			ThrowIfNotServer($"{nameof(TEST_SpawnUtility_Online)}");
			GameLogic.Instance.OngoingDelivery = true;
			var prefab = GetUtilityPrefabNetObj(_utilityType);
			NetworkCustomUtilities.Instance.SpawnNetworkObject(prefab.GetComponent<NetworkObject>());
		}

		public GameObject GetUtilityPrefabNetObj_(UtilityType _utilityType)
		{
			GameObject netObj = null;
			switch (_utilityType)
			{
				case UtilityType.X_BearTrap:
					netObj = utilityPrefabNetObjs.BearTrap;
					break;
				case UtilityType.Hatchet:
					netObj = utilityPrefabNetObjs.Hatchet;
					break;
				case UtilityType.Spyglass:
					netObj = utilityPrefabNetObjs.Spyglass;
					break;
				case UtilityType.Water:
					netObj = utilityPrefabNetObjs.Water;
					break;
				case UtilityType.Arson:
					netObj = utilityPrefabNetObjs.Arson;
					break;
				case UtilityType.Crowbar:
					netObj = utilityPrefabNetObjs.Crowbar;
					break;
				case UtilityType.X_Key:
					netObj = utilityPrefabNetObjs.Key;
					break;
				case UtilityType.X_Deck:
					netObj = utilityPrefabNetObjs.Deck;
					break;
				case UtilityType.X_FiremanMask:
					netObj = utilityPrefabNetObjs.FiremanMask;
					break;
				case UtilityType.X_Padlock:
					netObj = utilityPrefabNetObjs.Padlock;
					break;
			}
			if(netObj == null)
				LogError($"[ERROR] No prefab found for Utility: \"{_utilityType}\"!");
			return netObj;
		}

		//GetUtilityPrefab using the UDictionary - <UtilityType, GameObject>
		public GameObject GetUtilityPrefabNetObj(UtilityType _utilityType)
		{
			if (!utilityPrefabNetObjs_.TryGetValue(_utilityType, out var resultPrefab))
			{
				DebugOps.LogError<UtilityShelf>($"[ERROR] No prefab found for UtilityType: {_utilityType.Colored()}!", gameObject);
			}
			return resultPrefab;
		}

		#endregion

		#endregion
		#region Operations

		private void Start()
		{
			Setup();
		}

		private void Log(string _message)
		{
			if (!GameConfig.IsDevConsoleEnabled())
				return;
			DebugConsole.Log(GetType(), _message, gameObject);
		}

		private void LogWarning(string _message)
		{
			if (!GameConfig.IsDevConsoleEnabled())
				return;
			DebugConsole.LogWarning(GetType(), _message, gameObject);
		}

		private void LogError(string _message)
		{
			if (!GameConfig.IsDevConsoleEnabled())
				return;
			DebugConsole.LogError(GetType(), _message, gameObject);
		}

		#endregion
	}
}
