/*
 * Loads equipment records for the Global and Instance libraries, fills in their category, brand,
 * manufacturer and industry details, and keeps one enriched list per library in a static cache
 * shared by every instance. Lookups by machine id read that cache and search Global before
 * Instance. The paged provider for virtualized lists reads the global API directly and enriches
 * only the requested page. The sync methods push fetched equipment data to the local client API
 * and report success only on an exact OK reply. MemberUtils resolves the signed-in member, or else
 * an anonymous id kept in browser localStorage.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Text.Json;

namespace TORVOTEC.DAL
{
    /// <inheritdoc />
    /// <summary>
    /// EquipmentUtils
    /// </summary>
    public sealed class EquipmentUtils
    {
        /// <summary>
        /// Static, so every EquipmentUtils instance in the process shares it; entries are only ever
        /// added, so a library's list is loaded and enriched on first use and then kept.
        /// </summary>
        private static readonly ConcurrentDictionary<LibrarySource, IEnumerable<MachinePakData>> DictionaryCache = new();

        private readonly ILogger _logger;
        private readonly ApiEquipmentsGlobal _apiEquipmentsGlobal;
        private readonly ApiEquipmentsInstance _apiEquipmentsInstance;
        private readonly ApiIndustries _apiIndustries;
        private readonly ApiManufacturers _apiManufacturers;
        private readonly ApiBrands _apiBrands;
        private readonly ApiCategoriesGlobal _apiCategoriesGlobal;
        private readonly ApiCategoriesInstance _apiCategoriesInstance;
        private readonly ApiEquipmentData _apiEquipmentData;
        private readonly ApiRalbevelClient _apiRalbevelClient;

        public EquipmentUtils(
            ILogger<EquipmentUtils> logger,
            ApiEquipmentsGlobal apiEquipmentsGlobal,
            ApiEquipmentsInstance apiEquipmentsInstance,
            ApiCategoriesGlobal apiCategoriesGlobal,
            ApiCategoriesInstance apiCategoriesInstance,
            ApiEquipmentData apiEquipmentData,
            ApiRalbevelClient apiRalbevelClient,
            ApiBrands apiBrands,
            ApiManufacturers apiManufacturers,
            ApiIndustries apiIndustries)
        {
            _logger = logger;
            _apiEquipmentsGlobal = apiEquipmentsGlobal;
            _apiEquipmentsInstance = apiEquipmentsInstance;
            _apiCategoriesGlobal = apiCategoriesGlobal;
            _apiCategoriesInstance = apiCategoriesInstance;
            _apiEquipmentData = apiEquipmentData;
            _apiRalbevelClient = apiRalbevelClient;
            _apiBrands = apiBrands;
            _apiManufacturers = apiManufacturers;
            _apiIndustries = apiIndustries;
        }

        /// <summary>
        /// Fetches one pak's data as text and forwards it unchanged; null or whitespace text
        /// returns false without calling the client.
        /// </summary>
        public async Task<bool> SyncEquipmentData(GetEquipmentPak request)
        {
            string equipmentData = await _apiEquipmentData.GetEquipmentData(request);
            if (string.IsNullOrWhiteSpace(equipmentData))
            {
                return false;
            }
            string result = await _apiRalbevelClient.PutEquipmentData(equipmentData);
            return result == "OK";
        }

        /// <summary>
        /// Works like SyncEquipmentData but for many paks at once, wrapping the fetched text in a
        /// collection header named Default before sending it.
        /// </summary>
        public async Task<bool> SyncEquipmentDatas(IEnumerable<GetEquipmentPak> request)
        {
            string equipmentData = await _apiEquipmentData.GetEquipmentDatas(request);
            if (string.IsNullOrWhiteSpace(equipmentData)) return false;
            string header = JsonSerializer.Serialize(new FRalbevelDireqSyncCPP { CollectionName = "Default", TotalMachines = 0, MachineDataArray = Array.Empty<FMachineDataCPP>() });
            // If the header's JSON ends with its empty array and closing brace, dropping the last
            // three characters and appending equipmentData and a brace puts the fetched text where
            // the array was; TotalMachines stays 0 in what is sent.
            header = string.Concat(header.AsSpan(0, header.Length - 3), equipmentData, "}");
            string result = await _apiRalbevelClient.PutEquipmentDatas(header);
            return result == "OK";
        }

        /// <summary>
        /// Any exception from the request or from deserializing is written to the console and
        /// becomes a null result; a JSON null body also yields null.
        /// </summary>
        public async Task<FRalbevelDireqMachinePakInventoryCPP?> GetRalbevelClientLocalPaks()
        {
            try
            {
                var equipmentPakString = await _apiRalbevelClient.GetAssetList();
                return JsonSerializer.Deserialize<FRalbevelDireqMachinePakInventoryCPP>(equipmentPakString);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"ERROR: {ex.Message} {ex.InnerException} {ex.StackTrace}");
            }
            return null;
        }

        /// <summary>
        /// Searches only the global cache. Returns null when the machine is not cached or the pak
        /// data deserializes to null. Without a signed-in member there is no pak data, and the
        /// record comes with none.
        /// </summary>
        public async Task<Tuple<MachinePakData, FMachineDataCPP>?> GetMachinePakData(int machineId)
        {
            var machinePakData = (await GetMachinePakDatas()).FirstOrDefault(x => x.MachineId == machineId);
            if (machinePakData != null)
            {
                var request = new GetEquipmentPak { MachinePakId = machinePakData.MachinePakId };
                var equipmentPakString = await _apiEquipmentData.GetEquipmentData(request);
                // Empty pak text still returns the cached record, paired with a null data part
                // that callers must check.
                if (string.IsNullOrEmpty(equipmentPakString))
                {
                    return new Tuple<MachinePakData, FMachineDataCPP>(machinePakData, null!);
                }
                var equipmentPakData = JsonSerializer.Deserialize<FMachineDataCPP>(equipmentPakString);
                if (equipmentPakData != null)
                {
                    return new Tuple<MachinePakData, FMachineDataCPP>(machinePakData, equipmentPakData);
                }
            }
            return null;
        }

        public async Task<IEnumerable<MachinePakData>> GetMachinePakDatas()
        {
            return await GetEquipmentsFromCache(LibrarySource.Global);
        }

        /// <summary>
        /// Returns only machines found in a cache; ids with no record in either library are left
        /// out, unlike the single-item overload below.
        /// </summary>
        public async Task<IEnumerable<MachinePakData>> GetMachinePakDatas(IEnumerable<EquipmentModel> equipments)
        {
            var machineIds = equipments.Select(x => x.EquipmentId).ToArray();
            var globalMachinePakData = (await GetEquipmentsFromCache(LibrarySource.Global)).Where(x => machineIds.Contains(x.MachineId));
            var instanceMachinePakData = (await GetEquipmentsFromCache(LibrarySource.Instance)).Where(x => machineIds.Contains(x.MachineId));
            // Global comes first in the concatenation, so when an id is in both libraries
            // DistinctBy keeps the Global record; for example, id 7 in both yields only Global's
            // 7. The result is lazy, so the filtering runs when the caller enumerates it.
            return globalMachinePakData.Concat(instanceMachinePakData).DistinctBy(x => x.MachineId);
        }

        /// <summary>
        /// Never returns null despite its signature: Global is searched before Instance, and a miss
        /// in both logs a warning and yields a bare record that holds only the machine id, with no
        /// details or search words.
        /// </summary>
        public async Task<MachinePakData?> GetMachinePakData(EquipmentModel equipmentModel)
        {
            var globalMachinePakData = (await GetEquipmentsFromCache(LibrarySource.Global)).FirstOrDefault(x => x.MachineId == equipmentModel.EquipmentId);
            if (globalMachinePakData is not null) return globalMachinePakData;

            var instanceMachinePakData = (await GetEquipmentsFromCache(LibrarySource.Instance)).FirstOrDefault(x => x.MachineId == equipmentModel.EquipmentId);
            if (instanceMachinePakData is not null) return instanceMachinePakData;

            _logger.LogWarning("GetMachinePakData({equipmentModel}) has an unhandled value.", equipmentModel);
            return new MachinePakData { MachineId = equipmentModel.EquipmentId };
        }

        /// <summary>
        /// Serves a virtualized list by loading every global item from the API instead of the
        /// cache, sorting by primaryKey and enriching only the page. For StartIndex 40 and Count 20
        /// it returns sorted positions 40 through 59, together with the API's total count.
        /// </summary>
        public async Task<ItemsProviderResult<MachinePakData>> GetMachinePakDatas(ItemsProviderRequest request, Func<MachinePakData, int> primaryKey)
        {
            var items = await _apiEquipmentsGlobal.GetItems();
            var equipments = items.Items.OrderBy(primaryKey).Skip(request.StartIndex).Take(request.Count);
            equipments = await FetchEquipmentAdditionalInfo(LibrarySource.Global, equipments);
            return new ItemsProviderResult<MachinePakData>(equipments, items.TotalItemCount);
        }

        private async Task<IEnumerable<MachinePakData>> GetEquipmentsFromCache(LibrarySource librarySource)
        {
            // ContainsKey and TryAdd are separate steps, so two first calls at once can both fetch
            // and enrich; TryAdd keeps whichever finishes first, and both calls then return that
            // stored list.
            if (!DictionaryCache.ContainsKey(librarySource))
            {
                var equipments = Array.Empty<MachinePakData>().AsEnumerable();
                switch (librarySource)
                {
                    case LibrarySource.Global:
                        equipments = (await _apiEquipmentsGlobal.GetItems()).Items;
                        _apiEquipmentsGlobal.ClearCache();
                        break;
                    case LibrarySource.Instance:
                        equipments = (await _apiEquipmentsInstance.GetItems()).Items;
                        _apiEquipmentsInstance.ClearCache();
                        break;
                    // None or Both reach here: nothing is fetched, and an empty list is enriched
                    // and cached for that key.
                    default:
                        _logger.LogWarning("GetEquipmentsFromCache({librarySource}) has an unhandled value.", librarySource);
                        break;
                }
                equipments = await FetchEquipmentAdditionalInfo(librarySource, equipments);
                DictionaryCache.TryAdd(librarySource, equipments);
            }
            return DictionaryCache.GetValueOrDefault(librarySource) ?? Array.Empty<MachinePakData>();
        }

        /// <summary>
        /// Sets detail fields on each item in place and returns the same sequence, so the enriched
        /// objects are the ones the caller passed in. Each item costs five awaited lookups run one
        /// after another, or three when the source has no category API.
        /// </summary>
        private async Task<IEnumerable<MachinePakData>> FetchEquipmentAdditionalInfo(LibrarySource librarySource, IEnumerable<MachinePakData> machinePakDatas)
        {
            // Categories come from the API that matches the library, while brands, manufacturers
            // and industries use one shared API for both.
            BaseDictionary<MachineCategoryData>? categoryApi = null;
            switch (librarySource)
            {
                case LibrarySource.Global:
                    categoryApi = _apiCategoriesGlobal;
                    break;
                case LibrarySource.Instance:
                    categoryApi = _apiCategoriesInstance;
                    break;
                default:
                    _logger.LogWarning("FetchEquipmentAdditionalInfo({librarySource}) has an unhandled value.", librarySource);
                    break;
            }
            foreach (var equipment in machinePakDatas)
            {
                if (categoryApi is not null)
                {
                    equipment.PrimaryCategoryData = await categoryApi.GetData(equipment.CategoryPrimary);
                    equipment.SecondaryCategoryData = await categoryApi.GetData(equipment.CategorySecondary);
                }
                equipment.BrandData = await _apiBrands.GetData(equipment.BrandId);
                equipment.ManufacturerData = await _apiManufacturers.GetData(equipment.ManufacturerId);
                equipment.IndustryDatas = await _apiIndustries.GetDatas(equipment.Industries);
                // Builds lowercased search text from the name, both category names, brand,
                // manufacturer and every industry name, separated by spaces. For name Lathe X,
                // primary Metal, no secondary, brand B, manufacturer M and industries Auto and
                // Aero it gives lathe x metal  b m auto aero, with a double space where the
                // missing category sits.
                equipment.SearchWords = $"{equipment.MachineName} {equipment.PrimaryCategoryData?.Name} {equipment.SecondaryCategoryData?.Name} {equipment.BrandData.Name} {equipment.ManufacturerData.Name} {string.Join(' ', equipment.IndustryDatas.Select(x => x.Name))}".ToLower();
            }
            return machinePakDatas;
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// MemberUtils
    /// </summary>
    public sealed class MemberUtils
    {
        private readonly IJSRuntime _jsRuntime;
        private readonly ILogger _logger;
        private readonly ApiMemberData _apiMemberData;

        public MemberUtils(ILogger<MemberUtils> logger, ApiMemberData apiMemberData, IJSRuntime jsRuntime)
        {
            _logger = logger;
            _apiMemberData = apiMemberData;
            _jsRuntime = jsRuntime;
        }

        /// <summary>
        /// Authenticated users get their member record from the API; anyone else gets the anonymous
        /// id, which is created and stored on the first visit.
        /// </summary>
        public async Task<MemberData> GetMember()
        {
            if (await _apiMemberData.IsAuthenticated())
            {
                return await GetMemberAuthenticated();
            }
            return await GetMemberAnonymous(true);
        }

        /// <summary>
        /// Reads the id stored under anonMemberId in browser localStorage. With autoCreate false
        /// and nothing stored, the result carries Guid.Empty instead of a new id.
        /// </summary>
        internal async Task<MemberData> GetMemberAnonymous(bool autoCreate)
        {
            Guid memberId = Guid.Empty;

            string? anonMemberId = await _jsRuntime.InvokeAsync<string>("localStorage.getItem", "anonMemberId");
            if (!string.IsNullOrEmpty(anonMemberId))
            {
                // A stored value that is not valid Guid text makes the Guid constructor throw a
                // FormatException.
                memberId = new Guid(anonMemberId);
            }
            if (memberId == Guid.Empty && autoCreate)
            {
                memberId = Guid.NewGuid();
                // Storing the new id makes later calls in the same browser return the same
                // anonymous member.
                await _jsRuntime.InvokeVoidAsync("localStorage.setItem", "anonMemberId", memberId);
            }

            var memberData = new MemberData { MemberId = memberId };
            // Logs on every call and always names GetMember as the function, whichever caller
            // reached this method.
            _logger.LogInformation("Function {fct}() had no memberId, so it's using an anonymous one: {member}.", nameof(GetMember), memberData);
            return memberData;
        }

        internal async Task ForgetMemberAnonymous()
        {
            // With the key removed, the next GetMember call without sign-in creates and stores a
            // fresh anonymous id.
            await _jsRuntime.InvokeVoidAsync("localStorage.removeItem", "anonMemberId");
        }

        private async Task<MemberData> GetMemberAuthenticated()
        {
            return await _apiMemberData.GetMember();
        }
    }
}
