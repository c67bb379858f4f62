// Stand-in for the NuGet package Mopups (not served here); not the package itself.
namespace Mopups.Enums;

public enum MoveAnimationOptions
{
    Center,
    Left,
    Right,
    Top,
    Bottom
}
