// Stand-in for the uTools package: the game names its namespace and uses nothing of it, so it holds
// only a placeholder, as a namespace with no type does not reach another assembly.
namespace uTools
{
    internal static class Placeholder { }
}
