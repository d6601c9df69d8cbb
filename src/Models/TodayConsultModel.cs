/*
 * A page of consult rows returned by todayConsult; quantity, price and reply fields are nullable
 * and stay null when the server omits them.
 */
using System.Collections.Generic;

namespace Tools.Union.Models
{
    public class TodayConsultModel
    {
        public PageModel page { get; set; }
        public List<Item> list { get; set; }

        public class Item
        {
            /// <summary>
            ///null 行标识
            /// </summary>
            public bool IsNull { get; set; }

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
            public string consultBillId { get; set; }

            /// <summary>
            ///询货单ItemId
            /// </summary>
            public int itemId { get; set; }

            public string brandName { get; set; }

            public string goodsName { get; set; }

            public string standard { get; set; }

            /// <summary>
            /// todayConsult copies this from consultNum, then sets it to 0 when replyResult is 3.
            /// </summary>
            public int? supplyNum { get; set; }

            /// <summary>
            ///询货多少件
            /// </summary>
            public int? consultNum { get; set; }

            /// <summary>
            /// todayConsult rewrites this as HH:mm:ss, so the date is dropped after loading.
            /// </summary>
            public string createTime { get; set; }

            /// <summary>
            ///0，待回复;1,回复超时;2,有货;3,无货;4;部分有货
            /// </summary>
            public int? replyResult { get; set; }

            /// <summary>
            ///0，待回复;1,回复超时;2,有货;3,无货;4;部分有货
            /// </summary>
            public string replyResultText { get; set; }

            /// <summary>
            /// Zeroed for result 3, then replaced by fixedPrice whenever fixedPrice is above 0.
            /// </summary>
            public decimal? supplyPrice { get; set; }

            /// <summary>
            /// Only a value above 0 has any effect; null, 0 or a negative value leaves supplyPrice
            /// as it is.
            /// </summary>
            public decimal? fixedPrice { get; set; }
        }
    }
}
