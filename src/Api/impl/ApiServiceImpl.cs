/*
 * Calls the supplier REST endpoints through HttpRequestUtils.Instance.Post, with each method
 * packing its arguments into a string dictionary that always carries the token. A response counts
 * as success only when it is non-null and its resultCode is 2000; other codes are logged with the
 * whole serialized result, and a null response is treated as failure without logging. The two list
 * methods then turn data into a model with Resolve and add display fields (position, tab, time of
 * day, status text) to each row before returning it. The action methods only map the outcome to
 * true or false.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Tools.Union.Models;
using Tools.Union.Utitls;

namespace Tools.Union.Api.impl
{
    public class ApiServiceImpl : ApiService
    {
        /// <summary>
        /// One logger shared by all instances; it is written only when a response comes back with a
        /// code other than 2000.
        /// </summary>
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        //type 0,昨日未回复;1,今日询货
        public TodayConsultModel todayConsult(string token, int tab = 0, int pageIndex = 1, string goodsName = "", string bn = "", string brandName = "", string standard = "", string consultBillId = "")
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // tab and pageIndex are always sent, while each text filter below is added only when
            // it is non-empty, so a null or empty filter is left out of the request entirely.
            dic["tab"] = tab.ToString();
            dic["pageIndex"] = pageIndex.ToString();
            if (!string.IsNullOrEmpty(goodsName))
            {
                dic["goodsName"] = goodsName;
            }

            if (!string.IsNullOrEmpty(bn))
            {
                dic["bn"] = bn;
            }

            if (!string.IsNullOrEmpty(brandName))
            {
                dic["brandName"] = brandName;
            }

            if (!string.IsNullOrEmpty(standard))
            {
                dic["standard"] = standard;
            }

            if (!string.IsNullOrEmpty(consultBillId))
            {
                dic["consultBillId"] = consultBillId;
            }

            dic["token"] = token;
            // Post yields an ApiResult whose data is still untyped; Resolve below turns it into a
            // TodayConsultModel.
            ApiResult result = HttpRequestUtils.Instance.Post("/rest/api/consult.todayConsult", dic);
            if (result != null)
            {
                // 2000 is the only code treated as success; any other code goes to the log branch
                // and the method returns null.
                if (result.resultCode == 2000)
                {
                    TodayConsultModel todayConsultModel = HttpRequestUtils.Instance.Resolve<TodayConsultModel>(result.data);
                    // A null model, or a model with a null list, is returned without row
                    // decoration, so callers must handle a null list.
                    if (todayConsultModel != null && todayConsultModel.list != null)
                    {
                        todayConsultModel.list.ForEach(item =>
                        {
                            // Each row records the tab it was fetched for (0 or 1, as the
                            // interface describes).
                            item.tabIndex = tab;
                            // IndexOf matches by reference because Item does not override Equals,
                            // so index is the row's zero-based position; the third row gets 2.
                            item.index = todayConsultModel.list.IndexOf(item);
                            // supplyNum starts out equal to the quantity asked for; a replyResult
                            // of 3 below sets it back to 0.
                            item.supplyNum = item.consultNum;
                            // createTime is cut down to its time of day, so a full timestamp
                            // becomes e.g. "14:05:09"; a null or unreadable value throws from
                            // DateTime.Parse and aborts the whole call.
                            item.createTime = DateTime.Parse(item.createTime).ToString("HH:mm:ss");
                            // A null replyResult leaves replyResultText unset, and so does any
                            // value outside 0–4, because the switch has no default.
                            if (item.replyResult != null)
                            {
                                switch (item.replyResult)
                                {
                                    case 0:
                                        item.replyResultText = "待回复";
                                        break;

                                    case 1:
                                        item.replyResultText = "回复超时";
                                        break;

                                    case 2:
                                        item.replyResultText = "有货";
                                        break;

                                    // Besides setting the label, result 3 zeroes the quantity and
                                    // the price; the fixedPrice check below still runs afterwards
                                    // and can put a price back.
                                    case 3:
                                        item.replyResultText = "无货";
                                        item.supplyNum = 0;
                                        item.supplyPrice = 0;
                                        break;

                                    case 4:
                                        item.replyResultText = "部分有货";
                                        break;
                                }
                            }

                            // This runs after the switch, so a positive fixedPrice replaces the
                            // server's supplyPrice even for result 3; a fixedPrice that is null, 0
                            // or negative keeps supplyPrice as sent.
                            if (item.fixedPrice != null)
                            {
                                if (item.fixedPrice.Value > 0)
                                {
                                    item.supplyPrice = item.fixedPrice;
                                }
                            }
                        });
                    }

                    return todayConsultModel;
                }
                else
                {
                    // The full ApiResult, including resultMsg, is serialized into the log line,
                    // which is tagged with the endpoint path.
                    log.Error(string.Format("[/rest/api/consult.todayConsult]result=>{0}", JsonConvert.SerializeObject(result)));
                }
            }
            // Reached for a null response or a non-2000 code; callers cannot tell these two cases
            // apart.
            return null;
        }

        /**
         *回复询货
         */
        public bool consultReply(string token, int itemId, int num, decimal supplyPrice)
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["token"] = token;
            dic["itemId"] = itemId.ToString();
            dic["num"] = num.ToString();
            // decimal.ToString uses the current culture, so the decimal separator that is sent
            // follows the machine's locale.
            dic["supplyPrice"] = supplyPrice.ToString();
            ApiResult result = HttpRequestUtils.Instance.Post("/rest/api/consult.reply", dic);
            // Returns true only for code 2000; any other code is logged and returns false, and a
            // null response returns false without logging.
            if (result != null)
            {
                if (result.resultCode == 2000)
                {
                    return true;
                }
                else
                {
                    log.Error(string.Format("[/rest/api/consult.reply]result=>{0}", JsonConvert.SerializeObject(result)));
                    return false;
                }
            }
            return false;
        }

        /**
         * 供货单列表 type 0,昨日未处理;1,今日供货
         */
        public SupplyListModel supplyList(string token, bool today = true, int tab = 0, int pageIndex = 1, string goodsName = "", string brandName = "", string standard = "", string supplyBillId = "", string orderId = "", int supplyMode = 0)
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Builds the request the same way as todayConsult, but sends supplyBillId, orderId and
            // supplyMode in place of bn and consultBillId.
            dic["tab"] = tab.ToString();
            dic["pageIndex"] = pageIndex.ToString();
            if (!string.IsNullOrEmpty(goodsName))
            {
                dic["goodsName"] = goodsName;
            }

            if (!string.IsNullOrEmpty(brandName))
            {
                dic["brandName"] = brandName;
            }

            if (!string.IsNullOrEmpty(standard))
            {
                dic["standard"] = standard;
            }

            if (!string.IsNullOrEmpty(supplyBillId))
            {
                dic["supplyBillId"] = supplyBillId;
            }

            if (!string.IsNullOrEmpty(orderId))
            {
                dic["orderId"] = orderId;
            }

            // supplyMode is shifted down by one for the server: 1 is sent as "0", and 2 or any
            // larger value as "1". A value of 0 or below leaves the filter out.
            if (supplyMode > 0)
            {
                //0自供 1物流
                dic["supplyMode"] = supplyMode == 1 ? "0" : "1";
            }

            dic["token"] = token;

            // today chooses the path suffix, with true posting to supply.list/1 and false to
            // supply.list/0; both receive the same dictionary.
            ApiResult result = today ? HttpRequestUtils.Instance.Post("/rest/api/supply.list/1", dic) : HttpRequestUtils.Instance.Post("/rest/api/supply.list/0", dic);
            if (result != null)
            {
                if (result.resultCode == 2000)
                {
                    SupplyListModel supplyListModel = HttpRequestUtils.Instance.Resolve<SupplyListModel>(result.data);
                    if (supplyListModel != null && supplyListModel.list != null)
                    {
                        supplyListModel.list.ForEach(item =>
                        {
                            item.tabIndex = tab;
                            // The row's position in the list, found by reference in the same way
                            // as in todayConsult.
                            item.index = supplyListModel.list.IndexOf(item);
                            // billedText is set for every row before the switch, so rows of every
                            // status get it, not only statuses 1 and 2.
                            item.billedText = item.billed ? "已开单" : "未开单";
                            // Reduced to HH:mm:ss, as in todayConsult; a null or unreadable value
                            // throws.
                            item.createTime = DateTime.Parse(item.createTime).ToString("HH:mm:ss");
                            // Each billStatus code from 0 to 6 gets its own label, and any other
                            // code shows "--".
                            switch (item.billStatus)
                            {
                                // Only a row still waiting for confirmation has supplyNum preset
                                // to the full totalNum; all other rows keep the server's value.
                                case 0:
                                    item.billStatusText = "等待确认";
                                    item.supplyNum = item.totalNum;
                                    break;

                                case 1:
                                    item.billStatusText = "全部供应";
                                    item.billedText = item.billed ? "已开单" : "未开单";
                                    break;

                                case 2:
                                    item.billStatusText = "部分供应";
                                    item.billedText = item.billed ? "已开单" : "未开单";
                                    break;

                                case 3:
                                    item.billStatusText = "无法供应";
                                    break;

                                case 4:
                                    item.billStatusText = "供应异常";
                                    break;

                                case 5:
                                    item.billStatusText = "取货异常";
                                    break;

                                case 6:
                                    item.billStatusText = "放弃供应";
                                    break;

                                default:
                                    item.billStatusText = "--";
                                    break;
                            }
                        });
                    }

                    return supplyListModel;
                }
                else
                {
                    // The log entry is tagged supply.list without the /0 or /1 suffix, so it does
                    // not show which of the two paths failed.
                    log.Error(string.Format("[/rest/api/supply.list]result=>{0}", JsonConvert.SerializeObject(result)));
                }
            }
            // Reached for a null response or a non-2000 code, just as in todayConsult.
            return null;
        }

        /**
         *供货 单条
         */
        public bool supplyConfirm(string token, string billId, int num)
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Calling ToString on a string returns the same string, so a null billId throws
            // NullReferenceException here before any request is sent.
            dic["billId"] = billId.ToString();
            dic["num"] = num.ToString();
            dic["token"] = token;
            ApiResult result = HttpRequestUtils.Instance.Post("/rest/api/supply.confirm", dic);
            if (result != null)
            {
                if (result.resultCode == 2000)
                {
                    return true;
                }
                else
                {
                    log.Error(string.Format("[/rest/api/supply.confirm]result=>{0}", JsonConvert.SerializeObject(result)));
                    return false;
                }
            }
            return false;
        }

        /**
         *批量供货
         */
        public bool supplyBatchConfirm(string token, string billIdListJson)
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The JSON is passed through unchanged as a single form value; this method neither
            // builds nor checks it, and a null value throws before posting.
            dic["billIdListJson"] = billIdListJson.ToString();
            dic["token"] = token;
            ApiResult result = HttpRequestUtils.Instance.Post("/rest/api/supply.batchSupply", dic);
            if (result != null)
            {
                if (result.resultCode == 2000)
                {
                    return true;
                }
                else
                {
                    log.Error(string.Format("[/rest/api/supply.batchSupply]result=>{0}", JsonConvert.SerializeObject(result)));
                    return false;
                }
            }
            return false;
        }

        /**
         *批量已开单
         */
        public bool supplyBatchBilled(string token, string billIdListJson)
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["billIdListJson"] = billIdListJson.ToString();
            dic["token"] = token;
            // Same flow as supplyBatchConfirm, but posting to supply.batchBilled.
            ApiResult result = HttpRequestUtils.Instance.Post("/rest/api/supply.batchBilled", dic);
            if (result != null)
            {
                if (result.resultCode == 2000)
                {
                    return true;
                }
                else
                {
                    log.Error(string.Format("[/rest/api/supply.batchBilled]result=>{0}", JsonConvert.SerializeObject(result)));
                    return false;
                }
            }
            return false;
        }

        /**
         *所有供货
         */
        public bool supplyAllSupply(string token)
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Only the token is sent, so no selection of bills is passed from this side.
            dic["token"] = token;
            ApiResult result = HttpRequestUtils.Instance.Post("/rest/api/supply.allSupply", dic);
            if (result != null)
            {
                if (result.resultCode == 2000)
                {
                    return true;
                }
                else
                {
                    log.Error(string.Format("[/rest/api/supply.allSupply]result=>{0}", JsonConvert.SerializeObject(result)));
                    return false;
                }
            }
            return false;
        }

        /**
         *所有已开单
         */
        public bool supplyAllBilled(string token)
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The same token-only request as supplyAllSupply, sent to supply.allBilled.
            dic["token"] = token;
            ApiResult result = HttpRequestUtils.Instance.Post("/rest/api/supply.allBilled", dic);
            if (result != null)
            {
                if (result.resultCode == 2000)
                {
                    return true;
                }
                else
                {
                    log.Error(string.Format("[/rest/api/supply.allBilled]result=>{0}", JsonConvert.SerializeObject(result)));
                    return false;
                }
            }
            return false;
        }

        /**
         *已开单
         */
        public bool supplyBill(string token, string billId)
        {
            //字典转key=value
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Sends a single bill id; a null id throws at ToString before the request is made.
            dic["billId"] = billId.ToString();
            dic["token"] = token;
            ApiResult result = HttpRequestUtils.Instance.Post("/rest/api/supply.bill", dic);
            if (result != null)
            {
                if (result.resultCode == 2000)
                {
                    return true;
                }
                else
                {
                    log.Error(string.Format("[/rest/api/supply.bill]result=>{0}", JsonConvert.SerializeObject(result)));
                    return false;
                }
            }
            return false;
        }
    }
}
