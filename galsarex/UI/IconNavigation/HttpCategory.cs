/*
 * Downloads the icon category list and the icon settings update token with GET requests, and
 * returns null for either one if anything fails. Each call creates its own HttpClient, whose base
 * address comes from CustomHttpClient.ApiHost. RefreshCategories downloads both and saves them to
 * RepositoryPhone, and IconsPage compares the saved token with a fresh one to decide whether to
 * download again.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using galsarex.Storage;

namespace galsarex.UI.IconNavigation
{ 
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly.
    /// </summary>
    class HttpCategory
    {
        /// <summary>
        /// Fire-and-forget async void, so callers cannot await it and exceptions are not observed.
        /// If the download failed, nothing is saved and the stored categories and token stay.
        /// </summary>
        public static async void RefreshCategories()
        {
            List<IconCategory> categories = await GetAllCategories();
            if (categories == null)
            {
                return;
            }
            RepositoryPhone.Instance.SaveIconCategories(categories);

            // The token is fetched after the categories and saved with them.
            string updateToken = await GetUpdateToken();
            // A failed token call returns null, and that null is what gets saved.
            RepositoryPhone.Instance.SaveIconSettingsUpdateToken(updateToken);
        }

        /// <summary>
        /// The relative url is resolved against BaseAddress. EnsureSuccessStatusCode throws on a
        /// non-success status, so HTTP errors, network errors and JSON errors all end in the catch
        /// block and a null result.
        /// </summary>
        public static async Task<List<IconCategory>> GetAllCategories()
        {
            string url = "/api/icons/categories/all";

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            var httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(common.WebSync.CustomHttpClient.ApiHost("https://api2.iconservice.example"));

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                response.EnsureSuccessStatusCode();
                httpClient.Dispose();

                string jsonString = await response.Content.ReadAsStringAsync();
                Console.WriteLine("HttpCategory - Successfully downloaded categories with total length " + jsonString.Length);

                return JsonConvert.DeserializeObject<List<IconCategory>>(jsonString);
            }
            catch(Exception e)
            {
                Console.WriteLine("HttpCategory - Exception on get all categories - " + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the raw response body without parsing it. IconsPage compares it as a plain
        /// string with the stored token.
        /// </summary>
        public static async Task<string> GetUpdateToken()
        {
            string url = "/api/icons/settings/updatetoken";

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            var httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(common.WebSync.CustomHttpClient.ApiHost("https://api2.iconservice.example"));

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                response.EnsureSuccessStatusCode();
                httpClient.Dispose();

                string responseString = await response.Content.ReadAsStringAsync();
                Console.WriteLine("HttpUpdateToken - Response was " + responseString);

                return responseString;
            }
            catch(Exception e)
            {
                Console.WriteLine("HttpCategory - Exception on get Update Settings - " + e.ToString());
                return null;
            }

        }
    }
}
