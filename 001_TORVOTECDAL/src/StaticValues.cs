/*
 * Holds process-wide connection settings: constants for the local client API and sign-in, plus an
 * admin API base address chosen at run time. SetAdminToolApiUrl picks that address by testing the
 * page's base address for known host names, and GetAdminToolApiUrl returns it, falling back to the
 * local admin address until one has been set.
 */
namespace TORVOTEC.DAL
{
    /// <inheritdoc />
    public class StaticValues
    {
        private static string AdminToolApiUrl { get; set; } = string.Empty;
        public const string RalbevelClientApiUrl = @"http://localhost:1443/";
        public const string Auth0_Authority = @"https://auth.portal.example";
        public const string Auth0_ClientId = @"YOUR_AUTH0_CLIENT_ID";
        public static string GetAdminToolApiUrl
        {
            get
            {
                if (string.IsNullOrEmpty(AdminToolApiUrl))
                {
                    // Assume localhost
                    return @"https://adminlh.portal.example/api";
                }
                return AdminToolApiUrl;
            }
        }

        /// <summary>
        /// The tests run in order and the first match wins; a base address that matches none leaves
        /// the stored value as it was, so the getter keeps its fallback if nothing was set before.
        /// </summary>
        public static void SetAdminToolApiUrl(string baseAddress)
        {
            if (baseAddress.Contains("localhost"))
            {
                AdminToolApiUrl = @"https://adminlh.portal.example/api";
            }
            else if (baseAddress.Contains("librarylh.portal.example"))
            {
                AdminToolApiUrl = @"https://adminlh.portal.example/api";
            }
            else if (baseAddress.Contains("librarydv.portal.example") || baseAddress.Contains("librarydv2.portal.example"))
            {
                AdminToolApiUrl = @"https://admindv.portal.example/api";
            }
            else if (baseAddress.Contains("librarypp.portal.example") || baseAddress.Contains("librarypp2.portal.example"))
            {
                AdminToolApiUrl = @"https://adminpp.portal.example/api";
            }
            else if (baseAddress.Contains("libraryrc.portal.example") || baseAddress.Contains("libraryrc2.portal.example"))
            {
                AdminToolApiUrl = @"https://adminrc.portal.example/api";
            }
            else if (baseAddress.Contains("library.portal.example"))
            {
                AdminToolApiUrl = @"https://admin.portal.example/api";
            }
        }
    }
}
