using System;
using DortaTor.Csa.Evaluation.Devices;

namespace DeviceViewDesigner.ViewModels
{
    /// <summary>
    /// A block of the designer's block gallery: the name that the gallery shows, and the block that a drag of the item
    /// onto the diagram adds.
    /// </summary>
    public sealed class BlockGalleryItem
    {
        private readonly Func<Block> createBlock;

        public BlockGalleryItem(string name, Func<Block> createBlock)
        {
            Name = name;
            this.createBlock = createBlock;
        }

        public string Name { get; }

        /// <summary>
        /// Creates a new block of the item.
        /// </summary>
        public Block CreateBlock() => createBlock();
    }
}
