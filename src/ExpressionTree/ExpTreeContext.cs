/*
 * Pooled context passed through a tree run, carrying an optional logger that is dropped on
 * despawn.
 */
using Utility.PoolSystem;

namespace Utility.ExpressionTree
{
    public class ExpTreeContext : DisposablePoolItem
    {
        public TextSystem.TextBuilder Logger { get; set; }



        // clean
        protected override void OnDespawn(PoolEventContext context)
        {
            Logger = null;
        }
    }
}
