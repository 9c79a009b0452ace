using System.IO;
using System.Net.Http;

namespace WelraBex.Common;

/// <summary>
/// Downloads one file over HTTP to a path, reporting progress as it goes: the file size when the
/// server gives one (else null), the bytes so far, and the percentage (null without a size).
/// </summary>
public sealed class HttpClientDownloadWithProgress : IDisposable
{
    public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

    private const int BufferSize = 81920;

    private readonly string _downloadUrl;
    private readonly string _destinationFilePath;
    private HttpClient? _httpClient;

    public event ProgressChangedHandler? ProgressChanged;

    public HttpClientDownloadWithProgress(string downloadUrl, string destinationFilePath)
    {
        _downloadUrl = downloadUrl;
        _destinationFilePath = destinationFilePath;
    }

    public async Task StartDownload()
    {
        _httpClient = new HttpClient { Timeout = TimeSpan.FromDays(1) };

        using var response = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();

        long? totalBytes = response.Content.Headers.ContentLength;
        await using var contentStream = await response.Content.ReadAsStreamAsync();
        await using var fileStream = new FileStream(_destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None, BufferSize, true);

        var buffer = new byte[BufferSize];
        long totalRead = 0;
        int lastPercent = -1;
        int read;
        while ((read = await contentStream.ReadAsync(buffer)) > 0)
        {
            await fileStream.WriteAsync(buffer.AsMemory(0, read));
            totalRead += read;

            double? percent = totalBytes is > 0 ? Math.Round((double)totalRead / totalBytes.Value * 100, 2) : null;
            // Reported when the whole percentage moves (or always without a known size).
            if (percent == null || (int)percent.Value != lastPercent)
            {
                lastPercent = percent == null ? lastPercent : (int)percent.Value;
                ProgressChanged?.Invoke(totalBytes, totalRead, percent);
            }
        }

        ProgressChanged?.Invoke(totalBytes, totalRead, totalBytes is > 0 ? 100 : null);
    }

    public void Dispose()
    {
        _httpClient?.Dispose();
    }
}
