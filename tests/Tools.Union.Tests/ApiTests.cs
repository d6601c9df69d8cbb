using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Tools.Union.Api;
using Tools.Union.Models;
using Xunit;

namespace Tools.Union.Tests
{
    /// <summary>
    /// The pages' jobs through ApiFactory.service, as the pages call it, against the stand-in.
    /// </summary>
    [Collection("stand-in")]
    public class ApiTests
    {
        /// <summary>
        /// Injected by xUnit from the collection fixture; it is the same instance that SessionTests
        /// gets.
        /// </summary>
        private readonly StandIn standIn;

        public ApiTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        /// <summary>
        /// The fixture sets the token once, at login, so every call in these tests sends the same
        /// session token.
        /// </summary>
        private string Token
        {
            get { return standIn.Token; }
        }

        /// <summary>
        /// Reads page 1 of the given tab filtered by goods name and expects exactly one row,
        /// because Single throws on none or several. Tab 4 lists every reply state, as
        /// ConsultList_TabsChooseByReplyAndSetTheTexts checks.
        /// </summary>
        private TodayConsultModel.Item Consult(string goodsName, int tab = 4)
        {
            return ApiFactory.service.todayConsult(Token, tab, 1, goodsName).list.Single();
        }

        /// <summary>
        /// Like Consult, but for supply bills: tab 0 lists every status, and today defaults to
        /// true, which finds bills the test has just created.
        /// </summary>
        private SupplyListModel.Item Bill(string goodsName, bool today = true)
        {
            return ApiFactory.service.supplyList(Token, today, 0, 1, goodsName).list.Single();
        }

        [Fact]
        public void HomeCounts_FollowNewPendingInquiriesAndBills()
        {
            // the two queries of HomePage.LoadData
            int consults = ApiFactory.service.todayConsult(Token, 1, 1, "", "", "", "", "").page.totalRecords;
            int bills = ApiFactory.service.supplyList(Token, false, 1, 1, "", "", "", "", "", 0).page.totalRecords;
            // Tab 1 of each list holds only waiting rows, so one new inquiry and one new bill must
            // each raise the total by exactly one. Comparing against the counts read first keeps
            // the test independent of rows left by other tests.
            standIn.Server.Command("consult 首页询货 2");
            standIn.Server.Command("supply 首页供应 2");
            Assert.Equal(consults + 1, ApiFactory.service.todayConsult(Token, 1, 1, "", "", "", "", "").page.totalRecords);
            Assert.Equal(bills + 1, ApiFactory.service.supplyList(Token, false, 1, 1, "", "", "", "", "", 0).page.totalRecords);
        }

        [Fact]
        public void ConsultList_TabsChooseByReplyAndSetTheTexts()
        {
            var all = ApiFactory.service.todayConsult(Token, 4).list;
            // Both sides are de-duplicated and sorted, so the check is that tab 4 holds rows in
            // all four reply states, in any order.
            Assert.Equal(new[] { "待回复", "有货", "无货", "部分有货" }.OrderBy(t => t), all.Select(i => i.replyResultText).Distinct().OrderBy(t => t));
            // Tab 1 holds waiting items, tab 2 items answered with full or partial stock, and tab
            // 3 items answered with none.
            Assert.All(ApiFactory.service.todayConsult(Token, 1).list, i => Assert.Equal("待回复", i.replyResultText));
            Assert.All(ApiFactory.service.todayConsult(Token, 2).list, i => Assert.Contains(i.replyResultText, new[] { "有货", "部分有货" }));
            Assert.All(ApiFactory.service.todayConsult(Token, 3).list, i => Assert.Equal("无货", i.replyResultText));
            // rows know their position and tab, and show the time of day only
            Assert.Equal(Enumerable.Range(0, all.Count), all.Select(i => i.index));
            Assert.All(all, i => Assert.Equal(4, i.tabIndex));
            // The pattern accepts a bare time such as 09:05:30 and rejects anything with a date
            // part.
            Assert.All(all, i => Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d$"), i.createTime));
        }

        [Fact]
        public void ConsultList_FiltersAndPages()
        {
            // Each named argument filters by one field. These values pick seeded rows, and the
            // consultBillId filter is expected to return two rows.
            Assert.Equal("立铣刀", ApiFactory.service.todayConsult(Token, 4, 1, bn: "BN1002").list.Single().goodsName);
            Assert.All(ApiFactory.service.todayConsult(Token, 4, 1, brandName: "品牌C", standard: "D8.5").list, i => Assert.Equal("钻头", i.goodsName));
            Assert.Equal(2, ApiFactory.service.todayConsult(Token, 4, 1, consultBillId: "XH20000").list.Count);
            // Eleven waiting inquiries under one name make the paging case: with 10 rows per page,
            // page 1 has 10 rows, totalRecords 11 and totalPages 2, and page 2 holds the one row
            // left over.
            for (int n = 0; n < 11; n++)
            {
                standIn.Server.Command("consult 询货分页 1");
            }
            var first = ApiFactory.service.todayConsult(Token, 1, 1, "询货分页");
            var second = ApiFactory.service.todayConsult(Token, 1, 2, "询货分页");
            Assert.Equal(new[] { 10, 11, 2 }, new[] { first.list.Count, first.page.totalRecords, first.page.totalPages });
            Assert.Single(second.list);
            Assert.Equal(2, second.page.pageIndex);
        }

        [Fact]
        public void ConsultReply_AnswersWithStockPartlyOrNone()
        {
            // The trailing number is the inquired quantity, 5 here, and each command adds one
            // waiting inquiry under its own goods name.
            standIn.Server.Command("consult 回复有货 5");
            standIn.Server.Command("consult 回复部分 5");
            standIn.Server.Command("consult 回复无货 5");
            var item = Consult("回复有货", 1);
            // a waiting item shows the inquired quantity as its supply quantity
            Assert.Equal(5, item.supplyNum);
            // consultReply takes the item id, the quantity and the price. Replying 5 of 5 yields
            // 有货, 3 of 5 yields 部分有货, and 0 at price 0 yields 无货, as the reads below check.
            Assert.True(ApiFactory.service.consultReply(Token, item.itemId, 5, 12.5m));
            Assert.True(ApiFactory.service.consultReply(Token, Consult("回复部分").itemId, 3, 10m));
            Assert.True(ApiFactory.service.consultReply(Token, Consult("回复无货").itemId, 0, 0));

            // The reads query tab 2 or 3, so Single fails if a reply did not move its item out of
            // tab 1.
            var answered = Consult("回复有货", 2);
            Assert.Equal(new object[] { "有货", 12.5m }, new object[] { answered.replyResultText, answered.supplyPrice });
            Assert.Equal("部分有货", Consult("回复部分", 2).replyResultText);
            var none = Consult("回复无货", 3);
            // The expected values are boxed as object, so 0 must be an int and 0m a decimal to
            // equal the boxed supplyNum and supplyPrice.
            Assert.Equal(new object[] { "无货", 0, 0m }, new object[] { none.replyResultText, none.supplyNum, none.supplyPrice });
        }

        [Fact]
        public void ConsultReply_RefusesAnAnsweredItemOrTooMany()
        {
            standIn.Server.Command("consult 回复超量 3");
            var item = Consult("回复超量");
            // Quantity 4 exceeds the inquired 3 and is refused. Replying 3 succeeds, and repeating
            // it fails because the item no longer waits.
            Assert.False(ApiFactory.service.consultReply(Token, item.itemId, 4, 1m));
            Assert.True(ApiFactory.service.consultReply(Token, item.itemId, 3, 1m));
            Assert.False(ApiFactory.service.consultReply(Token, item.itemId, 3, 1m));
        }

        [Fact]
        public void ConsultList_PositiveFixedPriceWins()
        {
            // seeded: 立铣刀 waiting with fixedPrice 26.5, 切断刀片 无货 with fixedPrice 29.5
            Assert.Equal(26.5m, Consult("立铣刀").supplyPrice);
            // A positive fixedPrice becomes supplyPrice even on an item answered 无货, while its
            // quantity stays 0.
            var none = Consult("切断刀片");
            Assert.Equal(new object[] { 0, 29.5m }, new object[] { none.supplyNum, none.supplyPrice });
        }

        [Fact]
        public void SupplyList_TabsChooseByStatusAndSetTheTexts()
        {
            // Maps billStatus 0 to 3 to the text each row must carry. A status outside that range
            // makes the lookup throw KeyNotFoundException, which fails the test.
            var texts = new Dictionary<int, string> { { 0, "等待确认" }, { 1, "全部供应" }, { 2, "部分供应" }, { 3, "无法供应" } };
            var all = ApiFactory.service.supplyList(Token, false, 0).list;
            Assert.All(all, i => Assert.Equal(texts[i.billStatus], i.billStatusText));
            Assert.All(all, i => Assert.Equal(i.billed ? "已开单" : "未开单", i.billedText));
            Assert.All(all, i => Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d$"), i.createTime));
            // A waiting bill (status 0) shows its full totalNum as supplyNum, just as a waiting
            // inquiry shows its inquired quantity.
            Assert.All(all.Where(i => i.billStatus == 0), i => Assert.Equal(i.totalNum, i.supplyNum));
            // Supply tabs: 1 waiting, 2 fully or partly supplied, 3 unable to supply, 4 not
            // billed, 5 billed; tab 0 above lists all.
            Assert.All(ApiFactory.service.supplyList(Token, false, 1).list, i => Assert.Equal(0, i.billStatus));
            Assert.All(ApiFactory.service.supplyList(Token, false, 2).list, i => Assert.Contains(i.billStatus, new[] { 1, 2 }));
            Assert.All(ApiFactory.service.supplyList(Token, false, 4).list, i => Assert.False(i.billed));
            Assert.All(ApiFactory.service.supplyList(Token, false, 5).list, i => Assert.True(i.billed));
            Assert.All(ApiFactory.service.supplyList(Token, false, 3).list, i => Assert.Equal(3, i.billStatus));
        }

        [Fact]
        public void SupplyList_FiltersTodayAndSupplyMode()
        {
            // Order DD40001 has two supply bills. Both sides are sorted, so the check does not
            // depend on list order.
            var order = ApiFactory.service.supplyList(Token, false, 0, 1, orderId: "DD40001").list.Select(i => i.billId);
            Assert.Equal(new[] { "GY30002", "GY30003" }, order.OrderBy(i => i));
            // GY30002 is two days old: only the list of all supplies has it
            Assert.Empty(ApiFactory.service.supplyList(Token, true, 0, 1, supplyBillId: "GY30002").list);
            Assert.Single(ApiFactory.service.supplyList(Token, false, 0, 1, supplyBillId: "GY30002").list);
            // combo index 1 (现货) asks for own stock, 2 (调货) for transfer; GY30000 is own stock, GY30001 transfer
            var own = ApiFactory.service.supplyList(Token, true, 0, 1, orderId: "DD40000", supplyMode: 1).list;
            var transfer = ApiFactory.service.supplyList(Token, true, 0, 1, orderId: "DD40000", supplyMode: 2).list;
            Assert.Equal("GY30000", own.Single().billId);
            Assert.Equal("GY30001", transfer.Single().billId);
        }

        [Fact]
        public void SupplyList_Pages()
        {
            for (int n = 0; n < 11; n++)
            {
                standIn.Server.Command("supply 供应分页 1");
            }
            // This is the same 10-per-page case as in ConsultList_FiltersAndPages, on tab 1 of
            // today's bills.
            var first = ApiFactory.service.supplyList(Token, true, 1, 1, "供应分页");
            var second = ApiFactory.service.supplyList(Token, true, 1, 2, "供应分页");
            Assert.Equal(new[] { 10, 11, 2 }, new[] { first.list.Count, first.page.totalRecords, first.page.totalPages });
            Assert.Single(second.list);
        }

        [Fact]
        public void OneBill_TakenInFullOrPartNoStockAndBilled()
        {
            standIn.Server.Command("supply 单条全部 6");
            standIn.Server.Command("supply 单条部分 6");
            standIn.Server.Command("supply 单条无货 6");
            // All three bills have quantity 6. Confirming 6 gives full supply, 4 gives partial
            // supply, and 0 gives none.
            Assert.True(ApiFactory.service.supplyConfirm(Token, Bill("单条全部").billId, 6));
            Assert.True(ApiFactory.service.supplyConfirm(Token, Bill("单条部分").billId, 4));
            Assert.True(ApiFactory.service.supplyConfirm(Token, Bill("单条无货").billId, 0));
            Assert.Equal("全部供应", Bill("单条全部").billStatusText);
            // Each Bill call is a fresh query. After a partial confirm, supplyNum shows the
            // confirmed 4 instead of totalNum.
            Assert.Equal(new object[] { "部分供应", 4 }, new object[] { Bill("单条部分").billStatusText, Bill("单条部分").supplyNum });
            Assert.Equal("无法供应", Bill("单条无货").billStatusText);

            // supplyBill succeeds on the partly supplied bill, and billedText then reflects it.
            Assert.True(ApiFactory.service.supplyBill(Token, Bill("单条部分").billId));
            Assert.Equal("已开单", Bill("单条部分").billedText);
            // billed already, or never taken: refused
            Assert.False(ApiFactory.service.supplyBill(Token, Bill("单条部分").billId));
            Assert.False(ApiFactory.service.supplyBill(Token, Bill("单条无货").billId));
        }

        [Fact]
        public void OneBill_ConfirmRefusedWhenTooManyOrNotWaiting()
        {
            standIn.Server.Command("supply 单条拒绝 2");
            string billId = Bill("单条拒绝").billId;
            // Confirming 3 on a bill of quantity 2 is refused. Once 2 succeeds, the bill no longer
            // waits, so the same call is refused.
            Assert.False(ApiFactory.service.supplyConfirm(Token, billId, 3));
            Assert.True(ApiFactory.service.supplyConfirm(Token, billId, 2));
            Assert.False(ApiFactory.service.supplyConfirm(Token, billId, 2));
        }

        [Fact]
        public void ManyBills_BatchThenAll()
        {
            // Two bills share one name so that the batch holds two ids. The third bill, under
            // another name, shows that a batch confirm leaves bills outside the list waiting.
            standIn.Server.Command("supply 批量选中 3");
            standIn.Server.Command("supply 批量选中 3");
            standIn.Server.Command("supply 批量其余 3");
            var ids = ApiFactory.service.supplyList(Token, true, 1, 1, "批量选中").list.Select(i => i.billId).ToList();
            // The batch calls take the ids as one string, a JSON array of the bill ids. They are
            // read from tab 1, so only waiting bills are included.
            Assert.True(ApiFactory.service.supplyBatchConfirm(Token, JsonConvert.SerializeObject(ids)));
            Assert.All(ApiFactory.service.supplyList(Token, true, 0, 1, "批量选中").list, i => Assert.Equal("全部供应", i.billStatusText));
            Assert.Equal("等待确认", Bill("批量其余").billStatusText);
            Assert.True(ApiFactory.service.supplyBatchBilled(Token, JsonConvert.SerializeObject(ids)));
            Assert.All(ApiFactory.service.supplyList(Token, true, 0, 1, "批量选中").list, i => Assert.True(i.billed));

            // supplyAllSupply and supplyAllBilled act on every bill of the session, rows from
            // other tests included. That is why tabs 1 and 4 are read with today false and must
            // come back empty.
            Assert.True(ApiFactory.service.supplyAllSupply(Token));
            Assert.Empty(ApiFactory.service.supplyList(Token, false, 1).list);
            Assert.True(ApiFactory.service.supplyAllBilled(Token));
            Assert.Empty(ApiFactory.service.supplyList(Token, false, 4).list);
        }

        [Fact]
        public void UnknownToken_IsRefused()
        {
            // With an unknown token, the list calls return null and the action calls return false,
            // without throwing.
            Assert.Null(ApiFactory.service.todayConsult("unknown", 1));
            Assert.Null(ApiFactory.service.supplyList("unknown"));
            Assert.False(ApiFactory.service.supplyAllSupply("unknown"));
        }
    }
}
