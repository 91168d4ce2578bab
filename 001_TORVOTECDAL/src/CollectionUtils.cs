using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Logging;

namespace TORVOTEC.DAL;

/// <summary>
/// contains the logged-in user collections
/// </summary>
public sealed class CollectionUtils
{
    /// <summary>
    /// send logging output
    /// </summary>
    private readonly ILogger _logger;
    /// <summary>
    /// storage for the user defined collections
    /// </summary>
    private readonly BlobStorageService _blobStorageService;
    /// <summary>
    /// holds the member id
    /// </summary>
    private readonly MemberUtils _memberUtils;
    /// <summary>
    /// an in memory copy of the user personal collections
    /// </summary>
    private List<AssetCollection> CollectionList { get; set; } = new List<AssetCollection>();

    /// <summary>
    /// collection utility
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="blobStorageService">storage for the user defined collections</param>
    /// <param name="memberUtils">holds the member id</param>
    public CollectionUtils(ILogger<CollectionUtils> logger, BlobStorageService blobStorageService, MemberUtils memberUtils)
    {
        _logger = logger;
        _blobStorageService = blobStorageService;
        _memberUtils = memberUtils;
    }

    /// <summary>
    /// create a new collection
    /// </summary>
    /// <param name="collectionName"></param>
    public async Task AddCollection(string collectionName)
    {
        // Loads from storage first, so a new collection is not lost when the list is later
        // replaced.
        if (!IsLoaded)
        {
            await ListCollection();
        }
        var newCollection = new AssetCollection(collectionName, new List<EquipmentModel>(), false);
        // A change in the collection saves the whole list to storage.
        newCollection.OnChange += SaveOnChange;
        CollectionList.Add(newCollection);
        await NotifyStateChanged();
    }

    /// <summary>
    /// add the machine to the primary collection, if the primary collection exists
    /// </summary>
    /// <param name="machinePak"></param>
    public async Task AddToPrimaryCollection(MachinePakData machinePak)
    {
        if (!IsLoaded)
        {
            await ListCollection();
        }
        AssetCollection? primaryCollection = CollectionList.FirstOrDefault(x => x.IsPrimary);
        // Does nothing when no collection is marked primary.
        primaryCollection?.AddAsset(machinePak);
    }

    /// <summary>
    /// add a list of machines to the primary collection, if the primary collection exists
    /// </summary>
    /// <param name="machinePaks"></param>
    public async Task AddRangeToPrimaryCollection(IEnumerable<MachinePakData> machinePaks)
    {
        if (!IsLoaded)
        {
            await ListCollection();
        }
        AssetCollection? primaryCollection = CollectionList.FirstOrDefault(x => x.IsPrimary);
        primaryCollection?.AddRangeAsset(machinePaks);
    }

    /// <summary>
    /// remove the machine from the primary collection
    /// </summary>
    /// <param name="machinePak"></param>
    public async Task RemoveFromPrimaryCollection(MachinePakData machinePak)
    {
        if (!IsLoaded)
        {
            await ListCollection();
        }
        AssetCollection? primaryCollection = CollectionList.FirstOrDefault(x => x.IsPrimary);
        primaryCollection?.RemoveFromCollection(machinePak);
    }

    /// <summary>
    /// Get the primary collection; if no primary collection exists, set the first collection as primary
    /// </summary>
    /// <returns></returns>
    public AssetCollection? GetPrimaryCollection()
    {
        AssetCollection? primaryCollection = CollectionList.FirstOrDefault(x => x.IsPrimary);
        if (primaryCollection == null)
        {
            // The side effect marks the first collection primary but does not save it.
            primaryCollection = CollectionList.FirstOrDefault();
            // if there is no primary, then the first collection becomes the primary.
            if (primaryCollection != null)
            {
                primaryCollection.IsPrimary = true;
            }
        }
        return primaryCollection;
    }

    /// <summary>
    /// retrieve the available collections; if the collection list is not loaded from the last call, then
    /// we read the collection from storage. If the user is not logged in, then we read the archived anonymous
    /// collection listing from storage
    /// </summary>
    /// <returns></returns>
    public async Task<IEnumerable<AssetCollection>> ListCollection()
    {
        if (!IsLoaded)
        {
            // Double-checked load: the flag is read again inside the lock, because another caller
            // may have loaded while this one waited.
            await HardtLock.WaitAsync();
            try
            {
                if (!IsLoaded)
                {
                    // retrieve the logged-in member
                    MemberData member = await _memberUtils.GetMember();

                    // read from the backend datastore
                    string content = await _blobStorageService.ReadJson(member.MemberId);
                    if (string.IsNullOrEmpty(content))
                    {
                        // When the member has no stored collections, the anonymous member's
                        // collections are adopted once, saved under the member, and then forgotten.
                        MemberData memberAnonymous = await _memberUtils.GetMemberAnonymous(false);
                        if (memberAnonymous.MemberId != Guid.Empty)
                        {
                            content = await _blobStorageService.ReadJson(memberAnonymous.MemberId);
                            if (!string.IsNullOrEmpty(content))
                            {
                                await _blobStorageService.WriteJson(member.MemberId, content);
                            }
                            await _memberUtils.ForgetMemberAnonymous();
                        }
                    }
                    if (!string.IsNullOrEmpty(content))
                    {
                        List<AssetCollection>? clist = JsonSerializer.Deserialize<List<AssetCollection>>(content);
                        if (clist != null)
                        {
                            CollectionList = clist;
                        }
                    }
                    bool primaryCollectionFound = false;
                    foreach (AssetCollection assetCollection in CollectionList)
                    {
                        // Keeps at most one primary: any later collection marked primary is
                        // cleared.
                        if (primaryCollectionFound)
                        {
                            assetCollection.IsPrimary = false;
                        }
                        primaryCollectionFound = primaryCollectionFound || assetCollection.IsPrimary;
                        assetCollection.OnChange += SaveOnChange;
                    }
                    // if there is no primary, then the first collection becomes the primary.
                    if ((!primaryCollectionFound) && (CollectionList.Count > 0))
                    {
                        CollectionList.First().IsPrimary = true;
                    }
                    IsLoaded = true;
                }
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Unable to obtain the collection of the user from the storage.");
            }
            finally
            {
                // IsLoaded is set only when loading succeeds, so a failed load is tried again. The
                // lock is static, so it is shared by every instance.
                HardtLock.Release();
            }
        }
        return CollectionList;
    }

    /// <summary>
    /// "Primary" gets an E4 cc (hexadecimal) Corresponding RGB colors are 228, 164, 0.
    /// a generic gift tag emoji is used as the unique place holder. The emoji is converted
    /// into a Byte array and the first element is incremented; thus the Hex will change accordingly.
    /// the array is converted into an Emoji again; and URL encoded, which converts specific
    /// characters into ASCII characters prefixed with a %.
    /// </summary>
    /// <param name="assetCollection"></param>
    /// <returns></returns>
    public string GetImagePlaceholder(AssetCollection assetCollection)
    {
        //https://developer.mozilla.org/en-US/docs/Web/Security/CSP#risks_summary
        //https://stackoverflow.com/questions/13352870/is-32-bit-ffffff-the-same-as-24-bit-ffffff-for-overlaying-background-colors
        const string pl = "\U0001F380"; // "🎀"; // gift tag emoji
        byte[] bytes = Encoding.UTF32.GetBytes(pl);
        // Shifts the lowest code point byte by the collection's position, giving each collection a
        // different emoji; an index of -1 shifts it down by one.
        bytes[0] = (byte)(bytes[0] + CollectionList.IndexOf(assetCollection));
        string emoji = HttpUtility.UrlEncode(Encoding.UTF32.GetString(bytes));
        // The collection name and the emoji are URL-encoded.
        return $"https://fakeimg.pl/200x200/A3A9B2/FFFFFF?retina=1&text={HttpUtility.UrlEncode(assetCollection.GetName())} {emoji}&font_size=16&font=museo";
    }

    /// <summary>
    /// remove a user collection
    /// </summary>
    /// <param name="assetCollection"></param>
    public async Task RemoveCollection(AssetCollection assetCollection)
    {
        assetCollection.OnChange -= SaveOnChange;
        CollectionList.Remove(assetCollection);
        await NotifyStateChanged();
    }

    /// <summary>
    /// mark the collection as the primary collection for the logged-in user
    /// </summary>
    /// <param name="assetCollection"></param>
    public async Task SetPrimary(AssetCollection assetCollection)
    {
        foreach (AssetCollection aCollection in CollectionList)
        {
            aCollection.IsPrimary = false;
        }
        assetCollection.IsPrimary = true;
        await NotifyStateChanged();
    }

    /// <summary>
    /// Attached to each collection's OnChange, and detached by the same method when it is removed.
    /// </summary>
    private async void SaveOnChange()
    {
        await NotifyStateChanged();
    }

    /// <summary>
    /// Save the in memory copy of the user collections in the backend datastore
    /// </summary>
    private async Task NotifyStateChanged()
    {
        // Every save serialises the full list under the shared static lock; a write failure is
        // only logged.
        using (_logger.BeginScope("NotifyStateChanged({})", CollectionList.Count))
        {
            await HardtLock.WaitAsync();
            try
            {
                // write to the backend datastore
                MemberData member = await _memberUtils.GetMember();
                // Calling this while ListCollection holds the lock would wait for it, because
                // SemaphoreSlim is not reentrant.
                string json = JsonSerializer.Serialize(CollectionList);
                await _blobStorageService.WriteJson(member.MemberId, json);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Unable to save the collection of the user to the storage.");
            }
            finally
            {
                HardtLock.Release();
            }
        }
    }

    /// <summary>
    /// singleton locks
    /// </summary>
    private static readonly SemaphoreSlim HardtLock = new SemaphoreSlim(1);
    private bool IsLoaded = false;
}
