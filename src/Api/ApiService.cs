/*
 * Declares the supplier-side calls for listing and answering consult items, and for listing supply
 * bills and confirming them or marking them billed. Bills can be handled one at a time, in batches
 * or all at once. Every call takes the session token. The two list calls return page models, and
 * the action calls report success as a bool.
 */
using Tools.Union.Models;

namespace Tools.Union.Api
{
    public interface ApiService
    {
        /**
         * 今日询货（tab：0,昨日未回复;1,今日询货）
         */
        TodayConsultModel todayConsult(string token, int tab = 0, int pageIndex = 1, string goodsName = "", string bn = "", string brandName = "", string standard = "", string consultBillId = "");

        /**
         *回复询货
         */
        bool consultReply(string token, int itemId, int num, decimal supplyPrice);

        /**
         * 供货单列表（tab：0,未开单;1,已开单）
         */
        SupplyListModel supplyList(string token, bool today = true, int tab = 0, int pageIndex = 1, string goodsName = "", string brandName = "", string standard = "", string supplyBillId = "", string orderId = "", int supplyMode = 0);

        /**
         *供货 单条
         */
        bool supplyConfirm(string token, string billId, int num);

        /// <summary>
        /// Batch counterpart of supplyConfirm; the bill ids travel together as one JSON string.
        /// </summary>
        bool supplyBatchConfirm(string token, string billIdListJson);

        /**
         *批量已开单
         */
        bool supplyBatchBilled(string token, string billIdListJson);

        /**
         *所有供货
         */
        bool supplyAllSupply(string token);

        /**
         *所有已开单
         */
        bool supplyAllBilled(string token);

        /**
         *已开单
         */
        bool supplyBill(string token, string billId);
    }
}
