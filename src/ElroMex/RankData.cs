/*
 * ECS component holding an entity's row and column slot, its order, and the formation it belongs
 * to.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace ElroMex
{
    [System.Serializable]
    public struct RankData
        : IComponentData
    {
        public int row;
        public int column;
        public int order;
        public RankFormation formation;

        /// <summary>
        /// The parameters take Order last, unlike the field order.
        /// </summary>
        public RankData(int Row, int Column, RankFormation Formation, int Order)
        {
            this.row = Row;
            this.column = Column;
            this.formation = Formation;
            this.order = Order;
        }
    }
}
