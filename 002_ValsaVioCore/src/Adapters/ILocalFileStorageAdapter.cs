/*
 * Resolves, lists and deletes local files and folders on the device. Callers address them either
 * by a plain file name or by a LocalStorageDirectory folder plus optional path segments. All file
 * work is asynchronous except naming a folder.
 */
using MvvmCross;
using System.IO;
using System.Threading.Tasks;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface ILocalFileStorageAdapter
    {
        Task<string> GetLocalFilePathAsync(string fileName);

        /// <summary>
        /// Gibt den lokalen Pfad auf dem Gerät zurück.
        /// </summary>
        Task<string> GetLocalFilePathAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task<FileInfo[]> GetFilesAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task<DirectoryInfo[]> GetDirectoriesAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task DeleteAsync(string filePath);
        Task DeleteAsync(LocalStorageDirectory directory);

        string GetDirectoryName(LocalStorageDirectory directory);
    }
}
