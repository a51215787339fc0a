using System.Threading.Tasks;

using PCLStorage;

namespace FenleVik.Core.Helpers
{
    /// <summary>
    /// This class sits in FenleVik.Core.Helpers, where the name File resolves to it. Code in this
    /// namespace therefore writes System.IO.File for the framework class.
    /// </summary>
    public static class File
    {
        #region Methods
        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="name">The name of the file.</param>
        /// <returns>Task running the operation.</returns>
        public static async Task Delete(string name)
        {
            // ConfigureAwait(false) throughout: no continuation here needs the caller's context.
            IFile file = await FileSystem.Current.LocalStorage.GetFileAsync(name).ConfigureAwait(false);
            await file.DeleteAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Checks if the specified file exists.
        /// </summary>
        /// <param name="name">The name of the file.</param>
        /// <returns>The operation's result.</returns>
        public static async Task<bool> IsFile(string name)
        {
            // A folder with this name gives false.
            return await FileSystem.Current.LocalStorage.CheckExistsAsync(name).ConfigureAwait(false) == ExistenceCheckResult.FileExists;
        }

        /// <summary>
        /// Checks if the specified folder exists.
        /// </summary>
        /// <param name="name">The name of the folder.</param>
        /// <returns>The operation's result.</returns>
        public static async Task<bool> IsFolder(string name)
        {
            // A file with this name gives false.
            return await FileSystem.Current.LocalStorage.CheckExistsAsync(name).ConfigureAwait(false) == ExistenceCheckResult.FolderExists;
        }

        /// <summary>
        /// Reads the specified file's contents.
        /// </summary>
        /// <param name="name">The name of the file.</param>
        /// <returns>The operation's result.</returns>
        public static async Task<string> Read(string name)
        {
            IFile file = await FileSystem.Current.LocalStorage.GetFileAsync(name).ConfigureAwait(false);

            return await file.ReadAllTextAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Saves the specified file with its contents.
        /// </summary>
        /// <param name="name">The name of the file.</param>
        /// <param name="content">The content of the file.</param>
        /// <returns>Task running the operation.</returns>
        public static async Task Save(string name, string content)
        {
            // An existing file of this name is overwritten, never appended to.
            IFile file = await FileSystem.Current.LocalStorage.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting).ConfigureAwait(false);
            await file.WriteAllTextAsync(content).ConfigureAwait(false);
        }
        #endregion
    }
}
