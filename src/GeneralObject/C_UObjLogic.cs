/*
 * Component that gives a GeneralObject one pooled Unity object. It spawns the prefab through
 * UnityPools, gets or adds a TUObj behaviour on the instance and binds it to the owner. The
 * instance goes back to the pool on an explicit DespawnUObject or when the component is reset.
 */
using Utility.PoolSystem;

namespace Utility.GeneralObject
{
    /// <summary>
    /// 处理UnityGameObject相关逻辑的组件
    /// </summary>
    /// <typeparam name="TUObj"></typeparam>
    public class C_UObjLogic<TUObj> : GeneralObject.BaseComponent where TUObj : BaseUObject
    {
        public TUObj UObj { get; private set; }

        public void SpawnUObject(UnityEngine.GameObject prefab)
        {
            // Only one instance per component: a second call is ignored while UObj is set.
            if (UObj != null) return;

            var item = UnityPools.Spawn(prefab);
            UObj = item.gameObject.GetOrAddComponent<TUObj>();
            UObj.Init(Obj);
        }

        public void SpawnUObject(UnityEngine.GameObject prefab, UnityPoolItemSpawnParam param)
        {
            if (UObj != null) return;

            var item = UnityPools.Spawn(prefab, param);
            UObj = item.gameObject.GetOrAddComponent<TUObj>();
            UObj.Init(Obj);
        }

        public void DespawnUObject()
        {
            if (UObj != null)
            {
                UnityPools.Despawn(UObj);
                // Clearing UObj lets a later SpawnUObject call create a new instance.
                UObj = null;
            }
        }

        protected override void OnReset()
        {
            base.OnReset();
            
            DespawnUObject();
        }
    }
}
