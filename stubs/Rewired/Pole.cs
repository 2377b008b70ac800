// Stand-in for Rewired's Pole: which way a key pushes an axis.
namespace Rewired
{
    public enum Pole
    {
        Positive,
        Negative,
    }
}
