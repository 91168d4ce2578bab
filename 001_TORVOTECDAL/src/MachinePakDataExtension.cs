/*
 * Builds thumbnail URLs on the admin API for a machine at size 256, 512 or 1024.
 */
namespace TORVOTEC.DAL
{
    public static class MachinePakDataExtension
    {
        public static string GetThumbnailSmallUrl(this MachinePakData machinePakData)
        {
            return GetThumbnailUrl(machinePakData, 256);
        }

        public static string GetThumbnailMediumUrl(this MachinePakData machinePakData)
        {
            return GetThumbnailUrl(machinePakData, 512);
        }

        public static string GetThumbnailHighUrl(this MachinePakData machinePakData)
        {
            return GetThumbnailUrl(machinePakData, 1024);
        }

        private static string GetThumbnailUrl(this MachinePakData machinePakData, int size)
        {
            if (machinePakData == null) return string.Empty;
            // For MachineId 42 the medium form gives the admin base followed by
            // /thumbnail/get/42/512; a null record gives an empty string.
            return $"{StaticValues.GetAdminToolApiUrl}/thumbnail/get/{machinePakData.MachineId}/{size}";
        }
    }
}
