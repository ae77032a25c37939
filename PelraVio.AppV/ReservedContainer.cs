using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    /// Provides access to a container used in App-V packages created with prerelease builds of the client.
    /// </summary>
    /// <remarks>
    /// The ReservedContainer represents a short, empty section that is related to provisional code used in 
    /// an app-v 4.0 release candidate or beta version. 
    /// </remarks>
    public class ReservedContainer: Container 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReservedContainer"/> class.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        public ReservedContainer(BinaryReader fileReader): base(fileReader) 
        {
        }
    }
}
