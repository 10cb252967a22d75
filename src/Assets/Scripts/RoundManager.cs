/*
 * Provides a lazily found singleton for the round. Instance returns the cached component, or else
 * searches for a GameObject named GameManager and gets or adds a RoundManager on it. Awake lets
 * the first instance claim the slot, and OnDestroy clears it only when the destroyed instance
 * holds it.
 */
using UnityEngine;

namespace FruitGarden
{
    /// <summary>
    /// 回合管理器
    /// 游戏界面的管理器
    /// 暂停界面，还有游戏界面
    /// </summary>
    public class RoundManager : MonoBehaviour
    {
        private static readonly object lockObject = new object();
        private static RoundManager _instance;

        public static RoundManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (lockObject)
                    {
                        if (_instance == null)
                        {
                            GameObject go = GameObject.Find("GameManager");

                            // With no GameManager, this returns null without caching anything, so
                            // the next access searches again.
                            if (go == null)
                            {
                                return null;
                            }

                            _instance = go.GetComponent<RoundManager>();

                            if (_instance == null)
                            {

                                _instance = go.AddComponent<RoundManager>();

                            }
                            return _instance;

                        }
                    }
                }
                return _instance;
            }

        }

        protected void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        // Start is called before the first frame update
        protected void Start()
        {

        }
        void Update()
        {

        }
        protected void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
