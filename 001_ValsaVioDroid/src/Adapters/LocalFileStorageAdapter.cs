using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using MvvmCross;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Droid.Adapters
{
    /// <summary>
    /// Each storage directory is a folder of the same name under the app's private files folder;
    /// asking for a path in it creates the folders that lead to it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LocalFileStorageAdapter : ILocalFileStorageAdapter
    {
        private static string FilesFolder => Application.Context.FilesDir.AbsolutePath;

        public Task<string> GetLocalFilePathAsync(string fileName)
        {
            return Task.FromResult(Path.Combine(FilesFolder, fileName));
        }

        public Task<string> GetLocalFilePathAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var path = GetPath(directory, pathElements);
            Directory.CreateDirectory(pathElements.Length == 0 ? path : Path.GetDirectoryName(path));
            return Task.FromResult(path);
        }

        /// <summary>
        /// A folder that does not exist has no files.
        /// </summary>
        public Task<FileInfo[]> GetFilesAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var folder = new DirectoryInfo(GetPath(directory, pathElements));
            return Task.FromResult(folder.Exists ? folder.GetFiles() : new FileInfo[0]);
        }

        public Task<DirectoryInfo[]> GetDirectoriesAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var folder = new DirectoryInfo(GetPath(directory, pathElements));
            return Task.FromResult(folder.Exists ? folder.GetDirectories() : new DirectoryInfo[0]);
        }

        public Task DeleteAsync(string filePath)
        {
            File.Delete(filePath);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes the storage directory with everything in it.
        /// </summary>
        public Task DeleteAsync(LocalStorageDirectory directory)
        {
            var path = GetDirectoryPath(directory);
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            return Task.CompletedTask;
        }

        public string GetDirectoryName(LocalStorageDirectory directory) => directory.ToString();

        private string GetDirectoryPath(LocalStorageDirectory directory) => Path.Combine(FilesFolder, GetDirectoryName(directory));

        private string GetPath(LocalStorageDirectory directory, string[] pathElements) =>
            Path.Combine(new[] { GetDirectoryPath(directory) }.Concat(pathElements).ToArray());
    }
}
