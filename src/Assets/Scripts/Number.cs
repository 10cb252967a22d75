using UnityEngine;
/// <summary>
/// 数字控制类
/// </summary>
public class Number : MonoBehaviour
{
    [SerializeField]
    private int m_Number;
    [SerializeField]
    private Sprite[] numberSprites = new Sprite[10];

    public int number
    {
        get { return m_Number; }

        set
        {
            m_Number = value;
            // The field is stored before OnNumberChanged runs, so the handler and m_Number both
            // see the new value.
            OnNumberChanged(value);
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 数字变化时的处理
    /// </summary>
    private void OnNumberChanged(int number)
    {
              
    }
}
