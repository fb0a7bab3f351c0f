/*
 * Empty class used only as an identity token: pools compare keys by reference.
 */
namespace Utility.PoolSystem
{
    using JetBrains.Annotations;

    [PublicAPI]
    public class SpawnKey
    {
    }
}
