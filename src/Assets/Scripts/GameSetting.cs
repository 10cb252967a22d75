/*
 * Lazily created singleton holding debug settings: reading Instance before one exists makes a new
 * GameObject named GameSetting with this component. Awake sets DebugMode to false, overriding its
 * true default.
 */
using UnityEngine;

public class GameSetting : MonoBehaviour {
    public bool DebugMode = true;
    public int TestLevel = 1;

    private static GameSetting instance;

    public static GameSetting Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("GameSetting");
                instance = go.AddComponent<GameSetting>();
            }
            return instance;
        }
    }

    void Awake()
    {
        DebugMode = false;
    }

    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
