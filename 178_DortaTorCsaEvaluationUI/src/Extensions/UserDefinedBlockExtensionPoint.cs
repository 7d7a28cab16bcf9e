using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Evaluation.UI.Extensions
{
    /// <summary>
    /// The extension point of the user-defined blocks (UDB) that plug-ins bring: each extension names a block
    /// component, handed out by its extension id.
    /// </summary>
    public sealed class UserDefinedBlockExtensionPoint : ExtensionPoint, IUserDefinedBlockFactory
    {
        private readonly IGenericFactory factory;

        public UserDefinedBlockExtensionPoint(IGenericFactory factory)
            : base(typeof(Block))
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
        }

        /// <summary>
        /// The block of the extension with the given id; null when no plug-in brings it.
        /// </summary>
        public Block GetUserDefinedBlock(string id)
        {
            return this.TryGetExtension(id, out Extension extension) ? this.factory.GetById<Block>(extension.ExtensionId) : null;
        }

        public void Release(Block block)
        {
            if (block != null)
            {
                this.factory.Release(block);
            }
        }

        protected override void DoProcess(Extension extension)
        {
            extension.AssertNotNull(nameof(extension));
        }

        protected override bool DoRemoveExtension(Extension extension)
        {
            return true;
        }
    }
}
