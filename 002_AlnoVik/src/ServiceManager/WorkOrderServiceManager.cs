/*
 * Static pass-through layer over WorkOrderService: each method awaits the matching service call
 * with the same arguments and returns its result. It covers reading one or all work orders, their
 * full data and items, accepting or rejecting, and submitting.
 */
using AlnoVik.SAL;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public static class WorkOrderServiceManager
    {
        public static async Task<MvvM.Models.WorkOrderModel> ReadWOInfo(int PWO_Id)
        {
            return await WorkOrderService.ReadWOInfo(PWO_Id);
        }
        public static async Task<List<MvvM.Models.WorkOrderModel>> ReadAllWorkOrders(string action = "")
        {
            return await WorkOrderService.ReadAllWorkOrders(action);
        }
        /// <summary>
        /// All five ids are nullable and go through unchanged; no null check happens here.
        /// </summary>
        public static async Task<MvvM.Models.WOAllData> ReadAllWorkOrderInfo(int? PWO_Id, int? masterMissionId, int? siteId, int? groupId, int? showAll)
        {
            return await WorkOrderService.ReadAllWorkOrderInfo(PWO_Id, masterMissionId, siteId, groupId, showAll);
        }
        public static async Task<List<MvvM.Models.WOItemModel>> ReadWorkOrderItems(int PWO_Id)
        {
            return await WorkOrderService.ReadWorkOrderItems(PWO_Id);
        }
        /// <summary>
        /// Without a comment the call sends an empty string, not null.
        /// </summary>
        public static async Task<string> AcceptRejectWorkOrder(int PWO_Id, string action, string comment = "")
        {
            return await WorkOrderService.AcceptRejectWorkOrder(PWO_Id, action, comment);
        }
        public static async Task<MvvM.Models.SubmitWorkOrderModel> SubmitWorkOrder(int PWO_Id)
        {
            return await WorkOrderService.SubmitWorkOrder(PWO_Id);
        }
    }
}
