// Item.cs 引用的命名空间
namespace TheGame
{
}
