// Stand-in for tar-cs's TarReader (namespace tar_cs), a library no registry serves: it reads the entries of a tar
// archive one after the other, handing the work on to SharpZipLib's TarInputStream.
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;

namespace tar_cs
{
    public class TarReader
    {
        private readonly TarInputStream _tar;

        /// <summary>
        /// Reads nothing yet: the stream is read from where it stands at the first <see cref="MoveNext" />.
        /// </summary>
        public TarReader(Stream tarredData)
        {
            _tar = new TarInputStream(tarredData, Encoding.UTF8) { IsStreamOwner = false };
        }

        /// <summary>
        /// Moves to the next file's header, past what is left of the current one; false at the end of the archive.
        /// </summary>
        public bool MoveNext(bool skipData)
        {
            return _tar.GetNextEntry() != null;
        }

        /// <summary>
        /// Copies the current file's data to the stream.
        /// </summary>
        public void Read(Stream dataDestination)
        {
            _tar.CopyEntryContents(dataDestination);
        }
    }
}
