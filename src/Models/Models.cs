/*
 * Shared data shapes for server responses and list screens. ApiResult is the envelope that
 * ApiServiceImpl checks, where resultCode 2000 means success and data is an untyped payload that
 * is later resolved into a concrete model. ResponseResult is a variant whose data already has a
 * typed shape. PageModel carries paging counts, and SupplyListModel pairs it with the rows that
 * supplyList fills in for display.
 */
using System.Collections.Generic;

namespace Tools.Union.Models
{
    public class ApiResult
    {
        public int resultCode { get; set; }
        public string resultMsg { get; set; }
        /// <summary>
        /// Untyped; ApiServiceImpl passes it to Resolve with the model type that the endpoint
        /// returns.
        /// </summary>
        public object data { get; set; }
    }

    public class ResponseResult
    {
        public int resultCode { get; set; }
        public string resultMsg { get; set; }
        public ResponseResultData data { get; set; }
    }

    public class ResponseResultData
    {
        public string content { get; set; }

        public string notificationType { get; set; }

        public string uri { get; set; }

        public string pageName { get; set; }
    }

    public class PageModel
    {
        public int totalRecords { get; set; }
        public int pageIndex { get; set; }
        public int pageSize { get; set; }
        public int totalPages { get; set; }
    }

    /// <summary>
    /// Base type for ProductModel, holding a list position and a numeric data id.
    /// </summary>
    public class BaseModel
    {
        public int index { get; set; }
        public long dataId { get; set; }
    }

    public class HomeModel
    {
        public int pendingConsultTotal { get; set; }
        public int pendingSupplyTotal { get; set; }
        public int todayConsultTotal { get; set; }
        public int todaySupplyTotal { get; set; }
        public int yesterdayConsultTotal { get; set; }
        public int yesterdaySupplyTotal { get; set; }
    }

    public class ProductModel : BaseModel
    {
        public string brandName { get; set; }

        public string goodsNo { get; set; }

        public string goodsName { get; set; }

        public string specNo { get; set; }

        public string specModel { get; set; }

        public string grossWeight { get; set; }
    }

    public class SupplyListModel
    {
        public PageModel page { get; set; }
        /// <summary>
        /// May be null after Resolve, in which case supplyList returns the model without filling in
        /// any rows.
        /// </summary>
        public List<Item> list { get; set; }

        public class Item
        {
            /// <summary>
            ///null 行标识
            /// </summary>
            public bool IsNull { get; set; }

            /// <summary>
            ///是否选中
            /// </summary>
            public bool isSelected { get; set; } = false;

            /// <summary>
            ///listview数据索引
            /// </summary>
            public int index { get; set; }

            /// <summary>
            ///tab选中
            /// </summary>
            public int tabIndex { get; set; }

            /// <summary>
            ///询货单ID
            /// </summary>
            public string billId { get; set; } = string.Empty;

            public string orderId { get; set; } = string.Empty;

            public string brandName { get; set; } = string.Empty;

            public string goodsName { get; set; } = string.Empty;

            public string standard { get; set; } = string.Empty;

            public int totalNum { get; set; }

            /// <summary>
            /// supplyList presets this to totalNum, but only while billStatus is 0.
            /// </summary>
            public int supplyNum { get; set; }

            /// <summary>
            /// Kept as a string, unlike the int fields supplyNum and totalNum.
            /// </summary>
            public string realSupplyNum { get; set; }

            /// <summary>
            /// supplyList overwrites this with the time of day only, in HH:mm:ss form.
            /// </summary>
            public string createTime { get; set; } = string.Empty;

            /// <summary>
            ///0，等待确认;1,全部供应;2,部分供应;3,无法供应;4,供应异常;5,取货异常
            /// </summary>
            public int billStatus { get; set; }

            /// <summary>
            /// supplyList sets this from billStatus, and codes outside 0–6 become "--".
            /// </summary>
            public string billStatusText { get; set; } = string.Empty;

            public bool billed { get; set; } = false;

            /// <summary>
            /// Has no default, unlike the other strings here; supplyList sets it on every row from
            /// billed.
            /// </summary>
            public string billedText { get; set; }

            public string supplyPrice { get; set; } = string.Empty;
        }
    }
}
