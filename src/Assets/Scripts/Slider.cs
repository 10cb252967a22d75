/*
 * A minimal slider that drives an Image's fill amount. Assigning value clamps it to 0..1, stores
 * it, writes it to the fill image and raises onValueChanged. Holding A or D in Update nudges the
 * fill directly by 0.1 each frame, leaving m_Value and the event untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderEvent : UnityEngine.Events.UnityEvent<float>
{

}


public class Slider : MonoBehaviour
{
    [SerializeField]
    protected Image m_Background;//背景
    [SerializeField]
    protected Image m_FillArea;//填充区域
    [SerializeField]
    protected float m_Value;//值
    [SerializeField]
    protected SliderEvent m_OnValueChanged = new SliderEvent();//当值改变的委托
    

    public float value { get { return m_Value; } set { Set(value); } }

    public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.A))
        {
            if (m_FillArea!=null)
            {
                m_FillArea.fillAmount += 0.1f;
            }
        }
        else if (Input.GetKey(KeyCode.D))
        {
            if (m_FillArea != null)
            {
                m_FillArea.fillAmount -= 0.1f;
            }
        }
    }


    void Set(float value)
    {
        // For example, 1.4 becomes 1 and -0.2 becomes 0 before it is stored and broadcast.
        float current = Mathf.Clamp01(value);//过滤数据，确保数据在0和1之间
        m_Value = current;

        m_FillArea.fillAmount = m_Value;
        m_OnValueChanged.Invoke(m_Value);
    }
}
