/*
 * Calls the backend's icon endpoints to fetch icons, upload an image and register it as a user
 * icon, and delete an icon. Icon lists are split by DaltavioIcon.IsStandardIcon into standard and
 * user icons. GetAllIcons trims each group to its static limit and saves the result through
 * RepositoryPhone before returning it. An upload takes two requests in order: the image bytes go
 * to an images endpoint that replies with an id and url, and these are then posted as a private
 * icon for the current profile. Failures are logged and come back as null, false or an
 * unsuccessful UploadImageResult rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using common.Core;
using common.WebSync;
using Newtonsoft.Json;
using galsarex.Storage;

namespace galsarex.HttpCalls
{
    class HttpIcons
    {
        /// <summary>
        /// Per-group caps applied by GetLimitedDaltavioIcons. They are public static fields, so
        /// other code can change them before a fetch.
        /// </summary>
        public static int StandardIconLimit = 10000;
        public static int UserIconLimit = 40;

        /// <summary>
        /// Returns only the non-standard icons, in server order, without trimming or saving them.
        /// Any failure, including an unparseable body, gives null.
        /// </summary>
        public static async Task<List<DaltavioIcon>> GetUserIcons()
        {
            string url = "api/icon";
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, url);

            try
            {
                var result = await CustomHttpClient.SendAsync(requestMessage, Phone.Instance, null, 30000);
                var resultContent = await result.Content.ReadAsStringAsync();
                // A JSON null body deserializes to null, and the loop then throws, which the catch
                // turns into a null result.
                var allIcons = JsonConvert.DeserializeObject<List<DaltavioIcon>>(resultContent);
                List<DaltavioIcon> userIcons = new List<DaltavioIcon>();
                foreach (var icon in allIcons)
                {
                    if (!icon.IsStandardIcon())
                        userIcons.Add(icon);
                }
                
                Console.WriteLine("HttpIcons - Successfully fected info for " + userIcons.Count + " user icons");
                return userIcons;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpIcons - Exception on get user icons - " + e);
            }
            return null;
        }

        /// <summary>
        /// Unlike GetUserIcons, this keeps both groups, trims them and persists the trimmed list,
        /// so the saved copy matches what is returned.
        /// </summary>
        public static async Task<List<DaltavioIcon>> GetAllIcons()
        {
            string url = "api/icon";
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, url);

            try
            {
                var result = await CustomHttpClient.SendAsync(requestMessage, Phone.Instance, null, 30000);
                var resultContent = await result.Content.ReadAsStringAsync();
                var allIcons = JsonConvert.DeserializeObject<List<DaltavioIcon>>(resultContent);
                allIcons = GetLimitedDaltavioIcons(allIcons);

                RepositoryPhone.Instance.SaveAllDaltavioIcons(allIcons);
                
                Console.WriteLine("HttpIcons - Successfully fected info for " + allIcons.Count + " icons");
                return allIcons;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpIcons - Exception on get all icons - " + e);
            }
            return null;
        }

        /// <summary>
        /// Keeps the first StandardIconLimit standard icons and the first UserIconLimit user icons
        /// in their original order, then returns the standard icons followed by the user icons. For
        /// example, 3 standard and 45 user icons in mixed order yield the 3 standard icons and then
        /// the first 40 user icons, 43 in all. The input list is left unchanged.
        /// </summary>
        private static List<DaltavioIcon> GetLimitedDaltavioIcons(List<DaltavioIcon> daltavioIcons)
        {
            List<DaltavioIcon> standardIcons = new List<DaltavioIcon>();
            List<DaltavioIcon> userIcons = new List<DaltavioIcon>();
            
            // Divide icons into standard and user icons
            foreach (var icon in daltavioIcons)
            {
                if (icon.IsStandardIcon())
                    standardIcons.Add(icon);
                else
                    userIcons.Add(icon);
            }

            // Remove standard icons until it fits into the limit
            while (standardIcons.Count > StandardIconLimit)
            {
                // Removing from the end keeps the earliest icons.
                standardIcons.RemoveAt(standardIcons.Count-1);
            }
            
            // Remove user icons until it fits into the limit
            while (userIcons.Count > UserIconLimit)
            {
                userIcons.RemoveAt(userIcons.Count-1);
            }

            List<DaltavioIcon> limitedDaltavioIcons = new List<DaltavioIcon>();
            foreach (var standardIcon in standardIcons)
            {
                limitedDaltavioIcons.Add(standardIcon);
            }
            
            foreach (var userIcon in userIcons)
            {
                limitedDaltavioIcons.Add(userIcon);
            }

            return limitedDaltavioIcons;
        }

        /// <summary>
        /// Sends the bytes as one multipart part named default_name with a fixed .png file name,
        /// authorised with the stored access token, then chains to UploadUserIcon. Any failure,
        /// including a non-success status caught by EnsureSuccessStatusCode, returns Success false
        /// with no icon.
        /// </summary>
        public static async Task<UploadImageResult> UploadImage(byte[] imageAsBytes)
        {
            string accessToken = Phone.Instance.Repository.LoadAccessToken();
            
            Console.WriteLine("Byte size is " + imageAsBytes.Length);
            
            // Upload Blob
            var httpClient = new HttpClient();
            MultipartFormDataContent form = new MultipartFormDataContent();
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Bearer " + accessToken);
            
            Stream stream = new MemoryStream(imageAsBytes);
            form.Add(new StreamContent(stream), "default_name", "default_file_name.png");

            try
            {
                HttpResponseMessage response = await httpClient.PostAsync(CustomHttpClient.ApiHost("https://api2.backend.example") + "/api/images/icons?width=320", form);
                response.EnsureSuccessStatusCode();
                httpClient.Dispose();
                string responseBody = response.Content.ReadAsStringAsync().Result;
                Console.WriteLine("HttpIcon - UploadImage - Response was " + responseBody);
                // The reply's Id and Url become the new icon's IconId and Url.
                var uploadImageResponse = JsonConvert.DeserializeObject<UploadImageResponse>(responseBody);
                Console.WriteLine("HttpIcon - UploadImage - Response with id " + uploadImageResponse.Id + " and url " + uploadImageResponse.Url);
                return await UploadUserIcon(uploadImageResponse);
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpIcon - >> ERROR << - UploadImage failed with exception " + e);
                return new UploadImageResult(false, null);
            }
        }
        
        /// <summary>
        /// Posts a private icon with a fixed name for the current profile. Success true means the
        /// post completed without throwing. The icon returned is the locally built object, not one
        /// parsed from the response.
        /// </summary>
        private static async Task<UploadImageResult> UploadUserIcon(UploadImageResponse uploadImageResponse)
        {
            string profileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            DaltavioIcon icon = new DaltavioIcon();
            icon.IconId = uploadImageResponse.Id;
            icon.Url = uploadImageResponse.Url;
            icon.ProfileId = profileId;
            icon.Public = false;
            icon.Name = "phone_default_icon_name";

            string requestUrl = "/api/icon";

            try
            {
                var response = await CustomHttpClient.PostAsyncWithAccessToken(Phone.Instance, requestUrl, icon, null, 4000d);
                var content = await response.Content.ReadAsStringAsync();

                Console.WriteLine("HttpIcons - UploadUserIcon - Response was " + content);
                return new UploadImageResult(true, icon);
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpIcons - >> ERROR << - UploadUserIcon failed with Exception - " + e);
                return new UploadImageResult(false, null);
            }
        }

        /// <summary>
        /// Every place here that builds a failed result passes a null Icon. The internal
        /// constructor limits creation to this assembly.
        /// </summary>
        public class UploadImageResult
        {
            public bool Success;
            public DaltavioIcon Icon;
            
            internal UploadImageResult(bool success, DaltavioIcon icon)
            {
                Success = success;
                Icon = icon;
            }
        }
        
        /// <summary>
        /// Shape of the image endpoint's JSON reply, filled by JsonConvert.
        /// </summary>
        public class UploadImageResponse
        {
            public string Id { get; set; }
            public string Url { get; set; }
        }
        
        /// <summary>
        /// Returns false without a request when no profile is current. True means the delete call
        /// completed without throwing; the response body is only logged.
        /// </summary>
        public static async Task<bool> DeleteUserIcon(string iconId)
        {
            var currentProfileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            if (currentProfileId == null)
                return false;
            
            string url = "api/icon/" + iconId;
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Delete, url);

            try
            {
                var result = await CustomHttpClient.SendAsync(requestMessage, Phone.Instance, null, 4000);
                var resultContent = await result.Content.ReadAsStringAsync();
                
                Console.WriteLine("HttpIcons - Successfully deleted icon with response " + resultContent);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpIcons - Exception on delete icon - " + e);
            }
            return false;
        }

    }
}
