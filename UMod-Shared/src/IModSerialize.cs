using System.IO;

namespace UMod.Shared
{
    /// <summary>
    /// Implemented by types that write and read themselves in the mod binary format.
    /// </summary>
    internal interface IModSerialize
    {
        void OnModSerialize(BinaryWriter stream);

        /// <summary>
        /// Must read values in exactly the order and types that OnModSerialize writes them.
        /// </summary>
        void OnModDeserialize(BinaryReader stream);
    }
}
