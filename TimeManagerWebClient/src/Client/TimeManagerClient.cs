/*
 * Each endpoint gets a typed async method that names the HTTP method, the path under BaseUri and,
 * for posts, an anonymous object serialised as the JSON body. Every call goes through SendAsync,
 * and the actions that carry only device, employee and position go there by way of
 * SendActionAsync. BaseUri and ApiKey are read at each call, so they must be set before the first
 * request and can be changed between requests. Methods that return a plain Task ask SendAsync for
 * object and drop the value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Exceptions;
using TimeManagerWebClient.Models;
using TimeManagerWebClient.Responses;

namespace TimeManagerWebClient
{
    /// <summary>
    /// Client of the Time Manager web API: JSON over HTTP, with the API key sent in the
    /// X-Api-Key header of every request. A failed call throws NotAuthorizedException (401, 403),
    /// NotFoundException (404) or ApiException, each carrying the server's message.
    /// </summary>
    public class TimeManagerClient
    {
        /// <summary>
        /// One HttpClient is shared by every instance and call, so connections are reused; because
        /// of that, the address and key travel on each request message rather than on the client's
        /// defaults.
        /// </summary>
        private static readonly HttpClient ms_hcClient = new HttpClient();

        /// <summary>
        /// A trailing slash is optional, because SendAsync trims it and adds it back. The value
        /// must be an absolute URI, since new Uri throws on a relative one, and a null value makes
        /// every call throw.
        /// </summary>
        public string BaseUri { get; set; }

        /// <summary>
        /// A null key is still sent, as an empty header value.
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Whether the server is up and ready; the server answers it without checking the key.
        /// </summary>
        public Task<bool> TestAsync()
        {
            // An empty answer body comes back as false, since SendAsync returns default(T) for it.
            return SendAsync<bool>(HttpMethod.Get, "api/test", null);
        }

        public Task<ApiConfig> ConfigGetAsync()
        {
            return SendAsync<ApiConfig>(HttpMethod.Get, "api/config", null);
        }

        public Task<List<ApiEmployee>> EmployeesGetAllAsync()
        {
            return SendAsync<List<ApiEmployee>>(HttpMethod.Get, "api/employees", null);
        }

        public Task<List<ApiEmployee>> EmployeesGetOnSiteAsync()
        {
            return SendAsync<List<ApiEmployee>>(HttpMethod.Get, "api/employees/onsite", null);
        }

        public Task<ActionLogOnResponse> EmployeeLogOnByCodeAsync(string strCode)
        {
            return SendAsync<ActionLogOnResponse>(HttpMethod.Post, "api/logon/code", new { Code = strCode });
        }

        public Task<ActionLogOnResponse> EmployeeLogOnByIDAsync(long lngEmployeeID)
        {
            return SendAsync<ActionLogOnResponse>(HttpMethod.Post, "api/logon/id", new { EmployeeID = lngEmployeeID });
        }

        public Task<ActionLogOnResponse> EmployeeLogOnByRfidAsync(string strRfid)
        {
            return SendAsync<ActionLogOnResponse>(HttpMethod.Post, "api/logon/rfid", new { Rfid = strRfid });
        }

        /// <summary>
        /// A null department, latitude or longitude is written as a JSON null, because Json.NET
        /// includes null members by default.
        /// </summary>
        public Task<StartShiftResultEnum> ActionStartShiftAsync(string strDevice, long lngEmployeeID, long? lngDepartmentID, double? dblLatitude, double? dblLongitude)
        {
            return SendAsync<StartShiftResultEnum>(HttpMethod.Post, "api/actions/startshift", new { Device = strDevice, EmployeeID = lngEmployeeID, DepartmentID = lngDepartmentID, Latitude = dblLatitude, Longitude = dblLongitude });
        }

        public Task<EndShiftResultEnum> ActionEndShiftAsync(string strDevice, long lngEmployeeID, long? lngAbsentTypeID, double? dblLatitude, double? dblLongitude)
        {
            return SendAsync<EndShiftResultEnum>(HttpMethod.Post, "api/actions/endshift", new { Device = strDevice, EmployeeID = lngEmployeeID, AbsentTypeID = lngAbsentTypeID, Latitude = dblLatitude, Longitude = dblLongitude });
        }

        public Task ActionStartBreakAsync(string strDevice, long lngEmployeeID, double? dblLatitude, double? dblLongitude)
        {
            return SendActionAsync("startbreak", strDevice, lngEmployeeID, dblLatitude, dblLongitude);
        }

        public Task ActionEndBreakAsync(string strDevice, long lngEmployeeID, double? dblLatitude, double? dblLongitude)
        {
            return SendActionAsync("endbreak", strDevice, lngEmployeeID, dblLatitude, dblLongitude);
        }

        public Task ActionStopAllJobsAsync(string strDevice, long lngEmployeeID, double? dblLatitude, double? dblLongitude)
        {
            return SendActionAsync("stopalljobs", strDevice, lngEmployeeID, dblLatitude, dblLongitude);
        }

        public Task ActionGoOnSite(string strDevice, long lngEmployeeID, double? dblLatitude, double? dblLongitude)
        {
            return SendActionAsync("goonsite", strDevice, lngEmployeeID, dblLatitude, dblLongitude);
        }

        public Task ActionGoOffSite(string strDevice, long lngEmployeeID, double? dblLatitude, double? dblLongitude)
        {
            return SendActionAsync("gooffsite", strDevice, lngEmployeeID, dblLatitude, dblLongitude);
        }

        /// <summary>
        /// Only the jobs list and the fields the caller gives go in the body; a null
        /// blnAddToExisting is sent as null, and what that means is decided by the server.
        /// </summary>
        public Task<SelectJobsResultEnum> ActionSelectJobsAsync(string strDevice, long lngEmployeeID, long? lngDepartmentID, bool? blnAddToExisting, List<ApiJobDetails> lstJobs, double? dblLatitude, double? dblLongitude)
        {
            return SendAsync<SelectJobsResultEnum>(HttpMethod.Post, "api/actions/selectjobs", new { Device = strDevice, EmployeeID = lngEmployeeID, DepartmentID = lngDepartmentID, AddToExisting = blnAddToExisting, Jobs = lstJobs, Latitude = dblLatitude, Longitude = dblLongitude });
        }

        public Task ActionMarkAbsentAsync(string strDevice, long lngEmployeeID, long lngAbsentTypeID, double? dblLatitude, double? dblLongitude)
        {
            return SendAsync<object>(HttpMethod.Post, "api/actions/markabsent", new { Device = strDevice, EmployeeID = lngEmployeeID, AbsentTypeID = lngAbsentTypeID, Latitude = dblLatitude, Longitude = dblLongitude });
        }

        public Task<List<ApiAbsentType>> AbsentTypesGetAllAsync()
        {
            return SendAsync<List<ApiAbsentType>>(HttpMethod.Get, "api/absenttypes", null);
        }

        public Task<List<ApiDepartment>> DepartmentsGetAllAsync()
        {
            return SendAsync<List<ApiDepartment>>(HttpMethod.Get, "api/departments", null);
        }

        public Task<List<ApiJob>> JobsGetAllAsync()
        {
            return SendAsync<List<ApiJob>>(HttpMethod.Get, "api/jobs", null);
        }

        public Task<List<ApiJob>> JobsGetRecentAsync()
        {
            return SendAsync<List<ApiJob>>(HttpMethod.Get, "api/jobs/recent", null);
        }

        public Task<List<ApiCostCode>> CostCodesGetAllAsync()
        {
            return SendAsync<List<ApiCostCode>>(HttpMethod.Get, "api/costcodes", null);
        }

        public Task<List<ApiCostCode>> CostCodesGetRecentAsync()
        {
            return SendAsync<List<ApiCostCode>>(HttpMethod.Get, "api/costcodes/recent", null);
        }

        public Task<JobResolveBarcodeResponse> JobResolveBarcodeAsync(string strBarcode)
        {
            return SendAsync<JobResolveBarcodeResponse>(HttpMethod.Post, "api/jobs/barcode", new { Barcode = strBarcode });
        }

        public Task<JobResolveCaldevanBarcodeResponse> JobResolveCaldevanBarcodeAsync(string strBarcode, string strPhase)
        {
            return SendAsync<JobResolveCaldevanBarcodeResponse>(HttpMethod.Post, "api/jobs/phase/barcode", new { Barcode = strBarcode, Phase = strPhase });
        }

        public Task<JobResolveCaldevanBarcodeResponse> JobResolveCaldevanJobAsync(string strJobCode, string strPhase)
        {
            return SendAsync<JobResolveCaldevanBarcodeResponse>(HttpMethod.Post, "api/jobs/phase/job", new { JobCode = strJobCode, Phase = strPhase });
        }

        public Task AnnouncementsDeleteByIDAsync(long lngAnnouncementID)
        {
            // The ID goes in the path, not in a body, so the request has no content; ID 42 gives
            // api/announcements/42.
            return SendAsync<object>(HttpMethod.Delete, "api/announcements/" + lngAnnouncementID, null);
        }

        public Task<ApiLeave> EmployeesLeaveRequest(ApiLeave alLeave)
        {
            // The caller's leave object is itself the body, and the server's answer is read back
            // as a new ApiLeave.
            return SendAsync<ApiLeave>(HttpMethod.Post, "api/leave", alLeave);
        }

        public Task<ApiEvacState> EvacuationGetStateAsync()
        {
            return SendAsync<ApiEvacState>(HttpMethod.Get, "api/evacuation", null);
        }

        public Task<ApiEvacState> EvacuationStartAsync(long? lngByEmployeeID)
        {
            return SendAsync<ApiEvacState>(HttpMethod.Post, "api/evacuation/start", new { ByEmployeeID = lngByEmployeeID });
        }

        public Task<ApiEvacState> EvacuationSetContactStatesAsync(long? lngByEmployeeID, List<ApiEvacStateSetContact> lstContacts)
        {
            return SendAsync<ApiEvacState>(HttpMethod.Post, "api/evacuation/contacts", new { ByEmployeeID = lngByEmployeeID, Contacts = lstContacts });
        }

        public Task EvacuationEndAsync(long? lngByEmployeeID)
        {
            return SendAsync<object>(HttpMethod.Post, "api/evacuation/end", new { ByEmployeeID = lngByEmployeeID });
        }

        /// <summary>
        /// Shared by the break, stop-all-jobs and on/off-site actions. strAction becomes the last
        /// path segment, so "startbreak" gives api/actions/startbreak, and each of them gets the
        /// same four-field body.
        /// </summary>
        private Task SendActionAsync(string strAction, string strDevice, long lngEmployeeID, double? dblLatitude, double? dblLongitude)
        {
            return SendAsync<object>(HttpMethod.Post, "api/actions/" + strAction, new { Device = strDevice, EmployeeID = lngEmployeeID, Latitude = dblLatitude, Longitude = dblLongitude });
        }

        /// <summary>
        /// Sends one request, with objBody as its JSON body when given, and reads the JSON answer
        /// as T. A non-success status throws with the answer's text as the message.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpMethod hmMethod, string strPath, object objBody)
        {
            // A base ending in /tm and one ending in /tm/ both become .../tm/ before strPath is
            // resolved, so api/test lands at .../tm/api/test. Without the added slash, relative
            // resolution would replace the last segment, tm. A strPath starting with / would
            // replace the base's whole path.
            using (HttpRequestMessage hrmRequest = new HttpRequestMessage(hmMethod, new Uri(new Uri(BaseUri.TrimEnd('/') + "/"), strPath)))
            {
                hrmRequest.Headers.Add("X-Api-Key", ApiKey ?? string.Empty);

                // GET and DELETE calls pass null, so those requests carry no content and no
                // content type.
                if (objBody != null)
                {
                    hrmRequest.Content = new StringContent(JsonConvert.SerializeObject(objBody), Encoding.UTF8, "application/json");
                }

                // With no completion option given, the whole response is buffered before this
                // returns; the using disposes the response once it has been read.
                using (HttpResponseMessage hrmResponse = await ms_hcClient.SendAsync(hrmRequest))
                {
                    // The body is read before the status check, so an error's text can become the
                    // exception message.
                    string strText = await hrmResponse.Content.ReadAsStringAsync();

                    if (!hrmResponse.IsSuccessStatusCode)
                    {
                        // A 404 with an empty body, for example, throws NotFoundException with the
                        // reason phrase, such as "Not Found", as its message.
                        string strMessage = string.IsNullOrEmpty(strText) ? hrmResponse.ReasonPhrase : strText;

                        switch (hrmResponse.StatusCode)
                        {
                            case HttpStatusCode.Unauthorized:
                            case HttpStatusCode.Forbidden:
                                throw new NotAuthorizedException(strMessage, hrmResponse.StatusCode);
                            case HttpStatusCode.NotFound:
                                throw new NotFoundException(strMessage, hrmResponse.StatusCode);
                            default:
                                throw new ApiException(strMessage, hrmResponse.StatusCode);
                        }
                    }

                    // An empty success body gives default(T): null for lists and models, false for
                    // bool and 0 for an enum result. Any other text must be JSON of type T, or
                    // Json.NET throws.
                    return string.IsNullOrEmpty(strText) ? default(T) : JsonConvert.DeserializeObject<T>(strText);
                }
            }
        }
    }
}
