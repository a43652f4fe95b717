using System.Collections.Generic;

namespace Cfx96DriverLoader.Emulation
{
    /// <summary>
    /// Узел дерева.
    /// </summary>
    public class TreeNode
    {
        #region object used methods

        /// <summary>
        /// Тип узла.
        /// </summary>
        public NodeTypes NodeType { get; set; }

        /// <summary>
        /// Текст узла.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Дочерние узлы.
        /// </summary>
        public List<TreeNode> Nodes
        {
            get { return this._nodes; }
        }

        /// <summary>
        /// The child list is created with the node and the property has no setter, so Nodes is
        /// never null. Children are added by changing the list itself.
        /// </summary>
        private readonly List<TreeNode> _nodes = new List<TreeNode>();

        #endregion
    }
}
