namespace FruitGarden
{
    /// <summary>
    /// 可交换的元素
    /// </summary>
    public interface ISwitchableElement
    {
    }

    /// <summary>
    /// 可强化的元素
    /// </summary>
    public interface IStrengthenableElement
    {
    }

    /// <summary>
    /// 可下落的元素
    /// </summary>
    public interface IFallableElement
    {
    }
}
