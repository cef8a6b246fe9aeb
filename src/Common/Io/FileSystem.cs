/*
 * Puts the file, folder and XDocument calls behind IFileSystem, with one thin member per call that
 * forwards straight to File, Directory or XDocument.
 */
using System.IO;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.Common.Io
{
    public interface IFileSystem
    {
        bool FileExists(string path);
        bool FileWithContentExists(string path);
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        void EnsureDirectoryFor(string filePath);
        string ReadAllText(string path);
        void WriteAllText(string path, string contents);
        void WriteAllBytes(string path, byte[] bytes);
        XDocument LoadXDocFromFile(string path);
    }

    public class FileSystem : IFileSystem
    {
        public bool FileExists(string path) => File.Exists(path);

        /// <summary>
        /// True only for an existing file longer than zero bytes, so an empty file counts as
        /// absent.
        /// </summary>
        public bool FileWithContentExists(string path) => File.Exists(path) && new FileInfo(path).Length > 0;

        public bool DirectoryExists(string path) => Directory.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        /// <summary>
        /// Creates the folder that holds filePath, and does nothing if it already exists. Resolving
        /// the full path first gives a bare relative file name the current folder instead of an
        /// empty directory name.
        /// </summary>
        public void EnsureDirectoryFor(string filePath) => Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));

        public string ReadAllText(string path) => File.ReadAllText(path);

        public void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);

        public void WriteAllBytes(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);

        public XDocument LoadXDocFromFile(string path) => XDocument.Load(path);
    }
}
