// Stands in for the PCLStorage package: the app's local storage is the Personal folder (created if missing, as on Android), over System.IO.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public enum CreationCollisionOption
    {
        ReplaceExisting
    }

    public interface IFile
    {
        string Path { get; }

        Task DeleteAsync();
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public Folder LocalStorage => new Folder(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create));
    }

    public class Folder
    {
        private readonly string path;

        public Folder(string path)
        {
            this.path = path;
        }

        public Task<IFile> GetFileAsync(string name)
        {
            string full = System.IO.Path.Combine(path, name);
            // A missing file throws here as the call is made, before any task is returned;
            // PCLStorage's async GetFileAsync reports it through the returned task instead, so
            // there it surfaces only when the task is awaited.
            if (!System.IO.File.Exists(full))
                throw new FileNotFoundException("File not found", full);
            return Task.FromResult<IFile>(new LocalFile(full));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            string full = System.IO.Path.Combine(path, name);
            if (System.IO.File.Exists(full))
                return Task.FromResult(ExistenceCheckResult.FileExists);
            return Task.FromResult(Directory.Exists(full) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }

        public Task<IFile> CreateFileAsync(string name, CreationCollisionOption option)
        {
            string full = System.IO.Path.Combine(path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
            System.IO.File.WriteAllBytes(full, new byte[0]);
            return Task.FromResult<IFile>(new LocalFile(full));
        }

        private class LocalFile : IFile
        {
            public LocalFile(string path)
            {
                Path = path;
            }

            public string Path { get; }

            public Task DeleteAsync()
            {
                System.IO.File.Delete(Path);
                return Task.CompletedTask;
            }
        }
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file)
        {
            return System.IO.File.ReadAllTextAsync(file.Path);
        }

        public static Task WriteAllTextAsync(this IFile file, string contents)
        {
            return System.IO.File.WriteAllTextAsync(file.Path, contents);
        }
    }
}
