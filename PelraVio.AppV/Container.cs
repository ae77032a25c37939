using System.IO;
using PelraVio.AppV;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents a Container struct as defined by the 'Common Container Header' table
    /// </summary>
    public abstract class Container
    {
        /// <summary>
        ///     Common header metadata for all containers
        /// </summary>
        private CommonHeader header;

        /// <summary>
        ///     Creates a new instance of Container and reads it from the stream
        ///     and processes to the end of the container.
        /// </summary>
        /// <param name="fileReader"></param>
        public Container(BinaryReader fileReader)
        {
            // The header is read in the base constructor, so it is complete before any subclass
            // constructor body runs. Subclasses continue from the byte just after the 90-byte
            // header.
            this.header = new CommonHeader(fileReader);
        }

        /// <summary>
        ///     Gets the common header metadata
        /// </summary>
        public CommonHeader Header
        {
            get { return this.header; }
        }
    }
}
