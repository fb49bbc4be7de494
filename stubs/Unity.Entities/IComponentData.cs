// Stand-in for Unity.Entities.IComponentData and ISharedComponentData (early entity system): marker interfaces of entity data.
namespace Unity.Entities
{
    /// <summary>Per-entity data struct.</summary>
    public interface IComponentData { }

    /// <summary>Data struct whose value is shared by entities; groups filter on its value (Equals).</summary>
    public interface ISharedComponentData { }
}
