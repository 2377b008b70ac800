// Stand-in for Rewired's ModifierKeyFlags: the modifier keys a keyboard row needs (none here).
namespace Rewired
{
    [System.Flags]
    public enum ModifierKeyFlags
    {
        None = 0,
    }
}
