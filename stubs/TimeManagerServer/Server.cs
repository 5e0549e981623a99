// Stand-in for the Time Manager server: serves every call of TimeManagerWebClient.TimeManagerClient
// on loopback, from the state in ServerData, by the server's rules. Each action it
// records is logged to the console with the device that sent it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Models;
using TimeManagerWebClient.Responses;

namespace TimeManagerServer
{
    public class Server
    {
        /// <summary>
        /// Every request body: each call fills the fields it needs.
        /// </summary>
        private class Request
        {
            public string Device { get; set; }
            public long EmployeeID { get; set; }
            public long? DepartmentID { get; set; }
            public long? AbsentTypeID { get; set; }
            public bool? AddToExisting { get; set; }
            public List<ApiJobDetails> Jobs { get; set; }
            public double? Latitude { get; set; }
            public double? Longitude { get; set; }
            public string Code { get; set; }
            public string Rfid { get; set; }
            public string Barcode { get; set; }
            public string JobCode { get; set; }
            public string Phase { get; set; }
            public long? ByEmployeeID { get; set; }
            public List<ApiEvacStateSetContact> Contacts { get; set; }
        }

        private class Refusal : Exception
        {
            public int Status { get; }

            public Refusal(int intStatus, string strMessage) : base(strMessage)
            {
                Status = intStatus;
            }
        }

        public ServerData Data { get; }

        public WebApplication App { get; }

        private Server(WebApplication waApp, ServerData sdData)
        {
            App = waApp;
            Data = sdData;
        }

        public static void Main(string[] args)
        {
            Create(args).App.Run();
        }

        /// <summary>
        /// Builds the server from its command line: --urls as ASP.NET Core takes it, and --data
        /// to name another data file than the seed.json beside the program.
        /// </summary>
        public static Server Create(string[] args)
        {
            WebApplicationBuilder wabBuilder = WebApplication.CreateBuilder(args);
            wabBuilder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            string strDataFile = wabBuilder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            ServerData sdData = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(strDataFile));

            Server sServer = new Server(wabBuilder.Build(), sdData);
            sServer.MapRoutes();
            return sServer;
        }

        private void MapRoutes()
        {
            App.Use(async (HttpContext hcContext, Func<Task> fnNext) =>
            {
                if (hcContext.Request.Path != "/api/test" && hcContext.Request.Headers["X-Api-Key"] != Data.ApiKey)
                {
                    hcContext.Response.StatusCode = 401;
                    await hcContext.Response.WriteAsync("The API key is not valid.");
                    return;
                }

                await fnNext();
            });

            Get("/api/test", r => true);
            Get("/api/config", r => Data.Config);
            Get("/api/employees", r => Data.Employees.Select(e => e.ToApi()).ToList());
            Get("/api/employees/onsite", r => Data.Employees.Where(e => e.OnSite).Select(e => e.ToApi()).ToList());
            Post("/api/logon/code", r => LogOn(Data.Employees.FirstOrDefault(e => string.Equals(e.Code, r.Code, StringComparison.OrdinalIgnoreCase))));
            Post("/api/logon/id", r => LogOn(Data.Employees.FirstOrDefault(e => e.ID == r.EmployeeID)));
            Post("/api/logon/rfid", r => LogOn(Data.Employees.FirstOrDefault(e => string.Equals(e.Rfid, r.Rfid, StringComparison.OrdinalIgnoreCase))));

            Post("/api/actions/startshift", StartShift);
            Post("/api/actions/endshift", EndShift);
            Post("/api/actions/startbreak", r => Act(r, "started a break", e => e.OnShift && !e.OnBreak, "You must be on shift and not on a break to start a break.", e => e.OnBreak = true));
            Post("/api/actions/endbreak", r => Act(r, "ended a break", e => e.OnBreak, "You are not on a break.", e => e.OnBreak = false));
            Post("/api/actions/stopalljobs", r => Act(r, "stopped all jobs", e => e.RunningJobs.Count > 0, "You have no jobs running.", e => e.RunningJobs.Clear()));
            Post("/api/actions/goonsite", r => Act(r, "went on site", e => !e.OnSite, "You are already on site.", e => e.OnSite = true));
            Post("/api/actions/gooffsite", r => Act(r, "went off site", e => e.OnSite, "You are not on site.", e => e.OnSite = false));
            Post("/api/actions/markabsent", MarkAbsent);
            Post("/api/actions/selectjobs", SelectJobs);

            Get("/api/absenttypes", r => Data.AbsentTypes);
            Get("/api/departments", r => Data.Departments);
            Get("/api/jobs", r => Data.Jobs.Select(ToApiJob).ToList());
            Get("/api/jobs/recent", r => Data.RecentJobIDs.Select(id => ToApiJob(Data.Jobs.First(j => j.ID == id))).ToList());
            Get("/api/costcodes", r => Data.CostCodes.Select(ToApiCostCode).ToList());
            Get("/api/costcodes/recent", r => Data.RecentCostCodeIDs.Select(id => ToApiCostCode(Data.CostCodes.First(c => c.ID == id))).ToList());
            Post("/api/jobs/barcode", ResolveBarcode);
            Post("/api/jobs/phase/barcode", r => ResolvePhaseJob(Data.Jobs.FirstOrDefault(j => j.Barcode == r.Barcode), r.Phase));
            Post("/api/jobs/phase/job", r => ResolvePhaseJob(Data.Jobs.FirstOrDefault(j => j.Code == r.JobCode), r.Phase));

            App.MapDelete("/api/announcements/{id}", (HttpContext hcContext, long id) => Answer<Request>(hcContext, r => DeleteAnnouncement(id)));
            App.MapPost("/api/leave", (HttpContext hcContext) => Answer<ApiLeave>(hcContext, RequestLeave));

            Get("/api/evacuation", r => Data.Evacuation);
            Post("/api/evacuation/start", StartEvacuation);
            Post("/api/evacuation/contacts", SetEvacuationContacts);
            Post("/api/evacuation/end", r => { Data.Evacuation = new ApiEvacState(); Log(null, r.ByEmployeeID, "ended the evacuation"); return null; });
        }

        private void Get(string strRoute, Func<Request, object> fnHandler)
        {
            App.MapGet(strRoute, (HttpContext hcContext) => Answer<Request>(hcContext, fnHandler));
        }

        private void Post(string strRoute, Func<Request, object> fnHandler)
        {
            App.MapPost(strRoute, (HttpContext hcContext) => Answer<Request>(hcContext, fnHandler));
        }

        /// <summary>
        /// Reads the body as T, runs one call under the data lock and writes its result as JSON, or a refusal as its
        /// status with the message as text.
        /// </summary>
        private async Task Answer<T>(HttpContext hcContext, Func<T, object> fnHandler) where T : new()
        {
            string strBody = await new StreamReader(hcContext.Request.Body).ReadToEndAsync();
            T tRequest = string.IsNullOrEmpty(strBody) ? new T() : JsonConvert.DeserializeObject<T>(strBody);
            object objResult;

            try
            {
                lock (Data)
                {
                    objResult = fnHandler(tRequest);
                }
            }
            catch (Refusal rRefusal)
            {
                hcContext.Response.StatusCode = rRefusal.Status;
                await hcContext.Response.WriteAsync(rRefusal.Message);
                return;
            }

            hcContext.Response.ContentType = "application/json";
            await hcContext.Response.WriteAsync(objResult == null ? string.Empty : JsonConvert.SerializeObject(objResult));
        }

        private EmployeeRecord FindEmployee(long lngEmployeeID)
        {
            return Data.Employees.FirstOrDefault(e => e.ID == lngEmployeeID) ?? throw new Refusal(404, "Employee not found.");
        }

        private void Log(string strDevice, long? lngEmployeeID, string strAction, Request rRequest = null)
        {
            string strName = Data.Employees.FirstOrDefault(e => e.ID == lngEmployeeID)?.FullName ?? "(nobody)";
            string strWhere = rRequest?.Latitude != null ? $" at {rRequest.Latitude},{rRequest.Longitude}" : " (no location)";
            Console.WriteLine($"[{strDevice ?? "-"}] {strName} {strAction}{strWhere}");
        }

        private ActionLogOnResponse LogOn(EmployeeRecord erEmployee)
        {
            if (erEmployee == null)
            {
                throw new Refusal(404, "Employee not found.");
            }

            ActionLogOnResponse alorResponse = new ActionLogOnResponse
            {
                Employee = erEmployee.ToApi(),
                CanStartShift = !erEmployee.OnShift,
                CanEndShift = erEmployee.OnShift,
                CanStartBreak = erEmployee.OnShift && !erEmployee.OnBreak,
                CanEndBreak = erEmployee.OnBreak,
                CanSelectJob = true,
                CanMarkAbsent = !erEmployee.OnShift,
                CanGoOnSite = !erEmployee.OnSite,
                CanGoOffSite = erEmployee.OnSite,
                CanViewAllOnSite = erEmployee.Supervisor,
                CanEvacuate = erEmployee.Supervisor,
                CanOnSiteLogOff = erEmployee.CanOnSiteLogOff,
                CanJobTypeWorkshop = erEmployee.JobTypes.Contains(JobTypeEnum.Workshop),
                CanJobTypeTravel = erEmployee.JobTypes.Contains(JobTypeEnum.Travel),
                CanJobTypeSite = erEmployee.JobTypes.Contains(JobTypeEnum.Site),
                CanStopAllJobs = erEmployee.RunningJobs.Count > 0,
                JobSelectMethod = erEmployee.JobSelectMethod,
                CanRequestLeave = erEmployee.CanRequestLeave,
                RequireOverseasForm = erEmployee.RequireOverseasForm,
                StartShiftRequiresDepartmentID = erEmployee.StartShiftRequiresDepartmentID,
                EnableMultiJob = erEmployee.EnableMultiJob,
                ScreenTimeoutMs = erEmployee.ScreenTimeoutMs
            };
            alorResponse.Announcements.AddRange(Data.Announcements.Where(a => a.EmployeeID == erEmployee.ID).Select(a => new ApiAnnouncement { ID = a.ID, Message = a.Message }));
            return alorResponse;
        }

        /// <summary>
        /// The checks a shift start makes, also made by a job selection that starts the shift;
        /// null when the shift may start.
        /// </summary>
        private StartShiftResultEnum? CheckShiftStart(EmployeeRecord erEmployee, long? lngDepartmentID)
        {
            if (erEmployee.LastShiftEndUtc != null && DateTime.UtcNow < erEmployee.LastShiftEndUtc.Value.AddMinutes(Data.ShiftGapMinutes))
            {
                return StartShiftResultEnum.ShiftTooSoon;
            }

            if (erEmployee.StartShiftRequiresDepartmentID && lngDepartmentID == null)
            {
                return StartShiftResultEnum.NeedDepartment;
            }

            return null;
        }

        private void BeginShift(EmployeeRecord erEmployee, long? lngDepartmentID)
        {
            erEmployee.OnShift = true;
            erEmployee.ShiftStartUtc = DateTime.UtcNow;
            erEmployee.ShiftDepartmentID = lngDepartmentID ?? erEmployee.DepartmentID;
        }

        private object StartShift(Request rRequest)
        {
            EmployeeRecord erEmployee = FindEmployee(rRequest.EmployeeID);

            if (erEmployee.OnShift)
            {
                throw new Refusal(400, "You are already on shift.");
            }

            StartShiftResultEnum? ssreCheck = CheckShiftStart(erEmployee, rRequest.DepartmentID);
            if (ssreCheck != null)
            {
                return ssreCheck.Value;
            }

            BeginShift(erEmployee, rRequest.DepartmentID);
            Log(rRequest.Device, erEmployee.ID, $"started a shift in department {erEmployee.ShiftDepartmentID}", rRequest);
            return StartShiftResultEnum.Success;
        }

        private object EndShift(Request rRequest)
        {
            EmployeeRecord erEmployee = FindEmployee(rRequest.EmployeeID);

            if (!erEmployee.OnShift)
            {
                throw new Refusal(400, "You are not on shift.");
            }

            if (rRequest.AbsentTypeID == null && DateTime.UtcNow < (erEmployee.ShiftStartUtc ?? DateTime.MinValue).AddMinutes(erEmployee.ContractedMinutes))
            {
                return EndShiftResultEnum.NeedAbsentType;
            }

            erEmployee.OnShift = false;
            erEmployee.OnBreak = false;
            erEmployee.RunningJobs.Clear();
            erEmployee.LastShiftEndUtc = DateTime.UtcNow;
            erEmployee.AbsentTypeID = rRequest.AbsentTypeID;
            Log(rRequest.Device, erEmployee.ID, rRequest.AbsentTypeID == null ? "ended a shift" : $"ended a shift early, absent type {rRequest.AbsentTypeID}", rRequest);
            return EndShiftResultEnum.Success;
        }

        /// <summary>
        /// A plain state change: refused with 400 and strRefusal when fnAllowed says no.
        /// </summary>
        private object Act(Request rRequest, string strAction, Func<EmployeeRecord, bool> fnAllowed, string strRefusal, Action<EmployeeRecord> actChange)
        {
            EmployeeRecord erEmployee = FindEmployee(rRequest.EmployeeID);

            if (!fnAllowed(erEmployee))
            {
                throw new Refusal(400, strRefusal);
            }

            actChange(erEmployee);
            Log(rRequest.Device, erEmployee.ID, strAction, rRequest);
            return null;
        }

        private object MarkAbsent(Request rRequest)
        {
            ApiAbsentType aatType = Data.AbsentTypes.FirstOrDefault(a => a.ID == rRequest.AbsentTypeID) ?? throw new Refusal(400, "Unknown absent type.");

            return Act(rRequest, $"marked absent ({aatType.Name})", e => !e.OnShift, "You cannot mark absent while on shift.", e => e.AbsentTypeID = aatType.ID);
        }

        private object SelectJobs(Request rRequest)
        {
            EmployeeRecord erEmployee = FindEmployee(rRequest.EmployeeID);

            if (rRequest.Jobs == null || rRequest.Jobs.Count == 0 || rRequest.Jobs.Any(j => j == null || Data.Jobs.All(k => k.ID != j.JobID)))
            {
                throw new Refusal(400, "Unknown job.");
            }

            if (!erEmployee.OnShift)
            {
                StartShiftResultEnum? ssreCheck = CheckShiftStart(erEmployee, rRequest.DepartmentID);
                if (ssreCheck == StartShiftResultEnum.ShiftTooSoon)
                {
                    return SelectJobsResultEnum.ShiftTooSoon;
                }
                if (ssreCheck == StartShiftResultEnum.NeedDepartment)
                {
                    return SelectJobsResultEnum.NeedDepartment;
                }
            }

            if (erEmployee.RunningJobs.Count > 0 && rRequest.AddToExisting == null)
            {
                return SelectJobsResultEnum.NeedAddOrReplace;
            }

            if (rRequest.AddToExisting != true)
            {
                erEmployee.RunningJobs.Clear();
            }

            if (!erEmployee.OnShift)
            {
                BeginShift(erEmployee, rRequest.DepartmentID);
            }

            foreach (ApiJobDetails ajdJob in rRequest.Jobs)
            {
                erEmployee.RunningJobs.Add(ajdJob);
                Remember(Data.RecentJobIDs, ajdJob.JobID);
                if (ajdJob.CyrofenCostCodeID != null)
                {
                    Remember(Data.RecentCostCodeIDs, ajdJob.CyrofenCostCodeID.Value);
                }

                string strJob = Data.Jobs.First(j => j.ID == ajdJob.JobID).Code;
                Log(rRequest.Device, erEmployee.ID, $"started job {strJob} (type {ajdJob.JobType?.ToString() ?? "none"}, cost code {ajdJob.CyrofenCostCodeID?.ToString() ?? "none"}, phase {ajdJob.CaldevanPhaseName ?? "none"})", rRequest);
            }

            return SelectJobsResultEnum.Success;
        }

        /// <summary>
        /// Keeps the most recently selected first, each once, ten at most.
        /// </summary>
        private static void Remember<T>(List<T> lstRecent, T tID)
        {
            lstRecent.Remove(tID);
            lstRecent.Insert(0, tID);
            if (lstRecent.Count > 10)
            {
                lstRecent.RemoveAt(10);
            }
        }

        private static ApiJob ToApiJob(JobRecord jrJob)
        {
            return new ApiJob { ID = jrJob.ID, Code = jrJob.Code, Name = jrJob.Name };
        }

        private static ApiCostCode ToApiCostCode(CostCodeRecord ccrCostCode)
        {
            return new ApiCostCode { ID = ccrCostCode.ID, ExternalID = ccrCostCode.ExternalID, Code = ccrCostCode.Code, Name = ccrCostCode.Name };
        }

        private object ResolveBarcode(Request rRequest)
        {
            JobRecord jrJob = Data.Jobs.FirstOrDefault(j => j.Barcode == rRequest.Barcode);
            CostCodeRecord ccrCostCode = Data.CostCodes.FirstOrDefault(c => c.Barcode == rRequest.Barcode);

            return new JobResolveBarcodeResponse
            {
                JobDetails = jrJob == null ? null : new ApiJobDetails { JobID = (int)jrJob.ID },
                CostCode = ccrCostCode == null ? null : ToApiCostCode(ccrCostCode)
            };
        }

        private object ResolvePhaseJob(JobRecord jrJob, string strPhase)
        {
            if (jrJob == null)
            {
                throw new Refusal(404, "Job not found.");
            }

            if (jrJob.Phases.Count > 0 && strPhase == null)
            {
                return new JobResolveCaldevanBarcodeResponse { NeedPhaseScan = true };
            }

            string strPhaseName = null;
            if (strPhase != null && !jrJob.Phases.TryGetValue(strPhase, out strPhaseName))
            {
                throw new Refusal(404, "Phase not found.");
            }

            return new JobResolveCaldevanBarcodeResponse
            {
                JobDetails = new ApiJobDetails { JobID = (int)jrJob.ID, CaldevanContractName = jrJob.ContractName, CaldevanPhaseName = strPhaseName }
            };
        }

        private object DeleteAnnouncement(long lngAnnouncementID)
        {
            AnnouncementRecord arAnnouncement = Data.Announcements.FirstOrDefault(a => a.ID == lngAnnouncementID) ?? throw new Refusal(404, "Announcement not found.");

            Data.Announcements.Remove(arAnnouncement);
            return null;
        }

        private object RequestLeave(ApiLeave alLeave)
        {
            EmployeeRecord erEmployee = FindEmployee(alLeave.EmployeeID);

            if (alLeave.StartDate >= alLeave.EndDate)
            {
                throw new Refusal(400, "The leave must start before it ends.");
            }

            if (Data.AbsentTypes.All(a => a.ID != alLeave.AbsentTypeID))
            {
                throw new Refusal(400, "Unknown absent type.");
            }

            alLeave.LeaveID = Data.Leave.Count + 1;
            alLeave.Status = LeaveStatusEnum.Pending;
            Data.Leave.Add(alLeave);
            Log(null, erEmployee.ID, $"requested leave {alLeave.StartDate:g} to {alLeave.EndDate:g} with {alLeave.LeaveDocuments.Count} document(s)");
            return alLeave;
        }

        private object StartEvacuation(Request rRequest)
        {
            if (!Data.Evacuation.Active)
            {
                ApiEvacState aesState = new ApiEvacState
                {
                    Active = true,
                    StartedByID = rRequest.ByEmployeeID,
                    StartedByFullName = Data.Employees.FirstOrDefault(e => e.ID == rRequest.ByEmployeeID)?.FullName,
                    StartedDateUtc = DateTime.UtcNow
                };
                aesState.Contacts.AddRange(Data.Employees.Where(e => e.OnSite || e.OnShift).Select(e => new ApiEvacStateContact { ContactID = e.ID, Code = e.Code, FullName = e.FullName }));
                Data.Evacuation = aesState;
                Log(null, rRequest.ByEmployeeID, "started an evacuation");
            }

            return Data.Evacuation;
        }

        private object SetEvacuationContacts(Request rRequest)
        {
            EmployeeRecord erMarker = Data.Employees.FirstOrDefault(e => e.ID == rRequest.ByEmployeeID);

            foreach (ApiEvacStateSetContact aescSet in rRequest.Contacts ?? new List<ApiEvacStateSetContact>())
            {
                ApiEvacStateContact aescContact = Data.Evacuation.Contacts.FirstOrDefault(c => c.ContactID == aescSet.ContactID);
                if (aescContact != null)
                {
                    aescContact.Evacuated = aescSet.Evacuated;
                    aescContact.EvacuatedDateUtc = aescSet.Evacuated ? DateTime.UtcNow : (DateTime?)null;
                    aescContact.EvacuatedMarkedByID = aescSet.Evacuated ? erMarker?.ID : null;
                    aescContact.EvacuatedMarkedByFullName = aescSet.Evacuated ? erMarker?.FullName : null;
                    Log(null, rRequest.ByEmployeeID, $"marked {aescContact.FullName} {(aescSet.Evacuated ? "evacuated" : "not evacuated")}");
                }
            }

            return Data.Evacuation;
        }
    }
}
