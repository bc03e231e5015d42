/*
 * Gets an authentication token by posting a signed request to the configured API address, with one
 * fallback to a server address from GetAPIUrl when the first attempt fails or throws. Login builds
 * a TokenDTO of device and account data and signs it as an HMAC-SHA256 JWT in the "assertion"
 * header. It then posts a PostDataObject naming tokens/GenerateToken. EditSetting stores a fetched
 * address in the profile setting. The static ExceptionApi flag is shared by every call, and once
 * it is true no later login tries the fallback again. LoginSync sends the same request by
 * blocking, and RefreshToken uses it to update or remove the stored user.
 */
using AlnoVik.Configuration;
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.DTO;
using AlnoVik.Helpers.RestClient;
using AlnoVik.ServiceManager;
using JWT;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using AlnoVik.Resx;
using Xamarin.Forms;

namespace AlnoVik.SAL
{
    /// <summary>
    /// All members are static, so the retry flag is process-wide state rather than per-login state.
    /// </summary>
    public class LoginService
	{
        /// <summary>
        /// Failure paths return a TokenDTO with ErrorMessage set rather than throwing, so callers
        /// must check ErrorMessage. Only a success status yields the server's own TokenDTO.
        /// </summary>
        public static async Task<TokenDTO> Login(string Mail, string Password)
		{
		    try
		    {
                // This object is the set of claims signed into the JWT, not the request body:
                // application id, the API address, device identifiers, the credentials and device
                // info.
                TokenDTO webData = new TokenDTO();
                webData.ApplicationId = AppConfiguration.ApplicationId;
                webData.DomainUrl = RestClientHelper.API_URL;
                webData.DeviceSerial = AppConfiguration.DeviceSerial;
                webData.DeviceMAC = AppConfiguration.DeviceMAC;
                webData.Mail = Mail;
                webData.Password = Password;
                webData.DeviceInfo = AppConfiguration.DeviceInfo;
                // The request goes to the base API address. The operation is named by
                // callBackMethod in the JSON body set below.
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(RestClientHelper.API_URL),
                    Method = HttpMethod.Post
                };

                // Signs webData with HMAC-SHA256, keyed by the UTF-8 bytes of
                // AppConfiguration.SecureKey, and encodes it base64url as a compact JWT.
                var token = new JwtEncoder(new JWT.Algorithms.HMACSHA256Algorithm(), new JWT.Serializers.JsonNetSerializer(), new JwtBase64UrlEncoder()).Encode(webData, Encoding.UTF8.GetBytes(AppConfiguration.SecureKey));
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The JWT travels in a custom "assertion" header, separate from the JSON body.
                request.Headers.Add("assertion", token);
                // Serialize our concrete class into a JSON String 
                // PostDataObject contains the parameters of the service
                var stringPayload = JsonConvert.SerializeObject(new PostDataObject
                {
                    callBackMethod = "tokens/GenerateToken",
                    methodType = "GET",
                    @params = ""
                });
                request.Content = new StringContent(stringPayload, Encoding.UTF8, "application/json");
                var client = RestClientHelper.GetClient();

                // A 10,000 ms limit, which is 10 seconds. A timeout surfaces as an exception and
                // is handled by the outer catch block below.
                client.Timeout = TimeSpan.FromMilliseconds(10000);
                // The response is disposed when this block ends. A non-success status falls
                // through to the fallback logic below.
                using (var response = await client.SendAsync(request))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // Reads the body by blocking on .Result inside the async method, then
                        // deserializes the JSON into a TokenDTO.
                        return JsonConvert.DeserializeObject<TokenDTO>(response.Content.ReadAsStringAsync().Result);
                    }
                }
                // First failure switches to the server address from GetAPIUrl and retries once;
                // setting ExceptionApi before the retry stops endless recursion. An empty address
                // keeps the stored link and skips the retry.
                if (!ExceptionApi)
                {
                    // A failed liveness check only reports the connection error. The fallback
                    // address is still fetched afterwards.
                    if (!(await ValidationServiceManager.IsAPIAlive()))
                    {
                        await RestClient<bool>.SendErrorConnection();
                    }
                    var currentServer = await RestClient<string>.GetAPIUrl();
                    if (!string.IsNullOrEmpty(currentServer))
                    {
                        await EditSetting(currentServer);
                        ExceptionApi = true;
                        // The recursive call rebuilds the whole request from
                        // RestClientHelper.API_URL. ExceptionApi is already true, so this inner
                        // call cannot fall back again.
                        return await Login(Mail, Password);
                    }
                }

                // This point is reached when the fallback was already used or no address came
                // back. A dead API returns only the connection-failed message, and both exits call
                // Cleanup first.
                if (!(await ValidationServiceManager.IsAPIAlive()))
                {
                    await RestClient<bool>.SendErrorConnection();
                    App.Locator.Login.Cleanup();
                    return new TokenDTO()
                    {
                        ErrorMessage = AppResources.AtlasServerConnectionFailed
                    };
                }
                // A live API with a failed request gives the same message as a dead API. The two
                // results differ only in whether Mail and Password are filled.
                App.Locator.Login.Cleanup();
                return new TokenDTO()
                {
                    Mail = Mail,
                    Password = Password,
                    ErrorMessage = AppResources.AtlasServerConnectionFailed
                };
		    }
		    catch (Exception ex)
		    {
		        // Any exception from the request, including a timeout, gets the same one-time
		        // fallback as a failed status.
		        try
		        {

		            if (!ExceptionApi)
		            {
                        if (!(await ValidationServiceManager.IsAPIAlive()))
                        {
                            await RestClient<bool>.SendErrorConnection();
                        }
                        var currentServer = await RestClient<string>.GetAPIUrl();
                        if (!string.IsNullOrEmpty(currentServer))
                        {
                            await EditSetting(currentServer);
                            ExceptionApi = true;
                            return await Login(Mail, Password);

                        }
		                // A second GetAPIUrl call is made when the first returned null or empty.
		                // If both are empty, the method gives up with the connection-failed
		                // message.
		                currentServer = await RestClient<string>.GetAPIUrl();
		                if (!string.IsNullOrEmpty(currentServer))
		                {
		                    await EditSetting(currentServer);
		                    ExceptionApi = true;
		                    return await Login(Mail, Password);

		                }
		                RestClient<bool>.SendErrorConnection();
		                return new TokenDTO()
		                {
		                    ErrorMessage = AppResources.AtlasServerConnectionFailed
		                };
		            }
                    // The fallback is already used here. A dead API yields the connection-failed
                    // message; otherwise the original exception's stack trace becomes
                    // ErrorMessage.
                    if (!(await ValidationServiceManager.IsAPIAlive()))
                    {
                        await RestClient<bool>.SendErrorConnection();
                        return new TokenDTO()
                        {
                            ErrorMessage = AppResources.AtlasServerConnectionFailed
                        };
                    }

                    App.Locator.Login.Cleanup();
                    return new TokenDTO()
                    {
                        Mail = Mail,
                        Password = Password,
                        ErrorMessage = ex.StackTrace
                    };
                }
                catch (Exception exep)
		        {
                    // If the fallback itself throws, the liveness check decides again. A live API
                    // returns the second exception's Message together with the credentials.
                    if (!(await ValidationServiceManager.IsAPIAlive()))
                    {
                        await RestClient<bool>.SendErrorConnection();
                        return new TokenDTO()
                        {
                            ErrorMessage = AppResources.AtlasServerConnectionFailed
                        };
                    }
                    return new TokenDTO()
			        {
			            Mail = Mail,
			            Password = Password,
			            ErrorMessage = exep.Message
			        };
		        }
		    }
		}
	    /// <summary>
	    /// Backing store for ExceptionApi. Because it is static, one failed login marks the
	    /// fallback as used for all later logins in the process.
	    /// </summary>
	    private static bool _ExceptionApi { get; set; }

	    /// <summary>
	    /// Writes the address into the first profile setting row. With no row, it inserts one with
	    /// MaxUploadDocumentSize 20 and Version 1; an existing row keeps its Version. Returns 0
	    /// once the write completes.
	    /// </summary>
	    private async static Task<int> EditSetting(string CurrentServer)
	    {
            ProfileSettingRepository profileSettingServiceManagement = new ProfileSettingRepository();
            var profileSetting = profileSettingServiceManagement.GetFirstOrDefault();
            if (profileSetting == null)
            {
                await profileSettingServiceManagement.insertDataAsync(new ProfileSetting
                {
                    WebApiLink = CurrentServer,
                    MaxUploadDocumentSize = 20,
                    Version = 1
                });
            }
            else
            {
                profileSetting.WebApiLink = CurrentServer;
                profileSetting.MaxUploadDocumentSize = 20;
                await profileSettingServiceManagement.editDataAsync(profileSetting);
            }
	        return 0;
	    }

        /// <summary>
        /// Public so other code can read or reset the fallback flag. Inside this class it is only
        /// ever set to true.
        /// </summary>
        public static bool ExceptionApi
        {
            get { return _ExceptionApi; }
            set { _ExceptionApi = value; }
        }
	    /// <summary>
	    /// Blocking twin of Login. It leaves DeviceInfo out of the signed payload, and a
	    /// non-success status returns null instead of trying the fallback.
	    /// </summary>
	    public static TokenDTO LoginSync(string Mail, string Password)
	    {
            TokenDTO webData = new TokenDTO();
            webData.ApplicationId = AppConfiguration.ApplicationId;
            webData.DomainUrl = RestClientHelper.API_URL;
            webData.DeviceSerial = AppConfiguration.DeviceSerial;
            webData.DeviceMAC = AppConfiguration.DeviceMAC;
            webData.Mail = Mail;
            webData.Password = Password;
            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(RestClientHelper.API_URL),
                Method = HttpMethod.Post
            };

            var token = new JwtEncoder(new JWT.Algorithms.HMACSHA256Algorithm(), new JWT.Serializers.JsonNetSerializer(), new JwtBase64UrlEncoder()).Encode(webData, Encoding.UTF8.GetBytes(AppConfiguration.SecureKey));
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            request.Headers.Add("assertion", token);
            // Serialize our concrete class into a JSON String 
            // PostDataObject contains the parameters of the service
            var stringPayload = JsonConvert.SerializeObject(new PostDataObject
            {
                callBackMethod = "tokens/GenerateToken",
                methodType = "GET",
                @params = ""
            });
            request.Content = new StringContent(stringPayload, Encoding.UTF8, "application/json");
	        try
	        {
	            var client = RestClientHelper.GetClient();
	            client.Timeout = TimeSpan.FromMilliseconds(10000);

	            // Blocks on SendAsync through .Result. A timeout or network failure arrives in the
	            // catch below, wrapped in an AggregateException.
	            var response = client.SendAsync(request).Result;
	            if (response.IsSuccessStatusCode)
	            {
	                return JsonConvert.DeserializeObject<TokenDTO>(response.Content.ReadAsStringAsync().Result);
	            }
	            return null;
	        }
	        catch (Exception)
	        {
	            try
	            {
	                if (!ExceptionApi)
	                {
	                    // Follows the same flow as Login's catch block, but each GetAPIUrl call is
	                    // waited on with .Result.
	                    var currentServer = RestClient<string>.GetAPIUrl().Result;
	                    if (!string.IsNullOrEmpty(currentServer))
	                    {
	                        EditSetting(currentServer);
	                        ExceptionApi = true;
	                        // Falls back to the async Login and blocks on its result. It runs on the
	                        // thread pool, so its continuations do not wait for this blocked thread.
	                        return Task.Run(() => Login(Mail, Password)).Result;

	                    }
	                    currentServer = RestClient<string>.GetAPIUrl().Result;
	                    if (!string.IsNullOrEmpty(currentServer))
	                    {
	                        EditSetting(currentServer);
	                        ExceptionApi = true;
	                        return Task.Run(() => Login(Mail, Password)).Result;

	                    }
	                    RestClient<bool>.SendErrorConnection();
	                    return new TokenDTO()
	                    {
	                        ErrorMessage = AppResources.AtlasServerConnectionFailed
	                    };
	                }
                    var isAlive = Task.Run(() => ValidationServiceManager.IsAPIAlive());
	                // The liveness task is started here, on the thread pool, and awaited through
	                // .Result.
	                if (isAlive == null || !isAlive.Result)
	                {
                        RestClient<bool>.SendErrorConnection();
	                    return new TokenDTO()
	                    {
	                        ErrorMessage = AppResources.AtlasServerConnectionFailed
	                    };
	                }
	                // The fallback is already used and the API is alive. Clears the login state
	                // and returns null, which RefreshToken treats as leaving the user unchanged.
	                App.Locator.Login.Cleanup();
	                return null;
	            }
	            catch(Exception)
	            {
	                // If the fallback itself throws, only liveness decides: a dead API gives the
	                // connection-failed message, otherwise the result is null.
	                var isAlive = Task.Run(() => ValidationServiceManager.IsAPIAlive());
                    if (isAlive == null || !isAlive.Result)
                    {
                        RestClient<bool>.SendErrorConnection();
                        return new TokenDTO()
                        {
                            ErrorMessage = AppResources.AtlasServerConnectionFailed
                        };
                    }
	                return null;
	            }
	        }
	    }

	    /// <summary>
	    /// Null from LoginSync, or a failed connection, leaves the stored user unchanged; any other
	    /// ErrorMessage removes the user.
	    /// </summary>
	    public static void RefreshToken(CurrentUserTable currentUser)
	    {
            CurrentUserRepository currentUserDatamanagement = new CurrentUserRepository();
	        // Blocks the calling thread until the request and any fallback finish, and uses the
	        // stored user name and password.
	        var data = LoginSync(currentUser.UserName, currentUser.Password);
	        if (data != null)
	        {
	            if (string.IsNullOrWhiteSpace(data.ErrorMessage))
	            {
	                // Saved_Time records the local time of this refresh.
	                currentUser.Token = data.Token;
	                currentUser.Saved_Time = DateTime.Now;
	                currentUserDatamanagement.editDataAsync(currentUser);
	            }
	            else if (data.ErrorMessage != AppResources.AtlasServerConnectionFailed)
	            {
	                currentUserDatamanagement.deleteDataAsync(currentUser);
	                // On iOS the invalid-user error is sent through MessagingCenter under "CRM"
	                // instead of being thrown. Other platforms throw it to the caller.
	                if (Device.OS == TargetPlatform.iOS)
	                {
	                    MessagingCenter.Send<object>(new Exception("Invalid User."), "CRM");
	                }
	                else
	                {
	                    throw new Exception("Invalid User.");
	                }
                }
	        }
        }
    }
}
