/*
 * Spawns a rows-by-columns grid of fire prefab clones around an origin cell, then lights, douses
 * and voices them by flat index. InitializeFires destroys old clones, sets the field's y rotation
 * from the direction of its center, computes world positions, and creates every fire already
 * stopped; StartFireAtFlatIndex and StopFireAtFlatIndex need that setup first. A fire counts as
 * active while any child ParticleSystem plays, and distance to refPlayerPosition decides which
 * active fires stay audible and which one is culled when PerformanceManager reports a low frame
 * rate. fieldFires, the per-fire AudioSource cache and activeFireCount are shared by all of these
 * paths.
 */
using UnityEngine;
using System.Linq;                                      // For Array extensions
using System.Collections.Generic;                       // For using List
using MyBox;
using XtraOps;
using Cysharp.Threading.Tasks;
using Types = XtraOps.Types;


namespace BraleDor
{
    public class ForestFireManager : MonoBehaviour
    {
        // Singleton setup
        public static ForestFireManager Instance { get; private set; }

        /// <summary>
        /// Keeps the first instance; a later one destroys its whole root hierarchy, not just its
        /// own GameObject, and any exception from that is logged instead of thrown.
        /// </summary>
        public void TrySetSingleton()
        {
            if (Instance == this) return;

            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                try
                {
                    Destroy(gameObject.transform.root.gameObject);
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Point that every closest and farthest fire query measures from; this class never assigns
        /// it, so its serialized value is what gets used.
        /// </summary>
        [Tooltip("Position to reference when determining the nearest fires to the player.")]
        [SerializeField] private Vector3 refPlayerPosition = new Vector3(0,1,0);

        /// <summary>
        /// When set, Start builds the field from the serialized dimensions and originAcreIndex.
        /// </summary>
        [Header("Setup")]
        [Tooltip("Not recommended because GameLogic.fieldSize has to be determined first.")]
        [SerializeField] private bool setupOnStart;


        /// <summary>
        /// x is the column count and y the row count; both are floored to ints when the grid is
        /// generated.
        /// </summary>
        [SerializeField]
        [Tooltip("How many fires along the X and Y axis?")]
        private Vector2 fieldDimensions = new Vector2Int(7, 7);             // How many fires

        /// <summary>
        /// Spacing between neighbouring cells along the grid's x and y, before rotation is applied.
        /// </summary>
        [SerializeField]
        [Tooltip("How far apart is each acre?")]
        private Vector2 fireOffset = new Vector2(42.66667f, 42.66667f);         // Offset between each fire
        
        /// <summary>
        /// Euler rotation applied to the grid around transform.position; InitializeFires overwrites
        /// y every time through AimTowerToFieldCenter, so only x and z keep their serialized values
        /// after setup.
        /// </summary>
        [Tooltip("Which direction is the field facing?")]
        [SerializeField] private Vector3 fieldRotation = new Vector3(90, 180, 0);           // Align wood chips the way you please

        [SerializeField, Unused] private Vector2 fieldOffset = Vector2.zero;         // Because it won't be centered at transform.position

        /// <summary>
        /// Cloned once per cell with force-initialization; every child AudioSource needs a clip,
        /// because its length is read to pick a start time.
        /// </summary>
        [SerializeField, MustBeAssigned] private GameObject acreFirePrefab;     // Prefab contains the ParticleSystem and SilkFire object

        /// <summary>
        /// Flat index of the cell placed at the grid's local origin; every other cell is positioned
        /// relative to it.
        /// </summary>
        [SerializeField] private int originAcreIndex;

        // Position of every burning game object
        [Tooltip("Where are the Fires?")]
        [SerializeField] private Vector3[,] firePositions;
        /// <summary>
        /// Starts as a 0×0 array so DestroyAllFires can run safely before the first setup.
        /// </summary>
        [Tooltip("The fires on the field.")]
        [SerializeField] private GameObject[,] fieldFires = new GameObject[0,0];
        /// <summary>
        /// Recounted only at the end of StartFireAtFlatIndex; stopping or culling a fire does not
        /// refresh it.
        /// </summary>
        [SerializeField, ReadOnly] private int activeFireCount;


        /// <summary>
        /// CullActiveFire stops nothing while the active count is at or below this floor.
        /// </summary>
        [SerializeField] private int minFireCount = 24;

        [SerializeField] int audioSourceLimit_Desktop = 32;
        [SerializeField] int audioSourceLimit_Web = 8;
        [SerializeField] int audioSourceLimit_WebMobile = 4;

        /// <summary>
        /// Filled lazily by GetFireAudioSource_UseCache with the first AudioSource found under each
        /// fire.
        /// </summary>
        Dictionary<GameObject, AudioSource> fireAudioSource_cache = new Dictionary<GameObject, AudioSource>();

        /// <summary>
        /// Scales the active-to-limit ratio before the result is raised to at least 1: at 0.2, 40
        /// fires against a limit of 32 give 1.25 × 0.2 = 0.25, clamped to 1, so a limit of 32 only
        /// boosts above 160 active fires.
        /// </summary>
        [SerializeField] float fireAudioCompensationFactor = 0.2f;


        /// <summary>
        /// Total cell count; 7 × 7 gives 49.
        /// </summary>
        public int FieldLength => (int)(fieldDimensions.x * fieldDimensions.y);
        public int ActiveFireCount { get => activeFireCount; }

        /// <summary>
        /// Converts the local 2D grid to Vector3 and applies transform.position and fieldRotation
        /// to every point, which yields the world positions.
        /// </summary>
        private Vector3[,] GetFirePositions2D()
        {
            Vector3[,] model = CollectionOps.Convert_2DVector2Array_To_2DVector3Array(GenerateGridPositions2D(fieldDimensions, fireOffset));
            CollectionOps.Vec3Matrix_ApplyTransformation(model, transform.position, fieldRotation);
            return model;
        }


        // Creates a 2D array of Vector2 of given dimensions designated by the 2D array's size all modified by the given offset
        private Vector2[,] GenerateGridPositions2D(Vector2 _gridSize, Vector2 _offset)
        {
            int width = Mathf.FloorToInt(_gridSize.x);
            int height = Mathf.FloorToInt(_gridSize.y);
            // Indexed [row, column], so positions[y, x] below holds the cell in column x of row y.
            Vector2[,] positions = new Vector2[height, width];

            Types.MatrixCoordinates originAcreAddress = CollectionOps.CoordsAtFlatIndex(positions, originAcreIndex);
            // Subtracting the origin cell's own offset puts that cell at (0,0): with 42.66667
            // spacing and the origin at column 3, row 3, the offset is (128, 128), so cell [0,0]
            // lands at (-128, -128).
            Vector2 centeringOffset = new Vector2((originAcreAddress.Column * _offset.x), (originAcreAddress.Row * _offset.y));

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    positions[y,x] = new Vector2 (x * _offset.x, y * _offset.y) - centeringOffset;
                }
            }
            return positions;
        }


        /// <summary>
        /// Works on the unrotated local grid, and must run before GetFirePositions2D because that
        /// method reads fieldRotation.
        /// </summary>
        private void AimTowerToFieldCenter()
        {
            Vector2[,] fieldPositionMatrix = GenerateGridPositions2D(fieldDimensions, fireOffset);
            // The middle flat element stands in for the field center; 49 cells give index 24.
            Vector2 fieldCenterPos = fieldPositionMatrix.GetElementAtFlatIndex(fieldPositionMatrix.Length/2);

            // 0 is when the sunset is directly behind the trees
            float rotationAngle = OpsVector2.VectorAngle(Vector2.up, fieldCenterPos);
            // The dot product with left is positive when the center lies at negative x; y then
            // becomes +angle, otherwise -angle, so the turn direction follows the side the center
            // is on.
            float rotationDirection = Vector2.Dot(Vector2.left.normalized, fieldCenterPos.normalized);

            fieldRotation.y = -rotationAngle;
            
            if (rotationDirection > 0)
            {
                fieldRotation.y *= -1;
            }
        }

        public void InitializeFires(Types.MatrixSize _fieldSize, int _towerCardFieldIndex)
        {
            // Old clones must be destroyed while fieldFires still references them, because the
            // array is replaced below.
            DestroyAllFires();

            // Origin and dimensions are stored first because AimTowerToFieldCenter and
            // GetFirePositions2D both read them.
            originAcreIndex = _towerCardFieldIndex;

            fieldDimensions.x = _fieldSize.Columns;
            fieldDimensions.y = _fieldSize.Rows;

            AimTowerToFieldCenter();

            firePositions = GetFirePositions2D();

            // Sized from firePositions so both arrays share one shape and one flat-index mapping.
            fieldFires = new GameObject[firePositions.GetLength(0), firePositions.GetLength(1)];

            for (int i = 0; i < firePositions.Length; i++)
            {
                // Each fire is created and then stopped at once, so the field starts dark and
                // silent until StartFireAtFlatIndex lights cells.
                CreateFireAtFlatIndex(i);
                StopFireAtFlatIndex(i);
            }
        }


        // Instantiates fire at a given position
        private void CreateFireAtFlatIndex(int _flatIndex)
        {
            // FInitUtils.Instantiate also runs Init on the opted-in IForceInitialize scripts
            // inside the clone.
            GameObject fire = FInitUtils.Instantiate(acreFirePrefab);

            // firex and firey serve as the first and second array indices for both firePositions
            // and fieldFires.
            firePositions.CoordsAtFlatIndex(_flatIndex, out var firex, out var firey);

            // Setting Position
            Vector3 pos = firePositions[firex, firey];
            fire.transform.position = pos;

            // Storing
            fieldFires[firex, firey] = fire;

            var soundCues = fire.GetComponentsInChildren<AudioSource>();

            foreach (var audioSource in soundCues)
            {
                // A random start point keeps identical clips from playing in phase across the
                // field.
                audioSource.time = Random.Range(0,audioSource.clip.length);
                audioSource.Play();
            }
        }


        // Kills fire at a given index(1D) within the bounds of fieldFires
        private void DestroyFireAtFlatIndex(int _flatIndex)
        {
            fieldFires.CoordsAtFlatIndex(_flatIndex, out var firex, out var firey);

            if (fieldFires[firex, firey] == null)
            {
                DebugOps.Warning($"{nameof(DestroyFireAtFlatIndex)}(): No fire object at index {_flatIndex}!");
                return;
            }

            Destroy(fieldFires[firex, firey]);
            // Clearing the slot sends a later call on the same index down the warning path instead
            // of destroying again.
            fieldFires[firex, firey] = null;
        }


        // Kills fire on all indexes
        public void DestroyAllFires()
        {
            // On the initial 0×0 array this loop does not run.
            for (int i = 0; i < fieldFires.Length; i++)
            {
                fieldFires.CoordsAtFlatIndex(i, out var firex, out var firey);

                if (fieldFires[firex, firey] == null) continue;

                var destroyFire = fieldFires[firex, firey];
                // The slot is cleared before Destroy, whose removal Unity defers to the end of the
                // frame, so the array no longer points at the object being removed.
                fieldFires[firex, firey] = null;
                Destroy(destroyFire);
            }
        }


        // Enables a given fire's fire particle effect, enables the fire's AudioSource, and randomly selects time for the AudioClip to start playing
        public void StartFireAtFlatIndex(int _flatIndex)
        {
            fieldFires.CoordsAtFlatIndex(_flatIndex, out var firex, out var firey);

            // Throws with a hint here instead of failing later inside GetComponentsInChildren on
            // an empty slot.
            if (fieldFires[firex, firey] == null)
            {
                throw new System.NullReferenceException(
                    $"Attempted to start fire at index {_flatIndex}, but encountered a null value! Was {nameof(InitializeFires)}() called to spawn all the fires first?");
            }

            var _fire = fieldFires[firex, firey];

            var fireFX = _fire.GetComponentsInChildren<ParticleSystem>();

            foreach (var fx in fireFX)
            {
                fx.Play();
            }

            UnMuteFire(_fire);

            // On a low frame rate, the active fire farthest from refPlayerPosition is stopped;
            // that can be the fire just lit.
            if(PerformanceManager.Instance.IsAverageFrameRateTooLow())
            {
                CullActiveFire();
            }

            // The async method runs synchronously up to its first await, so the audio limit and
            // boost are applied now, while activeFireCount still holds the count from before this
            // call.
            EnforceFireAudioSourceLimit_Async().Forget();

            // Counted last, after any culling, so it reflects the fires still playing.
            activeFireCount = GetActiveFires().Count;
        }

        public void StopFireAtFlatIndex(int _flatIndex)
        {
            fieldFires.CoordsAtFlatIndex(_flatIndex, out var firex, out var firey);

            var _fire = fieldFires[firex, firey];
            // No null check here: the slot must hold a fire, as it does after InitializeFires.
            var fx = _fire.GetComponentsInChildren<ParticleSystem>();

            foreach (var fire in fx)
            {
                fire.Stop();
            }

            MuteFire(_fire);
        }

        /// <summary>
        /// A fire with no ParticleSystem children counts as inactive.
        /// </summary>
        private bool IsFireActive(GameObject _fire)
        {
            ParticleSystem[] fx = _fire.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem fire in fx)
            {
                if(fire.isPlaying)
                return true;
            }
            return false;
        }
        
        public List<GameObject> GetActiveFires()
        {
            List<GameObject> fires = fieldFires.FlattenArray().ToList();

            // Walks backwards so removals do not shift indices still to be visited; every slot
            // must hold a fire, because IsFireActive dereferences each one.
            for (int i = fires.Count-1; i >= 0; i--)
            {
                if(!IsFireActive(fires[i]))
                {
                    fires.SafeRemoveAt(i);
                }
            }
            return fires;
        }
        
        [Unused]
        public GameObject GetFarthestActiveFire()
        {
            List<GameObject> fires = GetActiveFires();
            List<Vector3> firePositions = fires.Select(card => card.transform.position).ToList();

            return fires[firePositions.IndexOfFarthestPointFromPosition(refPlayerPosition)];
        }

        /// <summary>
        /// Drops the farthest remaining fire until at most _amount are left: 10 active with _amount
        /// 4 removes 6 and returns the 4 nearest. An _amount of zero or less returns an empty
        /// array, and fireCount bounds the loop.
        /// </summary>
        public GameObject[] GetClosestActiveFires(int _amount)
        {
            List<GameObject> fires = GetActiveFires();
            List<Vector3> firePositions = fires.Select(card => card.transform.position).ToList();

            int fireCount = fires.Count;
            for (int i = 0; i < fireCount; i++)
            {
                if(fires.Count <= _amount) break;

                int ind = firePositions.IndexOfFarthestPointFromPosition(refPlayerPosition);

                GameObject fire = fires[ind];
                fires.Remove(fire);
                // Removing the same index from both lists keeps each position aligned with its
                // fire.
                firePositions.RemoveAt(ind);
            }

            return fires.ToArray();
        }



        /// <summary>
        /// The returned index goes back through CoordsAtFlatIndex in StopFireAtFlatIndex, so
        /// FlattenArray and CoordsAtFlatIndex must agree on element order.
        /// </summary>
        public int GetFlatIndexOfFurthestActiveFire()
        {
            List<GameObject> fires = GetActiveFires();
            List<Vector3> firePositions = fires.Select(card => card.transform.position).ToList();

            GameObject firthestFire = fires[firePositions.IndexOfFarthestPointFromPosition(refPlayerPosition)];

            return System.Array.IndexOf(fieldFires.FlattenArray(),firthestFire);
        }
        

        /// <summary>
        /// Stops the fire rather than destroying it, so it can be lit again later; with the default
        /// floor of 24, 25 active fires drop to 24, and 24 are left untouched. The early return
        /// also keeps an empty list away from the farthest-fire lookup while the floor is
        /// non-negative.
        /// </summary>
        public void CullActiveFire()
        {
            if(GetActiveFires().Count <= minFireCount) return;

            StopFireAtFlatIndex(GetFlatIndexOfFurthestActiveFire());

            Debug.Log("CullActiveFire(): Culled active fire.", gameObject);
        }





        // ------------------------------- AUDIO SHENANIGANS

        public int AudioSourceLimit_Desktop { 
            get => audioSourceLimit_Desktop;
            set => audioSourceLimit_Desktop = value;
        }
        public int AudioSourceLimit_Web { 
            get => audioSourceLimit_Web;
            set => audioSourceLimit_Web = value;
        }
        public int AudioSourceLimit_WebM { 
            get => audioSourceLimit_WebMobile;
            set => audioSourceLimit_WebMobile = value;
        }

        /// <summary>
        /// Reads and writes the desktop limit, which is the value the audio limit and boost code
        /// use.
        /// </summary>
        public int AudioSourceLimit_Current { 
            get => AudioSourceLimit_Desktop;
            set => AudioSourceLimit_Desktop = value;
        }

        /// <summary>
        /// Only the desktop limit is reset, to 32, its serialized default; the web limits keep
        /// their values.
        /// </summary>
        public void AudioSourceLimit_RestoreDefaults()
        {
            AudioSourceLimit_Desktop = 32;
        }

        /// <summary>
        /// Finds the first AudioSource under the fire, including inactive children, on the first
        /// lookup only; a null result is cached as well.
        /// </summary>
        private AudioSource GetFireAudioSource_UseCache(GameObject _fire)
        {
            if (fireAudioSource_cache.TryGetValue(_fire, out AudioSource src)) return src;

            src = _fire.GetComponentInChildren<AudioSource>(true);
            fireAudioSource_cache[_fire] = src;

            return src;
        }


        /// <summary>
        /// Touches only the cached first AudioSource; any other sources started in
        /// CreateFireAtFlatIndex keep their state.
        /// </summary>
        private void MuteFire(GameObject _fire)
        {
            GetFireAudioSource_UseCache(_fire).Stop();
            GetFireAudioSource_UseCache(_fire).enabled = false;
        }

        /// <summary>
        /// A source that is already playing is left alone, so an audible fire keeps its place in
        /// the clip; otherwise it restarts from a random point.
        /// </summary>
        private void UnMuteFire(GameObject _fire)
        {
                var src = GetFireAudioSource_UseCache(_fire);

                if (src.isPlaying) return;
                
                src.enabled = true;
                src.time = Random.Range(0, src.clip.length);
                src.Play();
        }

        /// <summary>
        /// Returns true while the cached source is playing; GetUnmutedFireCount counts the fires
        /// for which this returns true.
        /// </summary>
        private bool IsFireMuted(GameObject _fire)
        {
            return GetFireAudioSource_UseCache(_fire).isPlaying;
        } 

        /// <summary>
        /// Only active fires are visited, so stopped fires stay as StopFireAtFlatIndex left them.
        /// With 40 active fires and _amount 32, the 8 farthest are muted and the other 32 are
        /// unmuted or kept playing.
        /// </summary>
        public void AllowOnlyClosestUnmutedFires(int _amount)
        {
            List<GameObject> activeFires = GetActiveFires();
            GameObject[] closestActiveFires = GetClosestActiveFires(_amount);

            foreach (GameObject activeFire in activeFires)
            {
                if(System.Linq.Enumerable.Contains(closestActiveFires, activeFire)) // If close to player
                {
                    UnMuteFire(activeFire);
                }
                else
                {
                    MuteFire(activeFire);
                }
            }
        }

        private void EnforceFireAudioSourceLimit()
        {
            // The desktop limit is used on every platform.
            AllowOnlyClosestUnmutedFires(AudioSourceLimit_Desktop);
        }

        public async UniTaskVoid EnforceFireAudioSourceLimit_Async()
        {
            // Both steps finish synchronously before the yield to FixedUpdate, so callers see
            // their effects immediately.
            EnforceFireAudioSourceLimit();
            HandleFireAudioBoost();
            await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
        }


        public int GetUnmutedFireCount()
        {
            List<GameObject> activeFires = GetActiveFires();
            int unmutedFires = 0;
            for (int i = 0; i < activeFires.Count; i++)
            {
                if(IsFireMuted(activeFires[i])) unmutedFires++;
            }
            return unmutedFires;
        }

        public float FireAudioCompensationFactor
        {
            get => fireAudioCompensationFactor;
            set => fireAudioCompensationFactor = value;
        }

        public void HandleFireAudioBoost()
        {
            // Compares the active count with the limit, not with how many sources actually play.
            // The multiplier is never below 1, and only a value above 1 routes sources to the
            // boosted mixer group; for example, 200 active against 32 gives 6.25 × 0.2 = 1.25.
            float audioMult = GetFireAudioCompensation(activeFireCount, AudioSourceLimit_Current);
            audioMult *= FireAudioCompensationFactor;

            audioMult = Mathf.Max(1, audioMult);

            List<GameObject> activeFires = GetActiveFires();
            for (int i = 0; i < activeFires.Count; i++)
            {
                if(audioMult > 1)
                {
                    var src = GetFireAudioSource_UseCache(activeFires[i]);
                    src.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXDiegeticBoosted;
                }

                SFXSourcePool.Instance.SetSFXAudioSourceVolume_Unlocked(GetFireAudioSource_UseCache(activeFires[i]), audioMult);
            }
        }
        /// <summary>
        /// Returns 0 when either count is non-positive, 1 when all active fires fit under the
        /// limit, and otherwise the ratio, such as 48 / 32 = 1.5.
        /// </summary>
        private float GetFireAudioCompensation(int _activeFires, int _unmutedFires)
        {
            if(_unmutedFires <= 0 || _activeFires <= 0)
            {
                return 0f;
            }
            if(_activeFires <= _unmutedFires)
            {
                return 1f;
            }

            return (float)_activeFires / _unmutedFires;
        }

        /// <summary>
        /// Uses the number of playing sources instead of the limit, and applies neither the factor
        /// nor the clamp: 40 active with 32 playing gives 1.25.
        /// </summary>
        public float FireCurrentAudioVolume => GetFireAudioCompensation(activeFireCount, GetUnmutedFireCount());

        [Header("Title Screen")]
        [SerializeField] private GameObject titleScreenFire;
        [SerializeField] private GameObject titleScreenFireAlt;

        // The fire burning behind the title screen, and the other one the post-ending title screens show.
        public void HideTitleScreenFire()
        {
            if (titleScreenFire != null) titleScreenFire.SetActive(false);
        }

        public void ShowTitleScreenFireAlt()
        {
            if (titleScreenFireAlt != null) titleScreenFireAlt.SetActive(true);
        }


        private void Awake()
        {
            TrySetSingleton();
        }

        private void Start()
        {
            // Without this flag the field stays empty until InitializeFires is called from
            // elsewhere.
            if (setupOnStart)
            {
                InitializeFires(new Types.MatrixSize((int)fieldDimensions.y, (int)fieldDimensions.x), originAcreIndex);
            }
        }
    }
}
