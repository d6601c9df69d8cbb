/*
 * Plain data for an order item: id, status, quantity, price, creation and expiry times, and a type
 * code.
 */
using System;

namespace Tools.Union.Models
{
    public class ItemInfo
    {
        public string OrderId { get; set; }

        public int Status { get; set; }

        public int ProductNums { get; set; }

        public decimal ProductPrice { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime ExpireTime { get; set; }

        public int DataType { get; set; }
    }
}
