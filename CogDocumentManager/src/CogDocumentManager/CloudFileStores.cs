/*
 * Three IRemoteFileStore implementations map a "/"-separated relative path onto an item in
 * OneDrive, Google Drive or Dropbox, each built from one bare access token. AccessTokenCredential
 * hands that token to the Graph client unchanged. OneDrive and Dropbox address items by path
 * directly. Google Drive has no paths, so each folder name is resolved under its parent by query,
 * and missing folders are created only when uploading. Downloads either return the service's
 * stream or buffer the file in memory, and each store maps the service error it catches to null or
 * false.
 */
using Azure.Core;
using Dropbox.Api;
using Dropbox.Api.Files;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Upload;
using Microsoft.Graph;
using Microsoft.Graph.Models.ODataErrors;
using System.IO;

namespace CogDocumentManager;

/// <summary>
/// The cloud services are reached with the access token the service issued for the account, kept
/// as the document management password.
/// </summary>
internal sealed class AccessTokenCredential(string accessToken) : TokenCredential
{
    /// <summary>
    /// The token is reported as never expiring and the requested scopes are ignored, so the client
    /// keeps reusing it. A revoked or expired token shows up as a failed service call.
    /// </summary>
    public override AccessToken GetToken(TokenRequestContext requestContext, CancellationToken cancellationToken) =>
        new(accessToken, DateTimeOffset.MaxValue);

    /// <summary>
    /// Wraps the synchronous result; no I/O happens here.
    /// </summary>
    public override ValueTask<AccessToken> GetTokenAsync(TokenRequestContext requestContext, CancellationToken cancellationToken) =>
        new(GetToken(requestContext, cancellationToken));
}

/// <summary>Files in the signed-in account's OneDrive, by path from its root.</summary>
public class OneDriveFileStore(string accessToken) : IRemoteFileStore
{
    private readonly GraphServiceClient _client = new(new AccessTokenCredential(accessToken));
    private string? _driveId;

    private async Task<Microsoft.Graph.Drives.Item.Items.Item.DriveItemItemRequestBuilder> ItemAsync(string path)
    {
        // The drive id is fetched on first use and cached. If the lookup yields null, the field
        // stays null and the next call fetches again.
        _driveId ??= (await _client.Me.Drive.GetAsync())?.Id;
        // ItemWithPath addresses the item relative to the drive root, so a path like
        // "Docs/a/15.pdf" needs no id lookups for its folders.
        return _client.Drives[_driveId].Items["root"].ItemWithPath(path);
    }

    public async Task UploadAsync(string path, Stream content) =>
        await (await ItemAsync(path)).Content.PutAsync(content);

    public async Task<Stream?> DownloadAsync(string path)
    {
        try
        {
            return await (await ItemAsync(path)).Content.GetAsync();
        }
        catch (ODataError e) when (e.ResponseStatusCode == 404)
        {
            // Only a 404 becomes null; every other Graph error propagates to the caller.
            return null;
        }
    }

    public async Task<bool> DeleteAsync(string path)
    {
        try
        {
            await (await ItemAsync(path)).DeleteAsync();
            return true;
        }
        catch (ODataError e) when (e.ResponseStatusCode == 404)
        {
            return false;
        }
    }
}

/// <summary>Files in the account's Google Drive, by folder names from My Drive.</summary>
public class GoogleDriveFileStore(string accessToken) : IRemoteFileStore
{
    private const string FolderType = "application/vnd.google-apps.folder";

    private readonly DriveService _service = new(new BaseClientService.Initializer
    {
        HttpClientInitializer = GoogleCredential.FromAccessToken(accessToken),
        ApplicationName = "CogDocumentManager"
    });

    /// <summary>
    /// Backslashes are escaped before quotes so that the backslash added for a quote is not doubled
    /// again: O'Brien becomes 'O\'Brien'.
    /// </summary>
    private static string Quote(string name) => "'" + name.Replace("\\", "\\\\").Replace("'", "\\'") + "'";

    private async Task<Google.Apis.Drive.v3.Data.File?> FindAsync(string name, string parentId, bool folder)
    {
        var request = _service.Files.List();
        // Matches one name among the direct, untrashed children of parentId and separates folders
        // from files by mime type. "root" is accepted as the id of My Drive.
        request.Q = $"name = {Quote(name)} and {Quote(parentId)} in parents and trashed = false and mimeType " +
                    (folder ? "=" : "!=") + $" {Quote(FolderType)}";
        request.Fields = "files(id, name)";
        // When several items share the name, the first listed match is used; no match gives null.
        return (await request.ExecuteAsync()).Files?.FirstOrDefault();
    }

    /// <summary>The id of the folder holding the file at path, made on the way when create is set.</summary>
    private async Task<string?> FolderIdAsync(string path, bool create)
    {
        var parentId = "root";
        // Every segment except the last is a folder name: "a/b/c.pdf" walks a, then b, and returns
        // b's id, while "c.pdf" returns "root".
        var folders = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        foreach (var name in folders.Take(folders.Length - 1))
        {
            var folder = await FindAsync(name, parentId, true);
            if (folder == null)
            {
                // Lookups made with create false stop at the first missing folder and return null,
                // so reads and deletes create nothing.
                if (!create) return null;
                var newFolder = new Google.Apis.Drive.v3.Data.File { Name = name, MimeType = FolderType, Parents = [parentId] };
                folder = await _service.Files.Create(newFolder).ExecuteAsync();
            }
            parentId = folder.Id;
        }
        return parentId;
    }

    private async Task<Google.Apis.Drive.v3.Data.File?> FileAsync(string path)
    {
        var folderId = await FolderIdAsync(path, false);
        return folderId == null ? null : await FindAsync(Path.GetFileName(path), folderId, false);
    }

    public async Task UploadAsync(string path, Stream content)
    {
        var folderId = await FolderIdAsync(path, true);
        // folderId cannot be null here because create is true.
        var existing = await FindAsync(Path.GetFileName(path), folderId!, false);
        // An existing file keeps its id and only gets new content; otherwise a file is created
        // under the folder. The content type is always application/pdf.
        IUploadProgress progress = existing != null
            ? await _service.Files.Update(new Google.Apis.Drive.v3.Data.File(), existing.Id, content, "application/pdf").UploadAsync()
            : await _service.Files.Create(new Google.Apis.Drive.v3.Data.File { Name = Path.GetFileName(path), Parents = [folderId] },
                content, "application/pdf").UploadAsync();
        // The upload reports failure through its progress object rather than by throwing, so the
        // stored exception is rethrown here.
        if (progress.Status == UploadStatus.Failed)
        {
            throw progress.Exception;
        }
    }

    public async Task<Stream?> DownloadAsync(string path)
    {
        var file = await FileAsync(path);
        if (file == null) return null;
        // The whole file is buffered in memory and rewound so callers read it from the start.
        var content = new MemoryStream();
        await _service.Files.Get(file.Id).DownloadAsync(content);
        content.Position = 0;
        return content;
    }

    public async Task<bool> DeleteAsync(string path)
    {
        var file = await FileAsync(path);
        if (file == null) return false;
        await _service.Files.Delete(file.Id).ExecuteAsync();
        return true;
    }
}

/// <summary>Files in the account's Dropbox, by path from its root.</summary>
public class DropboxFileStore(string accessToken) : IRemoteFileStore
{
    private readonly DropboxClient _client = new(accessToken);

    /// <summary>
    /// Dropbox paths are absolute, so a leading "/" is added; Overwrite replaces any file already
    /// there.
    /// </summary>
    public async Task UploadAsync(string path, Stream content) =>
        await _client.Files.UploadAsync("/" + path, WriteMode.Overwrite.Instance, content);

    public async Task<Stream?> DownloadAsync(string path)
    {
        try
        {
            // The content is copied out before the response is disposed, because its stream
            // belongs to the response.
            using var response = await _client.Files.DownloadAsync("/" + path);
            var content = new MemoryStream();
            await using (var stream = await response.GetContentAsStreamAsync())
            {
                await stream.CopyToAsync(content);
            }
            content.Position = 0;
            return content;
        }
        catch (ApiException<LookupError>)
        {
            return null;
        }
    }

    public async Task<bool> DeleteAsync(string path)
    {
        try
        {
            await _client.Files.DeleteV2Async("/" + path);
            return true;
        }
        catch (ApiException<LookupError>)
        {
            return false;
        }
    }
}
