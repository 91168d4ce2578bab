/*
 * Stores and loads one JSON document per member as a blob named by the member GUID in a fixed
 * container. WriteJson uploads the text as UTF-8 with a JSON content type and reports success as a
 * bool. ReadJson returns the text, or an empty string when the blob is absent, the download fails
 * or any exception occurs.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace TORVOTEC.DAL
{
    public class BlobStorageService
    {
        private readonly ILogger<BlobStorageService> _logger;

        private const string AzureStorageConnectionString =
            "BlobEndpoint=https://storageaccount.example/;SharedAccessSignature=YOUR_SAS_TOKEN";
        private const string BlobContainerName = "collections";


        public BlobStorageService(ILogger<BlobStorageService> logger)
        {
            _logger = logger;
        }
 
        internal async Task<bool> WriteJson(Guid memberId, string content)
        {
            try
            {
                // A new container client is built on each call from the constant connection string
                // and container name.
                BlobContainerClient containerClient = new BlobContainerClient(AzureStorageConnectionString, BlobContainerName);
                // The Guid is formatted the same way on write and read, so each member maps to
                // exactly one blob name.
                string blobName = $"{memberId}.json";
                BlobClient blobClient = containerClient.GetBlobClient(blobName);

                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
                {
                    BlobContentInfo? upload = (await blobClient.UploadAsync(stream, new BlobHttpHeaders { ContentType = "application/json" })).Value;
                    if (upload != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including network and authorization errors, is logged and turned
                // into false rather than thrown.
                _logger?.LogCritical(ex, "ERROR while trying to write json into the collections container.");
            }
            return false;
        }

        internal async Task<string> ReadJson(Guid memberId)
        {
            try
            {
                BlobContainerClient containerClient = new BlobContainerClient(AzureStorageConnectionString, BlobContainerName);
                string blobName = $"{memberId}.json";
                BlobClient blobClient = containerClient.GetBlobClient(blobName);
                if ((blobClient != null) && (await blobClient.ExistsAsync()))
                {
                    var result = await blobClient.DownloadContentAsync();
                    if ((result != null) && (result.HasValue) && (result.GetRawResponse() != null) && (!result.GetRawResponse().IsError))
                    {
                        // Content is BinaryData, and ToString decodes it as UTF-8, matching the
                        // encoding WriteJson uses.
                        return result.Value.Content.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.LogCritical(ex, "ERROR while trying to read json from the collections container.");
            }
            // Callers treat an empty string as no stored document.
            return string.Empty;
        }

    }
}
