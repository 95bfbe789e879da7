using PaintDotNet;

namespace PnmPropertyBasedFileTypes {
    /// <summary>
    /// The class to provide the file type interface implementations to Paint.NET.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo))]
    public sealed class FileTypeFactory : IFileTypeFactory {

        /// <summary>
        /// Each call returns new instances, so no file type shares state with another through this
        /// factory.
        /// </summary>
        public FileType[] GetFileTypeInstances() {
            return new FileType[] {
				new PamFileType(),
				new PbmFileType(),
				new PgmFileType(),
				new PpmFileType()
            };
        }
	}

}
