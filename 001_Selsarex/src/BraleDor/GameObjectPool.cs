/*
 * Recycles clones of one prefab: size inactive copies are created under the pool, handed out with
 * Spawn and returned with Despawn. The queue holds every object the pool owns, whether it is out
 * or not, and spawnedObjects marks which ones are out. PopFromPool rotates the queue until it
 * reaches an object that is not out, and creates an extra clone when the scan finds none. Loading
 * is deferred from Start, but a Spawn that comes earlier loads the pool on demand.
 */
using UnityEngine;
using System.Collections.Generic;
using XtraOps;
using static XtraOps.StrOps;

namespace BraleDor
{
    public class GameObjectPool : MonoBehaviour
    {
        [SerializeField]
        private int size;
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private Queue<GameObject> objectPool;
        [SerializeField]
        private bool clearParentOnSpawn = true;
        [SerializeField]
        private bool restoreTransformOnDespawn = true;
        /// <summary>
        /// Objects currently handed out; Despawn accepts only members of this set.
        /// </summary>
        HashSet<GameObject> spawnedObjects = new HashSet<GameObject>();

        public int SpawnedObjectsCount => spawnedObjects.Count;

        // Populate the pool with dead objects
        private void LoadObjectPool()
        {
            if (prefab == null)
            {
                DebugConsole.LogError<GameObjectPool>("[ERROR] LoadObjectPool(): Prefab is unassigned!", gameObject, true);
                return;
            }

            if (objectPool != null) return;

            objectPool = new Queue<GameObject>();

            for (int i = 0; i < size; i++)
            {
                GameObject o = CreateObject(prefab);
                o.SetActive(false);
                objectPool.Enqueue(o);
            }
        }

        private GameObject CreateObject(GameObject _prefab)
        {
            GameObject newObject = FInitUtils.Instantiate(_prefab);
            
            TransformOps.CopyTo(_prefab.transform, newObject.transform);

            newObject.transform.SetParent(transform);

            TransformOps.CopyTo(_prefab.transform, newObject.transform);

            return newObject;
        }

        private GameObject PopFromPool()
        {
            if (objectPool == null)
                LoadObjectPool();

            GameObject spawnObject = null;

            // Scans at most size entries, sending each one that is out to the back of the queue.
            for (int i = 0; i < size; i++)
            {
                spawnObject = objectPool.Dequeue();

                if(spawnObject == null)
                {
                    Debug.Log("WHAAT!!!??!?!??", spawnObject);
                }

                if(!spawnedObjects.Contains(spawnObject))
                {
                    break;
                }
                objectPool.Enqueue(spawnObject);
                spawnObject = null;
            }

            // Overflow clones become permanent pool members, since they are enqueued below like
            // any other object.
            if (spawnObject == null)
            {
                DebugConsole.LogWarning<GameObjectPool>("[WARNING] PopFromPool(): GameObject pool ran out! New instance will be created on the spot!", gameObject, true);
                spawnObject = CreateObject(prefab);
            }

            // The chosen object goes back into the queue; spawnedObjects, not queue membership,
            // keeps it from being handed out twice.
            objectPool.Enqueue(spawnObject);
            spawnedObjects.Add(spawnObject);

            // Detaches the object from the pool to the scene root; Despawn parents it back under
            // the pool.
            if(clearParentOnSpawn) spawnObject.transform.SetParent(null);

            spawnObject.SetActive(true);

            return spawnObject;
        }

        public GameObject Spawn()
        {
            return PopFromPool();
        }


        public GameObject Spawn(Vector3 _position)
        {
            GameObject newObj = PopFromPool();
            newObj.transform.position = _position;
            return newObj;
        }


        public T Spawn<T>() where T: Component
        {
            GameObject obj = Spawn();
            // On a miss the warning is logged, but the object stays spawned and null is returned.
            if(!obj.TryGetComponent(out T component))
            {
                DebugConsole.LogWarning<GameObjectPool>("[WARNING] Spawn<"+ Colored(typeof(T)) +">(): Component not found in GameObject(" + Clrd(Qt(obj.name)) + ")", gameObject, true);
            }
            return component;
        }

        public T Spawn<T>(Vector3 _position) where T : Component
        {
            // The component must exist, since its gameObject is read straight away.
            T newObj = Spawn<T>();
            newObj.gameObject.transform.position = _position;
            return newObj;
        }


        public void Despawn(GameObject _go)
        {
            // An object this pool did not hand out, or one already returned, only logs a warning.
            if (!spawnedObjects.Remove(_go))
            {
                DebugConsole.LogWarning<GameObjectPool>("[WARNING] Despawn(): The kid is not my son: " + Clrd(Qt(_go.name)) + " (doesn't belong to this " + nameof(GameObjectPool) +")", gameObject, true);
                return;
            }
            _go.SetActive(false);

            // Resets world position, rotation and local scale to the prefab's before parenting the
            // object back under the pool.
            if(restoreTransformOnDespawn)
            {
                _go.transform.position = prefab.transform.position;
                _go.transform.rotation = prefab.transform.rotation;
                _go.transform.localScale = prefab.transform.localScale;
            }

            _go.transform.SetParent(transform);
        }

        public void Despawn<T>(T _comp) where T : Component
        {
            Despawn(_comp.gameObject);
        }


        private void Start()
        {
            // Loading goes through Invoke with zero delay, so it runs after Start returns rather
            // than inside it.
            Invoke(nameof(LoadObjectPool),0f);
        }
    }
}
