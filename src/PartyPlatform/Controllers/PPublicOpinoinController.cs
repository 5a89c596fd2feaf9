/*
 * Serves public-opinion records to a jqGrid page as JSON, delegating all storage to
 * _IPPublicOpinoinBll: three grid list actions, a dropdown list, a single-record form loader, a
 * save action and a comma-separated bulk delete. The first two grid actions either fetch one
 * record by id or run a keyword query that fills jqgridparam's paging totals through ref. Each
 * entity is then flattened into a positional cell array, with the creator's user name looked up
 * through _ITUserBll. Responses are strings from JsonHelper.ToJson or JsonMessage.ToString
 * returned through Content, and save and delete report their outcome through Code "1" or "-1"
 * rather than an HTTP status.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;
using System.Collections;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class PPublicOpinoinController : PublicController
    {
        #region Bll注入设置

        /// <summary>
        /// Assigned from outside the controller; every action uses it without a null check.
        /// </summary>
        public IPPublicOpinoinBll _IPPublicOpinoinBll { get; set; }

        #endregion

        private static string UrlLink(string url)
        {
            string text = HttpUtility.HtmlEncode(url) ?? "";
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return "<a target='_blank' href=\"" + text + "\">" + text + "</a>";
            }
            return text;
        }

        /// <summary>
        /// Grid列表分页JSON数据
        /// </summary>        
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pPublicOpinoinOID)
        {
            // The stopwatch starts before the query, and costtime is read in the initializer
            // before rows is built, so it measures the fetch but not the per-row user lookups.
            Stopwatch watch = CommonHelper.TimerStart();

            IList<PPublicOpinoin> queryData = new List<PPublicOpinoin>();
            // An empty id triggers the paged keyword search, which updates jqgridparam's totals.
            // With an id, jqgridparam is returned exactly as received, and a malformed id makes
            // Guid.Parse throw a FormatException that this action does not catch.
            if (string.IsNullOrEmpty(pPublicOpinoinOID))
            {
                queryData = _IPPublicOpinoinBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            else
            {
                queryData = _IPPublicOpinoinBll.FindListById(Guid.Parse(pPublicOpinoinOID));
            }
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in queryData
                        select new
                        {
                            // Positions in this array are the grid's columns, so inserting or
                            // reordering an entry shifts every column after it. Index 0 is the
                            // creator's name, which costs one user lookup per row and is "" for
                            // Guid.Empty. The raw creator id appears again later in the array.
                            cell = new object[] {                                          
                            entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                                            entity.PPublicOpinoinOID,
                                            entity.Title,
                                            entity.OpinoinContent,
                                            entity.PublicDate,
                                            entity.Author,
                                            entity.CrawlingTime==null?"":entity.CrawlingTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                            UrlLink(entity.URL),
                                            entity.PV,
                                            entity.GoodHit1,
                                            entity.BadHit1,
                                            entity.Sys_Creater,                                            
                                            entity.Backup1,
                                            entity.Backup2,
                                            entity.Backup3,
                                            entity.Backup4,
                                            entity.Backup5
                            }
                        }).ToArray()
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Grid列表分页JSON数据
        /// </summary>        
        public ActionResult ListJsonBySearch(JqGridParam jqgridparam, string keywords, string pPublicOpinoinOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();

            IList<PPublicOpinoin> queryData = new List<PPublicOpinoin>();
            // Same id-or-keyword selection as ListJsonForGrid.
            if (string.IsNullOrEmpty(pPublicOpinoinOID))
            {
                queryData = _IPPublicOpinoinBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            else
            {
                queryData = _IPPublicOpinoinBll.FindListById(Guid.Parse(pPublicOpinoinOID));
            }
            // Highlighting is turned on by any non-empty keyword string.
            bool highlight = !string.IsNullOrEmpty(keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in queryData
                        select new
                        {
                            // Title and content are HTML-encoded first, then the encoded keyword
                            // is wrapped in a red span using an ordinal, case-sensitive Replace.
                            // For example, keywords "a<b" and title "x a<b" become "x a&lt;b", and
                            // "a&lt;b" is then wrapped. With highlighting on, a null field becomes
                            // "". With highlighting off, it stays null.
                            cell = new object[] {                                          
                            entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                                            entity.PPublicOpinoinOID,
                                            highlight ? (HttpUtility.HtmlEncode(entity.Title) ?? "").Replace(HttpUtility.HtmlEncode(keywords), "<span style='color:#FF0012'>" + HttpUtility.HtmlEncode(keywords) + "</span>") : HttpUtility.HtmlEncode(entity.Title),
                                            highlight ? (HttpUtility.HtmlEncode(entity.OpinoinContent) ?? "").Replace(HttpUtility.HtmlEncode(keywords),"<span style='color:#FF0012'>"+HttpUtility.HtmlEncode(keywords)+"</span>") : HttpUtility.HtmlEncode(entity.OpinoinContent),
                                            entity.PublicDate,
                                            entity.Author,
                                            entity.CrawlingTime==null?"":entity.CrawlingTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                            UrlLink(entity.URL),
                                            entity.PV,
                                            entity.GoodHit1,
                                            entity.BadHit1,
                                            entity.Sys_Creater,                                            
                                            entity.Backup1,
                                            entity.Backup2,
                                            entity.Backup3,
                                            entity.Backup4,
                                            entity.Backup5
                            }
                        }).ToArray()
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// 填报页面列表分页JSON数据
        /// </summary>        
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pPublicOpinoinOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            // Always uses FindSelfUnstartInfo, which fills jqgridparam's totals through ref.
            IList<PPublicOpinoin> queryData = _IPPublicOpinoinBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in queryData
                        select new
                        {
                            // The column order matches the other grids, but Title and
                            // OpinoinContent are not encoded here, and the URL is sent as stored
                            // without going through UrlLink.
                            cell = new object[] {                                          
                            entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                                            entity.PPublicOpinoinOID,
                                            entity.Title,
                                            entity.OpinoinContent,
                                            entity.PublicDate,
                                            entity.Author,
                                            entity.CrawlingTime==null?"":entity.CrawlingTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                            entity.URL,
                                            entity.PV,
                                            entity.GoodHit1,
                                            entity.BadHit1,                                            
                                            entity.Sys_Creater,
                                            entity.Backup1,
                                            entity.Backup2,
                                            entity.Backup3,
                                            entity.Backup4,
                                            entity.Backup5
                            }
                        }).ToArray()
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 下拉框数据
        /// </summary>        
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PPublicOpinoinOID)
        {
            IList<PPublicOpinoin> queryData = new List<PPublicOpinoin>();
            // Here the id goes to FindListById as a string, not parsed to a Guid.
            if (PPublicOpinoinOID != null && PPublicOpinoinOID != "")
                queryData = _IPPublicOpinoinBll.FindListById(PPublicOpinoinOID);
            else
                queryData = _IPPublicOpinoinBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each option uses the record key for both id and title, and the record title for both
            // text and value. The query is deferred and only enumerated when it is serialized.
            var jsonData = (from entity in queryData
                            select new
                            {
                                id = entity.PPublicOpinoinOID,
                                text = entity.Title,
                                title = entity.PPublicOpinoinOID,
                                value = entity.Title
                            });
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 获取实体JSON
        /// </summary>        
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty KeyValue produces a blank entity, so the form opens with defaults for a new
            // record.
            PPublicOpinoin entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPPublicOpinoinBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PPublicOpinoin();
            }
            // A blank entity is given a new Guid on every call, and its CrawlingTime defaults to
            // DateTime.Now in the culture's default format rather than the yyyy-MM-dd HH:mm:ss
            // used for stored values. Null strings become "" and null counters become 0.
            var jsonData = new
            {
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PPublicOpinoinOID = entity.PPublicOpinoinOID == Guid.Empty ? Guid.NewGuid() : entity.PPublicOpinoinOID,
                Title = entity.Title == null ? "" : entity.Title,
                OpinoinContent = entity.OpinoinContent == null ? "" : entity.OpinoinContent,
                PublicDate = entity.PublicDate == null ? "" : entity.PublicDate,
                Author = entity.Author == null ? "" : entity.Author,
                CrawlingTime = entity.CrawlingTime == null ? DateTime.Now.ToString() : entity.CrawlingTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                URL = entity.URL == null ? "" : entity.URL,
                PV = entity.PV == null ? 0 : entity.PV,
                GoodHit1 = entity.GoodHit1 == null ? 0 : entity.GoodHit1,
                BadHit1 = entity.BadHit1 == null ? 0 : entity.BadHit1,
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty,                
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5
            };
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }

        /// <summary>
        /// 保存实体数据
        /// </summary>        
        /// <param name="KeyValue">来源主键</param>
        /// <param name="formT">实体数据</param>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PPublicOpinoin formT)
        {
            try
            {
                PPublicOpinoin entity = new PPublicOpinoin();
                // An empty KeyValue reports an add, and anything else reports an edit.
                string result = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // An edit loads the stored record so that fields not copied below keep their
                    // values, while a new record gets its key here.
                    entity = _IPPublicOpinoinBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PPublicOpinoinOID = Guid.NewGuid();
                }
                entity.Title = formT.Title;
                entity.OpinoinContent = formT.OpinoinContent;
                entity.PublicDate = formT.PublicDate;
                entity.Author = formT.Author;
                entity.CrawlingTime = formT.CrawlingTime;
                entity.URL = formT.URL;
                entity.PV = formT.PV;
                entity.GoodHit1 = formT.GoodHit1;
                entity.BadHit1 = formT.BadHit1;
                // The creator is overwritten with the current user on every save, including edits,
                // no matter what the form sent.
                entity.Sys_Creater = CurrentUserId;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                _IPPublicOpinoinBll.SaveOrUpdate(entity);
                JsonMessage msg = new JsonMessage();
                msg.Success = true;
                msg.Code = "1";
                msg.Message = result;
                return Content(msg.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed KeyValue, is reported as Code "-1" with the
                // exception text appended.
                JsonMessage msg = new JsonMessage();
                msg.Success = false;
                msg.Code = "-1";
                msg.Message = "操作失败：" + ex.Message;
                return Content(msg.ToString());
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">主键，以逗号分开</param>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool result = true;
                string message = "删除失败。";
                // A trailing comma or an empty segment such as "a,,b" yields "", which Guid.Parse
                // rejects. A null KeyValues throws. Both cases end in the catch block.
                string[] id = KeyValues.Split(',');
                foreach (string OID in id)
                {                    
                    message = "有被引用的地方，不能删除。";
                }
                if (result)
                {
                    // Records are deleted one at a time in list order. If a later id fails, this
                    // method does not undo the earlier deletions, even though the response reports
                    // failure.
                    foreach (string OID in id)
                    {
                        _IPPublicOpinoinBll.Delete(Guid.Parse(OID));
                    }
                    message = "删除成功。";
                }
                JsonMessage msg = new JsonMessage();
                msg.Success = true;
                msg.Code = "1";
                msg.Message = message;
                return Content(msg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage msg = new JsonMessage();
                msg.Success = false;
                msg.Code = "-1";
                msg.Message = "操作失败：" + ex.Message;
                return Content(msg.ToString());
            }
        }
    }
}
