// Stand-in for the Time Manager server's data: what seed.json holds, and the state that the
// recorded actions change. Only what the app's calls read or change is kept.
using System;
using System.Collections.Generic;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Models;

namespace TimeManagerServer
{
    public class ServerData
    {
        public string ApiKey { get; set; }

        public ApiConfig Config { get; set; } = new ApiConfig();

        /// <summary>
        /// A shift may not start again until this many minutes after the last one ended.
        /// </summary>
        public int ShiftGapMinutes { get; set; }

        public List<EmployeeRecord> Employees { get; set; } = new List<EmployeeRecord>();

        public List<ApiDepartment> Departments { get; set; } = new List<ApiDepartment>();

        public List<ApiAbsentType> AbsentTypes { get; set; } = new List<ApiAbsentType>();

        public List<JobRecord> Jobs { get; set; } = new List<JobRecord>();

        public List<CostCodeRecord> CostCodes { get; set; } = new List<CostCodeRecord>();

        public List<AnnouncementRecord> Announcements { get; set; } = new List<AnnouncementRecord>();

        public List<ApiLeave> Leave { get; } = new List<ApiLeave>();

        public List<long> RecentJobIDs { get; } = new List<long>();

        public List<Guid> RecentCostCodeIDs { get; } = new List<Guid>();

        public ApiEvacState Evacuation { get; set; } = new ApiEvacState();
    }

    /// <summary>
    /// An employee with the permission flags the log-on response copies, and the state the
    /// actions change.
    /// </summary>
    public class EmployeeRecord
    {
        public long ID { get; set; }
        public string Code { get; set; }
        public string Rfid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public decimal LeaveHours { get; set; }
        public long DepartmentID { get; set; }

        public bool Supervisor { get; set; }
        public bool CanOnSiteLogOff { get; set; }
        public bool CanRequestLeave { get; set; }
        public bool RequireOverseasForm { get; set; }
        public bool StartShiftRequiresDepartmentID { get; set; }
        public bool EnableMultiJob { get; set; }
        public JobSelectMethodEnum JobSelectMethod { get; set; }
        public List<JobTypeEnum> JobTypes { get; set; } = new List<JobTypeEnum>();
        public int ScreenTimeoutMs { get; set; }

        /// <summary>
        /// Ending a shift shorter than this asks for an absent type; 0 never asks.
        /// </summary>
        public int ContractedMinutes { get; set; }

        public bool OnShift { get; set; }
        public bool OnBreak { get; set; }
        public bool OnSite { get; set; }
        public DateTime? ShiftStartUtc { get; set; }
        public DateTime? LastShiftEndUtc { get; set; }
        public long? ShiftDepartmentID { get; set; }
        public long? AbsentTypeID { get; set; }
        public List<ApiJobDetails> RunningJobs { get; set; } = new List<ApiJobDetails>();

        public string FullName => FirstName + " " + LastName;

        public ApiEmployee ToApi()
        {
            return new ApiEmployee { ID = ID, Code = Code, Rfid = Rfid, FirstName = FirstName, LastName = LastName, FullName = FullName, LeaveHours = LeaveHours, DepartmentID = DepartmentID };
        }
    }

    /// <summary>
    /// A job, with the barcode that names it and, in phase mode, its contract and 4-digit phases.
    /// </summary>
    public class JobRecord : ApiJob
    {
        public string Barcode { get; set; }
        public string ContractName { get; set; }
        public Dictionary<string, string> Phases { get; set; } = new Dictionary<string, string>();
    }

    public class CostCodeRecord : ApiCostCode
    {
        public string Barcode { get; set; }
    }

    public class AnnouncementRecord : ApiAnnouncement
    {
        public long EmployeeID { get; set; }
    }
}
