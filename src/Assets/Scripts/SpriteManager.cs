/*
 * Lazily found singleton on the GameManager object, found or added the same way as RoundManager.
 * Awake claims Instance only for the first component, but every instance starts loading from the
 * Resources Sprite folder. The loading is an asynchronous request for Sprite/f0 in a coroutine
 * plus a synchronous LoadAll of every GameObject in that folder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FruitGarden
{
    public class SpriteManager : MonoBehaviour
    {
        private static readonly object lockObject = new object();
        private static SpriteManager _instance;

        private Dictionary<string, Sprite> _spriteMap;


        public static SpriteManager Instance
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

                            if (go == null)
                            {
                                // Returns null without caching when GameManager is absent, so
                                // later accesses search again.
                                return null;
                            }

                            _instance = go.GetComponent<SpriteManager>();

                            if (_instance == null)
                            {

                                _instance = go.AddComponent<SpriteManager>();

                            }
                            return _instance;

                        }

                    }
                }
                return _instance;
            }

        }
        private void Awake()
        {

            if (_instance == null)
            {
                _instance = this;
            }
            // Runs for every instance, including those that did not become Instance.
            Initialized();

        }


        private void Initialized()
        {
            StartCoroutine(StartLoadSprite());


            GameObject[] gameObjects = Resources.LoadAll<GameObject>("Sprite");

        }

        private IEnumerator StartLoadSprite()
        {

            ResourceRequest request = Resources.LoadAsync<GameObject>("Sprite/f0");
            // Yielding the ResourceRequest resumes the coroutine once the asynchronous load has
            // finished.
            yield return request;
            if (request.isDone)
            {

            }
        }


        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                // Cleared only when this object holds the slot, so destroying a duplicate keeps
                // the registered instance.
                _instance = null;
            }
        }
    }
}
