// Stand-in for LuaFramework: Base, Manager, IManager, SoundManager (no audio device), ObjectPoolManager/GameObjectPool, TimerManager/TimerEvent.
using System.Collections.Generic;
using UnityEngine;
using LuaFramework;

public interface IManager { }

public class Base : MonoBehaviour
{
    protected ObjectPoolManager ObjPoolManager { get { return AppFacade.Instance.GetManager<ObjectPoolManager>("ObjectPoolManager"); } }
}

public class Manager : Base, IManager { }

namespace LuaFramework
{
    /// <summary>声音管理器：本机没有声卡，什么也不播放</summary>
    public class SoundManager : Manager
    {
        public void Play(string name, Vector3 position = default, float volume = 1f, bool single = false) { }
        public void PlayBacksound(string name, bool canPlay, bool loop = true) { }
    }

    public class TimerEvent { }

    public class TimerManager : Manager { }

    public class GameObjectPool
    {
        readonly string poolName;
        readonly GameObject poolObjectPrefab;
        readonly Transform poolRoot;
        readonly Stack<GameObject> availableObjStack = new Stack<GameObject>();

        public GameObjectPool(string poolName, GameObject poolObjectPrefab, int initCount, Transform pool)
        {
            this.poolName = poolName;
            this.poolObjectPrefab = poolObjectPrefab;
            poolRoot = pool;
            for (int i = 0; i < initCount; i++) ReturnObjectToPool(NewObjectInstance());
        }

        GameObject NewObjectInstance()
        {
            GameObject go = Object.Instantiate(poolObjectPrefab);
            go.name = poolName;
            return go;
        }

        public GameObject NextAvailableObject()
        {
            GameObject go = availableObjStack.Count > 0 ? availableObjStack.Pop() : NewObjectInstance();
            go.SetActive(true);
            return go;
        }

        public void ReturnObjectToPool(GameObject go)
        {
            go.SetActive(false);
            go.transform.SetParent(poolRoot, false);
            availableObjStack.Push(go);
        }
    }

    public class ObjectPoolManager : Manager
    {
        readonly Dictionary<string, GameObjectPool> m_GameObjectPools = new Dictionary<string, GameObjectPool>();
        Transform m_PoolRootObject;

        Transform PoolRootObject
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

        public GameObjectPool CreatePool(string poolName, int initSize, int maxSize, GameObject prefab)
        {
            if (!m_GameObjectPools.TryGetValue(poolName, out var pool))
                m_GameObjectPools.Add(poolName, pool = new GameObjectPool(poolName, prefab, initSize, PoolRootObject));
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
