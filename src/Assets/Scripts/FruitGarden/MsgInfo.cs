/*
 * Messages for the Android side. MsgInfo pairs a command id with any payload, and ConsumeData
 * describes a purchase by name, price and count.
 */
namespace FruitGarden
{
    /// <summary>
    /// 发给Android的消息
    /// </summary>
    public class MsgInfo
    {
        /// <summary>
        /// 消息编号
        /// </summary>
        public static class Command
        {
            public const int HIDE_AD = 5;
            public const int SHOW_AD = 17;
        }

        public int id;
        /// <summary>
        /// Typed as object, so a receiver must cast it to the type the sender used.
        /// </summary>
        public object data;

        public MsgInfo(int id, object data)
        {
            this.id = id;
            this.data = data;
        }
    }

    /// <summary>
    /// 统计消息编号
    /// </summary>
    public enum MsgType
    {
        LEVEL_COUNT = 33
    }

    /// <summary>
    /// 消费数据
    /// </summary>
    public class ConsumeData
    {
        public string name;
        public int price;
        public int count;

        public ConsumeData(string name, int price, int count)
        {
            this.name = name;
            this.price = price;
            this.count = count;
        }
    }
}
