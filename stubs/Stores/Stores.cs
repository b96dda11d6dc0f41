// Stand-in for the Stores namespace that BoosterButton imports (nothing of it is used; a namespace needs a type).
namespace Stores
{
    internal static class StoresNamespace { }
}
