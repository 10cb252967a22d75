// Stand-in for LuaFramework: Base, Manager, IManager, SoundManager (no audio device), ObjectPoolManager/GameObjectPool, TimerManager/TimerEvent.
using System.Collections.Generic;
using UnityEngine;
using LuaFramework;

public interface IManager
{
}

public class Base : MonoBehaviour
{
    protected ObjectPoolManager ObjPoolManager
    {
        get { return AppFacade.Instance.GetManager<ObjectPoolManager>("ObjectPoolManager"); }
    }
}

public class Manager : Base, IManager
{
}

namespace LuaFramework
{
    /// <summary>
    /// 声音管理器：本机没有声卡，什么也不播放
    /// </summary>
    public class SoundManager : Manager
    {
        public void Play(string name, Vector3 position = default, float volume = 1f, bool single = false)
        {
        }

        public void PlayBacksound(string name, bool canPlay, bool loop = true)
        {
        }
    }

    public class TimerEvent
    {
    }

    public class TimerManager : Manager
    {
    }

    public class GameObjectPool
    {
        private readonly string m_PoolName;
        private readonly GameObject m_PoolObjectPrefab;
        private readonly Transform m_PoolRoot;
        private readonly Stack<GameObject> m_AvailableObjects = new Stack<GameObject>();

        internal GameObjectPool(string poolName, GameObject poolObjectPrefab, Transform poolRoot)
        {
            m_PoolName = poolName;
            m_PoolObjectPrefab = poolObjectPrefab;
            m_PoolRoot = poolRoot;
        }

        private GameObject NewObjectInstance()
        {
            GameObject go = Object.Instantiate(m_PoolObjectPrefab);
            go.name = m_PoolName;
            return go;
        }

        internal GameObject NextAvailableObject()
        {
            GameObject go = m_AvailableObjects.Count > 0 ? m_AvailableObjects.Pop() : NewObjectInstance();
            go.SetActive(true);
            return go;
        }

        internal void ReturnObjectToPool(GameObject go)
        {
            go.SetActive(false);
            go.transform.SetParent(m_PoolRoot, false);
            m_AvailableObjects.Push(go);
        }
    }

    public class ObjectPoolManager : Manager
    {
        private readonly Dictionary<string, GameObjectPool> m_GameObjectPools = new Dictionary<string, GameObjectPool>();
        private Transform m_PoolRootObject;

        private Transform PoolRootObject
        {
            get
            {
                if (m_PoolRootObject == null)
                {
                    m_PoolRootObject = new GameObject("ObjectPool").transform;
                    m_PoolRootObject.SetParent(transform, false);
                }
                return m_PoolRootObject;
            }
        }

        /// <summary>
        /// initSize and maxSize are ignored here, so the pool starts empty and grows as needed,
        /// while the LuaFramework pool creates initSize instances up front.
        /// </summary>
        public GameObjectPool CreatePool(string poolName, int initSize, int maxSize, GameObject prefab)
        {
            GameObjectPool pool;
            if (!m_GameObjectPools.TryGetValue(poolName, out pool))
            {
                pool = new GameObjectPool(poolName, prefab, PoolRootObject);
                m_GameObjectPools.Add(poolName, pool);
            }
            return pool;
        }

        public GameObject Get(string poolName)
        {
            return m_GameObjectPools[poolName].NextAvailableObject();
        }

        public void Release(string poolName, GameObject go)
        {
            m_GameObjectPools[poolName].ReturnObjectToPool(go);
        }
    }
}
