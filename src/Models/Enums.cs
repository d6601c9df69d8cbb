/*
 * Holds two code enums: ContentTypeEnum, which numbers four content types starting at 1, and
 * SupplyBillStatus, which covers the billStatus values 0–6 that supplyList switches on.
 */
namespace Tools.Union.Models
{
    public class Enums
    {
        public enum ContentTypeEnum
        {
            登录 = 1,

            询货单 = 2,

            供货单 = 3,

            注销 = 4,
        }

        public enum SupplyBillStatus
        {
            //等待确认
            WAITING_CONFIRM = 0,

            ///全部供应
            SUPPLIED = 1,

            ///部分供应
            PARTY_SUPPLIED = 2,

            ///无法供应
            NOT_SUPPLY = 3,

            ///供应异常
            EXCEPTION = 4,

            //配送异常
            DISTRIBUTION_EXCEPTION = 5,

            ///异常未处理
            EXCEPTION_NOT_HANDLED = 6,
        }
    }
}
