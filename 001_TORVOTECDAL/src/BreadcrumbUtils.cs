using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace TORVOTEC.DAL;

/// <summary>
/// a utility class that helps with building breadcrumbs
/// </summary>
public sealed class BreadcrumbUtils
{
    /// <summary>
    /// send logging output
    /// </summary>
    private readonly ILogger _logger;
    /// <summary>
    /// industries are needed to create a breadcrumb
    /// </summary>
    private readonly ApiIndustries _apiIndustries;
    /// <summary>
    /// manufacturers are needed to create a breadcrumb
    /// </summary>
    private readonly ApiManufacturers _apiManufacturers;
    /// <summary>
    /// brands are needed to create a breadcrumb
    /// </summary>
    private readonly ApiBrands _apiBrands;
    /// <summary>
    /// categories are needed to create a breadcrumb
    /// </summary>
    private readonly ApiCategoriesGlobal _apiCategories;
    /// <summary>
    /// there are different levels when toggling filters. We need to mark the breadcrumb when it toggles is at 0
    /// </summary>
    public const int NoFilterCount = int.MaxValue;

    /// <summary>
    /// breadcrumb utility
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="apiCategories">categories are needed to create a breadcrumb</param>
    /// <param name="apiBrands">brands are needed to create a breadcrumb</param>
    /// <param name="apiManufacturers">manufacturers are needed to create a breadcrumb</param>
    /// <param name="apiIndustries">industries are needed to create a breadcrumb</param>
    public BreadcrumbUtils(ILogger<BreadcrumbUtils> logger, ApiCategoriesGlobal apiCategories, ApiBrands apiBrands, ApiManufacturers apiManufacturers, ApiIndustries apiIndustries)
    {
        _logger = logger;
        _apiCategories = apiCategories;
        _apiBrands = apiBrands;
        _apiManufacturers = apiManufacturers;
        _apiIndustries = apiIndustries;
    }

    /// <summary>
    /// list the "canonical" brands
    /// </summary>
    /// <returns></returns>
    public async Task<IEnumerable<BrandData>> GetBrands()
    {
        // Sorted by Name, but lookups elsewhere match on UniqueName.
        return (await _apiBrands.GetDictionary()).Select(x => x.Value).OrderBy(x => x.Name);
    }

    /// <summary>
    /// retrieve the canonical brand from the backend dictionary
    /// </summary>
    /// <param name="byUniqueName"></param>
    /// <returns></returns>
    public async Task<BrandData> GetBrandData(string byUniqueName)
    {
        // Exact, case-sensitive match on UniqueName; the first match wins.
        BrandData? result = (await GetBrands()).FirstOrDefault(x => x.UniqueName == byUniqueName);
        if (result == null)
        {
            _logger.LogWarning("GetBrandData({byUniqueName}) has an unhandled value.", byUniqueName);
            // An unknown name yields a new empty BrandData, never null, so callers must check the
            // contents rather than null.
            return new BrandData();
        }
        return result;
    }

    /// <summary>
    /// list the categories available
    /// </summary>
    /// <returns></returns>
    public async Task<IEnumerable<MachineCategoryData>> GetCategories()
    {
        return (await _apiCategories.GetDictionary()).Select(x => x.Value).OrderBy(x => x.Name);
    }

    /// <summary>
    /// retrieve one category from the backend dictionary
    /// </summary>
    /// <param name="byUniqueName"></param>
    /// <returns></returns>
    public async Task<MachineCategoryData> GetCategoryData(string byUniqueName)
    {
        // Unlike GetBrandData this scans the dictionary directly, without sorting, before matching
        // UniqueName.
        MachineCategoryData? result = (await _apiCategories.GetDictionary()).Select(x => x.Value).FirstOrDefault(x => x.UniqueName == byUniqueName);
        if (result == null)
        {
            _logger.LogWarning("GetCategoryData({byUniqueName}) has an unhandled value.", byUniqueName);
            // An unknown name yields an empty object instead of null.
            return new MachineCategoryData();
        }
        return result;
    }

    /// <summary>
    /// list the available industries in the backend
    /// </summary>
    /// <returns></returns>
    public async Task<IEnumerable<IndustryData>> GetIndustries()
    {
        // Ordered by IndustryCategory first, then by Name within each category.
        return (await _apiIndustries.GetDictionary()).Select(x => x.Value).OrderBy(x => x.IndustryCategory).ThenBy(x => x.Name);
    }

    /// <summary>
    /// Retrieve one industry from the backend dictionary
    /// </summary>
    /// <param name="byUniqueName"></param>
    /// <returns></returns>
    public async Task<IndustryData> GetIndustryData(string byUniqueName)
    {
        // Exact match on UniqueName over the cached dictionary; a miss logs a warning and returns
        // an empty object.
        IndustryData? result = (await _apiIndustries.GetDictionary()).Select(x => x.Value).FirstOrDefault(x => x.UniqueName == byUniqueName);
        if (result == null)
        {
            _logger.LogWarning("GetIndustryData({byUniqueName}) has an unhandled value.", byUniqueName);
            return new IndustryData();
        }
        return result;
    }

    /// <summary>
    /// enrich the manufacturer data with industries, categories, brands
    /// </summary>
    /// <param name="manufacturerId"></param>
    /// <returns></returns>
    public async Task<ManufacturerInfo> GetManufacturerInfo(int manufacturerId)
    {
        // Passes straight through to the manufacturer API.
        return await _apiManufacturers.GetManufacturerInfo(manufacturerId);
    }

    /// <summary>
    /// list the available manufacturers available
    /// </summary>
    /// <returns></returns>
    public async Task<IEnumerable<ManufacturerData>> GetManufacturers()
    {
        // Sorted by Name; the dictionary is loaded once per type and shared.
        return (await _apiManufacturers.GetDictionary()).Select(x => x.Value).OrderBy(x => x.Name);
    }

    /// <summary>
    /// Retrieve one manufacturer from the backend dictionary
    /// </summary>
    /// <param name="byUniqueName"></param>
    /// <returns></returns>
    public async Task<ManufacturerData> GetManufacturerData(string byUniqueName)
    {
        // Exact match on UniqueName; a miss yields an empty ManufacturerData.
        ManufacturerData? result = (await _apiManufacturers.GetDictionary()).Select(x => x.Value).FirstOrDefault(x => x.UniqueName == byUniqueName);
        if (result == null)
        {
            _logger.LogWarning("GetManufacturerData({byUniqueName}) has an unhandled value.", byUniqueName);
            return new ManufacturerData();
        }
        return result;
    }

}
