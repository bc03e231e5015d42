/*
 * Wraps the milestone routes of the work-order API. Each method builds a PostDataObject with a
 * route, an HTTP method name and a parameter string. It sends this to the base API address through
 * RestClient, together with the current user's token. The generic type given to RestClient decides
 * how the reply is deserialized: into a model whose list is returned, or into a raw string. The
 * _Static variants never call the server; they build fixed sample data on the thread pool.
 */
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class MilestonesService
    {
        /// <summary>
        /// Read Work Order Milestones
        /// </summary>
        public static async Task<List<MilestoneModel>> ReadWorkOrderMilestones(int PWO_Id)
        {
            var _webData = new RestClient<WorkOrderMilestoneModel>();

            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Milestones/ReadWOMilestone/",
                methodType = "Get",
                @params = "id=" + PWO_Id.ToString()
            };

            // The body is the PostDataObject, and the token from CurrentUser.GetToken goes with
            // the request.
            var result = await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());

            return result.Milestones;
        }

        /// <summary>
        /// Returns four in-memory milestones dated today with no network call. Two of them share
        /// WO_Milestone_Id "2" and differ only in Status.
        /// </summary>
        public static async Task<List<MilestoneModel>> ReadWorkOrderMilestones_Static(int PWO_Id)
        {
            return await Task.Run(() =>
            {
                var result = new WorkOrderMilestoneModel
                {
                    PWO_ID = PWO_Id.ToString(),
                    Milestones = new List<MilestoneModel>
                    { 
                        new MilestoneModel{ WO_Milestone_Id = "1", Milestone_Name = "Milestone 1", Planned_Date = DateTime.Now.Date.ToString(), Status = "Status 1", Actual_Date = DateTime.Now.Date.ToString()},
                        new MilestoneModel{ WO_Milestone_Id = "2", Milestone_Name = "Milestone 2", Planned_Date = DateTime.Now.Date.ToString(), Status = "Status 2", Actual_Date = DateTime.Now.Date.ToString()},
                        new MilestoneModel{ WO_Milestone_Id = "2", Milestone_Name = "Milestone 2", Planned_Date = DateTime.Now.Date.ToString(), Status = "Status 3", Actual_Date = DateTime.Now.Date.ToString()},
                        new MilestoneModel{ WO_Milestone_Id = "3", Milestone_Name = "Milestone 3", Planned_Date = DateTime.Now.Date.ToString(), Status = "Status 2", Actual_Date = DateTime.Now.Date.ToString()}
                    }
                };
                return result.Milestones;
            });
        }

        /// <summary>
        /// Ack Milestone
        /// </summary>
        public static async Task<string> AckMilestone(int subco_wo_milestone_id,int PWO_Id)
        {
            var _webData = new RestClient<string>();

            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Milestones/AckWOMilestone",
                methodType = "POST",
                @params = string.Format ("subco_sr_wo_milestone_id={0}&pwo_id={1}&login_id={2}" , subco_wo_milestone_id , PWO_Id , CurrentUser.UserId )
            };

            // Returns the reply body as a string without interpreting it.
            return await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());

        }

        /// <summary>
        /// Sends AckAllWOMilestones for the whole work order in one call, passing pwo_id and the
        /// current user's login_id, and returns the raw reply.
        /// </summary>
        public static async Task<string> AckAllMilestones(int PWO_Id)
        {
            var _webData = new RestClient<string>();

            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Milestones/AckAllWOMilestones",
                methodType = "POST",
                @params = string.Format("pwo_id={0}&login_id={1}", PWO_Id, CurrentUser.UserId)
            };

            return await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());
        }

        /// <summary>
        /// Builds the same pwo_id and login_id pair as AckAllMilestones, using concatenation
        /// instead of string.Format. The route here ends in a slash.
        /// </summary>
        public static async Task<string> SubmitAllMilestones(int PWO_Id)
        {
            var _webData = new RestClient<string>();

            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Milestones/SubmitAllWOMilestones/",
                methodType = "POST",
                @params = "pwo_id=" + PWO_Id.ToString()+ "&login_id=" + CurrentUser.UserId.ToString()
            };

            return await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());
        }

        /// <summary>
        /// Returns the MilestonesHold list of the MilestoneHoldRootModel reply for the milestone
        /// id, which is sent as woMilestoneId.
        /// </summary>
        public static async Task<List<MilestoneHoldModel>> ReadWOMilestoneHold(int SR_WO_Milestone_Id)
        {
            var _webData = new RestClient<MilestoneHoldRootModel>();

            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Milestones/ReadWOMilestoneHold/",
                methodType = "Get",
                @params = "woMilestoneId=" + SR_WO_Milestone_Id.ToString()
            };

            var result = await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());

            return result.MilestonesHold;
        }

        /// <summary>
        /// Returns three fixed entries with no network call. Only Change_Date differs between them,
        /// and dates and times stay as plain strings.
        /// </summary>
        public static async Task<List<MilestoneHoldModel>> ReadWOMilestoneHold_static(int SR_WO_Milestone_Id)
        {
            return await Task.Run(() =>
            {
                var result = new List<MilestoneHoldModel>
                {
                    new MilestoneHoldModel
                        {
                            Reason_Type = "sample string 2",
                            Reason_Code = "sample string 3",
                            Change_Date = "6/19/2016",
                            Change_Time = "00:00:00.1234567",
                            Old_Value = "sample string 6",
                            New_Value = "sample string 7"
                        },
                    new MilestoneHoldModel
                        {
                            Reason_Type = "sample string 2",
                            Reason_Code = "sample string 3",
                            Change_Date = "06/20/2016",
                            Change_Time = "00:00:00.1234567",
                            Old_Value = "sample string 6",
                            New_Value = "sample string 7"
                        },
                    new MilestoneHoldModel
                        {
                            Reason_Type = "sample string 2",
                            Reason_Code = "sample string 3",
                            Change_Date = "06/21/2016",
                            Change_Time = "00:00:00.1234567",
                            Old_Value = "sample string 6",
                            New_Value = "sample string 7"
                        }
                };

                return result;
            });
        }

        /// <summary>
        /// The comment is URL-escaped, so '&amp;' or '=' in it stay part of the comment.
        /// </summary>
        public static async Task<string> ChangeMilestoneData(int subco_sr_wo_milestone_id, string actual_date, string Status_Id, string comment, int PWO_Id)
        {
            var _webData = new RestClient<string>();

            _webData.URL = RestClientHelper.API_URL;

            // The other values go in unescaped, and a null comment becomes an empty string. For
            // example, the comment "a&b" is sent as "comment=a%26b".
            var data = new PostDataObject
            {
                callBackMethod = "/Milestones/ChangeMilestoneData",
                methodType = "POST",
                @params = string.Format("login_id={0}&subco_sr_wo_milestone_id={1}&actual_date={2}&status={3}&comment={4}&woId={5}",
                    CurrentUser.UserId, subco_sr_wo_milestone_id, actual_date, Status_Id, Uri.EscapeDataString(comment ?? "") , PWO_Id)
            };

            return await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());
        }

        /// <summary>
        /// Sends only the current user's id, as Tech_ID, and returns the raw reply string.
        /// </summary>
        public static async Task<string> TechViewSubmitMilestone()
        {
            var _webData = new RestClient<string>();

            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Milestones/TechViewSubmitMilestone",
                methodType = "POST",
                @params = string.Format("Tech_ID={0}", CurrentUser.UserId)
            };

            return await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());
        }
    }

}
