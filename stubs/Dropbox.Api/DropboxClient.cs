// Stand-in for the Dropbox .NET SDK (Dropbox.Api): the file upload, download and delete the
// document manager calls. No Dropbox server is reached: the files are kept under the user's local
// application data folder ("Dropbox stand-in"), at the path they would have in the Dropbox.
using Dropbox.Api.Files;
using Dropbox.Api.Stone;

namespace Dropbox.Api
{
    public class DropboxClient : IDisposable
    {
        /// <summary>
        /// The access token is ignored and nothing is authenticated, unlike the SDK, which sends it
        /// with each request.
        /// </summary>
        public DropboxClient(string oauth2AccessToken)
        {
            Files = new FilesUserRoutes(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dropbox stand-in"));
        }

        public FilesUserRoutes Files { get; }

        public void Dispose()
        {
        }
    }

    /// <summary>An error the service answered with; TError says which.</summary>
    public class ApiException<TError> : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }
}

namespace Dropbox.Api.Stone
{
    public interface IDownloadResponse<out TResponse> : IDisposable
    {
        TResponse Response { get; }

        Task<Stream> GetContentAsStreamAsync();
    }
}

namespace Dropbox.Api.Files
{
    public class WriteMode
    {
        private WriteMode()
        {
        }

        public sealed class Overwrite
        {
            public static readonly WriteMode Instance = new();
        }
    }

    public class FileMetadata
    {
        public string Name { get; init; } = string.Empty;
        public ulong Size { get; init; }
    }

    public class DeleteResult
    {
        public FileMetadata Metadata { get; init; } = new();
    }

    /// <summary>Download and delete name a path that holds no file.</summary>
    public class LookupError
    {
    }

    public class FilesUserRoutes
    {
        private readonly string _root;

        internal FilesUserRoutes(string root)
        {
            _root = root;
        }

        private string LocalPath(string path)
        {
            if (!path.StartsWith('/'))
            {
                throw new ArgumentException("A Dropbox path starts with '/'.", nameof(path));
            }
            return Path.Combine(_root, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        private static FileMetadata MetadataOf(string localPath) =>
            new() { Name = Path.GetFileName(localPath), Size = (ulong)new FileInfo(localPath).Length };

        public async Task<FileMetadata> UploadAsync(string path, WriteMode mode, Stream body)
        {
            var localPath = LocalPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(localPath)!);
            await using (var file = File.Create(localPath))
            {
                await body.CopyToAsync(file);
            }
            return MetadataOf(localPath);
        }

        /// <summary>
        /// Not being async, this throws at the call when the file is missing, where the SDK returns
        /// a faulted task; the SDK also reports a DownloadError there, not a LookupError.
        /// </summary>
        public Task<IDownloadResponse<FileMetadata>> DownloadAsync(string path)
        {
            var localPath = LocalPath(path);
            if (!File.Exists(localPath))
            {
                throw new ApiException<LookupError>($"path/not_found: {path}");
            }
            return Task.FromResult<IDownloadResponse<FileMetadata>>(new DownloadResponse(MetadataOf(localPath), localPath));
        }

        /// <summary>
        /// The SDK reports a missing path as a DeleteError; this stub throws a LookupError at the
        /// call instead of faulting the task.
        /// </summary>
        public Task<DeleteResult> DeleteV2Async(string path)
        {
            var localPath = LocalPath(path);
            if (!File.Exists(localPath))
            {
                throw new ApiException<LookupError>($"path_lookup/not_found: {path}");
            }
            var metadata = MetadataOf(localPath);
            File.Delete(localPath);
            return Task.FromResult(new DeleteResult { Metadata = metadata });
        }

        private sealed class DownloadResponse(FileMetadata response, string localPath) : IDownloadResponse<FileMetadata>
        {
            public FileMetadata Response { get; } = response;

            public Task<Stream> GetContentAsStreamAsync() => Task.FromResult<Stream>(File.OpenRead(localPath));

            public void Dispose()
            {
            }
        }
    }
}
