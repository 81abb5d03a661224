// Stand-in for the ArabicSupport text library: only imported, so only the namespace.
namespace ArabicSupport
{
    internal static class Marker { }
}
