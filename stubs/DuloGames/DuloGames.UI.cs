// Stand-in for DuloGames UI (UI asset pack): the namespace DuloGames.UI, imported by item scripts that use none of its types
namespace DuloGames.UI
{
}
