/*
 * An ASP.NET MVC controller that returns JSON for appraisal items, which nest through ParentId and
 * may point to one PAppraisal record through PAppraisal_FK. The two grid actions page through the
 * business layer, which fills the paging totals in the JqGridParam it is given by ref, and they
 * turn each entity into a flat row. The form actions load or create one entity, and the delete
 * action refuses the whole batch if any id is still referenced. TreeJson and TreeGridListJson
 * build hierarchies from flat lists. TreeGridJson numbers rows with the instance fields lft and
 * rgt, which nothing in the shown code resets between calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using ZalraRen.Service;
using ZalraRen.Utility;
using ZalraRen.Data;
using System.Web.Mvc;
using System.Text;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 民主评议条目控制器
    /// </summary>
    public class PAppraisalItemController : PublicController
    {
        #region 依赖注入

        /// <summary>
        /// 民主评议条目业务逻辑接口
        /// </summary>
        public IPAppraisalItemBll _IPAppraisalItemBll { get; set; }

        /// <summary>
        /// 民主评议业务逻辑接口
        /// </summary>
        public IPAppraisalBll _IPAppraisalBll { get; set; }
        
        #endregion

        #region 控制器基础方法
        /// <summary>
        /// 获取分页列表数据
        /// </summary>
        /// <param name="jqgridparam">引入ZalraRen.Utility中的JqGridParam，jqgrid数据</param>
        /// <param name="keywords">查询条件</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PAppraisal_FK,string pAppraislItemOID)
        {
            // The stopwatch starts before the query, so costtime covers the lookup and the
            // projection.
            Stopwatch sw = CommonHelper.TimerStart();

            // The grid may ask to sort by the display column "PAppraisal_FKName", which is not a
            // stored property. It is rewritten to the association path so the query layer sorts by
            // the linked record's Title. The null check handles requests that send no sort column.
            if (jqgridparam.sidx != null
                && jqgridparam.sidx.Trim() == "PAppraisal_FKName")
            {
                jqgridparam.sidx = "PAppraisal_FK.Title";
            }

            //查找结果集
            IList<PAppraisalItem> list = _IPAppraisalItemBll.FindListByForeignKeys(ref jqgridparam, keywords, PAppraisal_FK);
            //转换输出类型
            var q = from entity in list
                    select new
                    {
                        // A creator that is not Guid.Empty costs one user lookup per row. A page
                        // of 20 rows with creators set makes 20 extra calls. An empty creator
                        // gives "".
                        Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                        ,
                        PAppraislItemOID = entity.PAppraislItemOID
                        ,
                        Title = entity.Title
                        ,
                        Status = entity.Status
                        ,
                        IDN = entity.IDN
                        ,
                        StartFlowFlag = entity.StartFlowFlag
                        ,
                        IsFlowEnd = entity.IsFlowEnd
                        ,
                        Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""
                        ,
                        Sys_Creater = entity.Sys_Creater
                        ,
                        EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""
                        ,
                        EditUserId = entity.EditUserId
                        ,
                        IsTemp = entity.IsTemp
                        ,
                        IsChecked = entity.IsChecked
                        ,
                        IsValid = entity.IsValid
                        ,
                        DelFlag = entity.DelFlag
                        ,
                        OrderNo = entity.OrderNo
                        ,
                        Backup1 = entity.Backup1
                        ,
                        Backup2 = entity.Backup2
                        ,
                        Backup3 = entity.Backup3
                        ,
                        Backup4 = entity.Backup4
                        ,
                        Backup5 = entity.Backup5
                        ,
                        ParentId = entity.ParentId
                        ,
                        Enabel = entity.Enabel
                        ,
                        PAppraisal_FK = entity.PAppraisal_FK != null ? entity.PAppraisal_FK.PAppraisalOID : Guid.Empty
                        ,
                        PAppraisal_FKTitle = entity.PAppraisal_FK != null ? entity.PAppraisal_FK.Title : ""
                    };

            //输出格式Json
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = q
            };
            // total, page and records are read after the query because FindListByForeignKeys
            // writes them into jqgridparam through ref.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取分页列表数据
        /// </summary>
        /// <param name="jqgridparam">引入ZalraRen.Utility中的JqGridParam，jqgrid数据</param>
        /// <param name="keywords">查询条件</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string PAppraisal_FK, string pAppraislItemOID)
        {
            // The row shape matches ListJsonForGrid, but the rows come from FindSelfUnstartInfo,
            // and only jqgridparam and keywords are passed to it.
            Stopwatch sw = CommonHelper.TimerStart();

            //查找结果集
            IList<PAppraisalItem> list = _IPAppraisalItemBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            //转换输出类型
            var q = from entity in list
                    select new
                    {
                        // The same per-row user lookup as the other grid, giving "" when
                        // Sys_Creater is Guid.Empty.
                        Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                        ,
                        PAppraislItemOID = entity.PAppraislItemOID
                        ,
                        Title = entity.Title
                        ,
                        Status = entity.Status
                        ,
                        IDN = entity.IDN
                        ,
                        StartFlowFlag = entity.StartFlowFlag
                        ,
                        IsFlowEnd = entity.IsFlowEnd
                        ,
                        Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""
                        ,
                        Sys_Creater = entity.Sys_Creater
                        ,
                        EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""
                        ,
                        EditUserId = entity.EditUserId
                        ,
                        IsTemp = entity.IsTemp
                        ,
                        IsChecked = entity.IsChecked
                        ,
                        IsValid = entity.IsValid
                        ,
                        DelFlag = entity.DelFlag
                        ,
                        OrderNo = entity.OrderNo
                        ,
                        Backup1 = entity.Backup1
                        ,
                        Backup2 = entity.Backup2
                        ,
                        Backup3 = entity.Backup3
                        ,
                        Backup4 = entity.Backup4
                        ,
                        Backup5 = entity.Backup5
                        ,
                        ParentId = entity.ParentId
                        ,
                        Enabel = entity.Enabel
                        ,
                        PAppraisal_FK = entity.PAppraisal_FK != null ? entity.PAppraisal_FK.PAppraisalOID : Guid.Empty
                        ,
                        PAppraisal_FKTitle = entity.PAppraisal_FK != null ? entity.PAppraisal_FK.Title : ""
                    };

            //输出格式Json
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = q
            };
            // The paging numbers again come from the ref-updated jqgridparam.
            return Content(JsonHelper.ToJson(JsonData));
        }


        /// <summary>
        /// 获取数据列表，用于前台Ddl绑定
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PAppraisal_FK, string PAppraislItemOID)
        {
            // The empty list is replaced on both branches below; it only gives the variable a
            // value before the choice.
            IList<PAppraisalItem> list = new List<PAppraisalItem>();
            // A non-empty item id wins over every filter and loads that item alone. Passing
            // PAppraislItemOID="" or null falls through to the keyword and PAppraisal_FK search,
            // which also fills paging data into jqgridparam.
            if (PAppraislItemOID != null && PAppraislItemOID != "")
                list = _IPAppraisalItemBll.FindListById(PAppraislItemOID);
            else
                list = _IPAppraisalItemBll.FindListByForeignKeys(ref jqgridparam, keywords, PAppraisal_FK);

            var q = from entity in list
                    select new
                    {
                        // Both id and value carry the item key, and both text and innertext carry
                        // the title, so a dropdown binding on either field name works.
                        id = entity.PAppraislItemOID,//ID
                        text = entity.Title,//显示文本
                        value = entity.PAppraislItemOID,//值
                        innertext = entity.Title//内部文本，可不需要
                    };


            //转换成简单的json数据
            return Content(JsonHelper.ToJson(q));

        }

        /// <summary>
        /// 获取单条实体
        /// </summary>
        /// <param name="KeyValue">实体Id</param>
        /// <returns>JSON数据</returns>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // With no KeyValue, a blank entity is serialized so the form opens with defaults. A
            // KeyValue that is not a Guid makes Guid.Parse throw; this action does not catch that.
            PAppraisalItem entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                //编辑
                entity = _IPAppraisalItemBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                //新增
                entity = new PAppraisalItem();
            }
            // Null fields are replaced with defaults so the form never gets nulls. Empty strings
            // replace null text. Nullable flags default to true. OrderNo defaults to 0. IDN falls
            // back to the logged-in user's IDN. Missing timestamps become DateTime.Now.ToString(),
            // which uses the current culture's format, while stored times use the invariant
            // "yyyy-MM-dd HH:mm:ss". PAppraisal_FK is passed as the whole related object, and its
            // title is copied out separately.
            var JsonData = new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                ,
                PAppraislItemOID = entity.PAppraislItemOID != Guid.Empty ? entity.PAppraislItemOID : Guid.Empty
                ,
                Title = entity.Title == null ? "" : entity.Title
                ,
                PAppraisal_FK = entity.PAppraisal_FK == null ? null : entity.PAppraisal_FK
                ,
                Status = entity.Status == null ? "" : entity.Status
                ,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN
                ,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag
                ,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd
                ,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)
                ,
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty
                ,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)
                ,
                EditUserId = entity.EditUserId != Guid.Empty ? entity.EditUserId : Guid.Empty
                ,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp
                ,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked
                ,
                IsValid = entity.IsValid == null ? true : entity.IsValid
                ,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag
                ,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo
                ,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1
                ,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2
                ,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3
                ,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4
                ,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5
                ,
                ParentId = entity.ParentId != Guid.Empty ? entity.ParentId : Guid.Empty
                ,
                Enabel = entity.Enabel == null ? true : entity.Enabel
                ,
                PAppraisal_FKTitle = entity.PAppraisal_FK != null ? entity.PAppraisal_FK.Title : ""
            };
            // The anonymous object is serialized by JsonHelper and returned as plain content
            // rather than a JsonResult.
            string jsonResult = JsonHelper.ToJson(JsonData);
            return Content(jsonResult);
        }

        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">实体</param>
        /// <returns>返回新增或修改结果Json=1成功，=-1失败</returns>
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue, PAppraisalItem formT, string PAppraisal_FK, string ParentId)
        {
            // Every failure, including a bad Guid, a failed lookup or a save error, is caught
            // below and reported as Code "-1" with the exception message.
            try
            {
                // This fresh instance is kept for inserts. For edits it is replaced by the stored
                // entity, so the fields not set below keep their saved values.
                PAppraisalItem pAppraisalItemEntity = new PAppraisalItem();
                // The success text is chosen up front from KeyValue alone, using the same test as
                // the edit/insert branch.
                string sendMessage = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                //判断是编辑还是新增
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    //修改
                    pAppraisalItemEntity = _IPAppraisalItemBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // An explicit ParentId request value takes precedence over the model-bound
                    // formT.ParentId. For example, ParentId="" falls back to whatever the form
                    // binder put in formT.
                    if (!string.IsNullOrEmpty(ParentId))
                    {
                        pAppraisalItemEntity.ParentId = Guid.Parse(ParentId);
                    }
                    else
                    {
                        pAppraisalItemEntity.ParentId = formT.ParentId;
                    }

                    // New items get their key in the controller before saving, so the key is known
                    // before SaveOrUpdate runs.
                    pAppraisalItemEntity.PAppraislItemOID = Guid.NewGuid();

                    // Enabel is set to true only on insert; edits leave the stored value alone.
                    pAppraisalItemEntity.Enabel = true;
                }

                // These assignments run on both paths. On every save, an edit overwrites the owner
                // IDN with the current user's and resets both flow flags to false.
                pAppraisalItemEntity.Title = formT.Title;
                pAppraisalItemEntity.Status = formT.Status;
                pAppraisalItemEntity.IDN = CurrentLoginUser.IDN;
                pAppraisalItemEntity.StartFlowFlag = false;
                pAppraisalItemEntity.IsFlowEnd = false;
                // Creation time and creator are stamped only for new items, so edits keep the
                // original creation record.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    pAppraisalItemEntity.Sys_CreateTime =  DateTime.Now;
                    pAppraisalItemEntity.Sys_Creater = CurrentUserId;
                }

                // A blank PAppraisal_FK clears the association rather than leaving the old one in
                // place.
                if (!MyExtensions.IsNullOrEmpty(PAppraisal_FK))
                {
                    pAppraisalItemEntity.PAppraisal_FK = _IPAppraisalBll.LoadFromId(PAppraisal_FK);
                }
                else
                    pAppraisalItemEntity.PAppraisal_FK = null;
                // SaveOrUpdate handles both the insert and the edit path.
                _IPAppraisalItemBll.SaveOrUpdate(pAppraisalItemEntity);
                JsonMessage datajson = new JsonMessage();
                // Code "1" marks success, as the method's summary comment gives.
                datajson.Success = true;
                datajson.Code = "1";
                datajson.Message = sendMessage;
                return Content(datajson.ToString());
            }
            catch (Exception e)
            {
                // Success=false with Code "-1" separates exceptions from the refused-delete and
                // success outcomes used elsewhere.
                JsonMessage datajson = new JsonMessage();
                datajson.Success = false;
                datajson.Code = "-1";
                datajson.Message = "操作失败：" + e.Message;
                return Content(datajson.ToString());
            }

        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">实体id集合</param>
        /// <returns>返回删除结果</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues makes Split throw, which the catch below reports as "-1".
            try
            {
                // One flag covers the whole batch, so a single blocked id stops every deletion.
                bool canDelete = true;
                string sendMessage = "删除失败。";
                string[] idArr = KeyValues.Split(',');

                // Two separate paging objects are reused across all loop passes, because both
                // lookups take them by ref and may write into them.
                JqGridParam jqGridParam = new JqGridParam();
                JqGridParam jqGridParamOne = new JqGridParam();

                // Every id is checked before any is deleted. For a single id, the linked-record
                // check runs first and the child check second, so an id with both problems reports
                // the child message. Across ids, the last blocked id's message wins. For example,
                // with "A,B" where A has children and B is linked, the reply gives B's
                // linked-record message.
                foreach (var s in idArr)
                {
                    IList<  PAppraisal  >  pAppraisalList
                         =  _IPAppraisalBll.FindListByFKPAppraisalItem_FKKeys(ref jqGridParam, s);
                    // Any PAppraisal row that refers to this item blocks the delete.
                    if (pAppraisalList.Count > 0)
                    {
                        sendMessage = "评议内容已经和民主评议相关联，不能进行删除操作。";
                        canDelete = false;
                        
                    }
                    // These three arrays build a single filter, ParentId = s, which finds the
                    // item's direct children.
                    string[] hqlArray = {"ParentId"};
                    string[] valueArray = { s };
                    string[] proLogArray = {"="};

                   IList<PAppraisalItem> PAppraisal_ChildItemList 
                        = _IPAppraisalItemBll.FindListByPropertyHql(ref jqGridParamOne
                       , hqlArray
                       , valueArray,
                       proLogArray);
                    // A direct child blocks the delete. Only one level is checked, which is enough
                    // because a grandchild implies a child.
                    if (PAppraisal_ChildItemList.Count > 0)
                    {
                        sendMessage = "评议内容存在子条目，不能进行删除操作";
                        canDelete = false;
                    }

                }
                //删除
                if (canDelete)
                {
                    // Deletes run one at a time. An exception partway through, such as a non-Guid
                    // id, returns "-1" after the earlier ids have already been deleted.
                    foreach (var s in idArr)
                    {
                        _IPAppraisalItemBll.Delete(Guid.Parse(s));
                    }
                    sendMessage = "删除成功。";

                    JsonMessage datajson = new JsonMessage();
                    datajson.Success = true;
                    datajson.Code = "1";
                    datajson.Message = sendMessage;
                    return Content(datajson.ToString());
                }
                else
                {
                    // A refused delete still reports Success=true but uses Code "-2", so callers
                    // must check Code to tell it apart from "1".
                    JsonMessage datajson = new JsonMessage();
                    datajson.Success = true;
                    datajson.Code = "-2";
                    datajson.Message = sendMessage;
                    return Content(datajson.ToString());
                }
            }
            catch (Exception e)
            {
                // Exceptions from splitting, lookups or deletion end up here.
                JsonMessage datajson = new JsonMessage();
                datajson.Success = false;
                datajson.Code = "-1";
                datajson.Message = "操作失败：" + e.Message;
                return Content(datajson.ToString());
            }
        }
        #endregion

     

        /// <summary>
        /// Returns a flat list of tree nodes for every item, sorted by OrderNo ascending. Nesting
        /// is left to TreeJson.TreeToJson through each node's parentId.
        /// </summary>
        public ActionResult TreeJson()
        {
            //获取数据
            List<PAppraisalItem> data = _IPAppraisalItemBll.FindListByPropertyHql(null, null, null, "OrderNo ASC").ToList();
            // Nodes are added in the fetched order, so the OrderNo sort carries into the output.
            List<TreeJsonEntity> Tree = new List<TreeJsonEntity>();
            foreach (PAppraisalItem entity in data)
            {
                // Despite its name, this local holds the item's own key; it becomes the node id.
                string ParentId = entity.PAppraislItemOID.ToString();
                bool hasChildren = false;
                // Each item scans the whole list for children, so n items cost n×n comparisons.
                // The result only sets hasChildren.
                List<PAppraisalItem> ChildNodeList =
                    data.FindAll(t => t.ParentId == entity.PAppraislItemOID);
                if (ChildNodeList.Count > 0)
                {
                    hasChildren = true;
                }
                TreeJsonEntity node = new TreeJsonEntity();
                // id and value are both the item key, and parentId is the item's ParentId as text,
                // which links each node to its parent.
                node.id = ParentId;
                node.text = entity.Title;
                node.value = entity.PAppraislItemOID.ToString();
                // Every node is sent expanded and marked complete, so the client does not load
                // children on demand.
                node.isexpand = true;
                node.complete = true;
                node.hasChildren = hasChildren;
                node.parentId = entity.ParentId.ToString();

                Tree.Add(node);
            }

            // Tree assembly and serialization are handed to the utility's TreeToJson.
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(Tree));
        }

        #region TreeGrid数据

        /// <summary>
        /// 绑定TreeGridList获取分页列表数据
        /// </summary>
        /// <returns></returns>
        public ActionResult TreeGridListJson(string pAppraislItemOID)
        {
            // With an empty or null id, the response body is an empty string rather than an empty
            // rows object.
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(pAppraislItemOID))
            {
                // A malformed id makes Guid.Parse throw; nothing here catches it.
                Guid pAppraislItemOIDTemp = Guid.Parse(pAppraislItemOID);
                // The business layer returns the list for the given id. TreeGridJson then finds
                // the root in it by key and reaches children through ParentId.
                List<PAppraisalItem> PAppraisalItempList =
                    _IPAppraisalItemBll.GetPAppraisalItemChildNodeTree(pAppraislItemOIDTemp, null).ToList();
                sb.Append("{ \"rows\": [");
                // Starting at index -1 makes the root level 0, because TreeGridJson adds one
                // before emitting. The default first=true makes it select the item whose own key
                // is this id.
                sb.Append(TreeGridJson(PAppraisalItempList, -1, pAppraislItemOID.ToString()));
                sb.Append("]}");
            }
            return Content(sb.ToString());
        }
        /// <summary>
        /// lft and rgt are shared across all recursive TreeGridJson calls and are never reset here.
        /// Within one build, lft counts up from 1 and rgt counts down from 1000000, one step per
        /// emitted row.
        /// </summary>
        private int lft = 1;
        private int rgt = 1000000;
        /// <summary>
        /// Recursive depth-first writer. On the first call it selects the item whose own key equals
        /// ParentId; deeper calls select items whose ParentId matches. Each row is emitted before
        /// its children. Trace for root R with child C: the call (-1, R, first) matches [R], raises
        /// index to 0, and emits R with level 0, lft 1, rgt 1000000. It then recurses (0, R,
        /// false), matches [C], and emits C with level 1, lft 2, rgt 999999.
        /// </summary>
        public string TreeGridJson(List<PAppraisalItem> ListData
            , int index, string ParentId = "00000000-0000-0000-0000-000000000000"
            , bool first = true)
        {
            StringBuilder sb = new StringBuilder();
            var Lists = new List<PAppraisalItem>();
            //菜单树
            if (first)
            {
                
                // first is cleared before the loop, so the recursive calls below pass false and
                // switch to matching by ParentId.
                Lists = ListData.FindAll(t => t.PAppraislItemOID == Guid.Parse(ParentId));
                first = false;
            }
            else
            {
                // ParentId is re-parsed for each element compared. A string that is not a Guid
                // would throw here.
                Lists = ListData.FindAll(t => t.ParentId == Guid.Parse(ParentId));
            }


            // The level goes up once per call, not per entity, so all siblings found in one call
            // share the same level.
            if (Lists.Count > 0) index++;
            foreach (PAppraisalItem entity in Lists)
            {
                var JsonData = new
                {
                    PAppraislItemOID = entity.PAppraislItemOID,
                    Title = entity.Title,
                    Status = entity.Status,
                    IDN = entity.IDN,
                    StartFlowFlag = entity.StartFlowFlag,
                    IsFlowEnd = entity.IsFlowEnd,
                    Sys_CreateTime = entity.Sys_CreateTime,
                    Sys_Creater = entity.Sys_Creater,
                    EditDate = entity.EditDate,
                    EditUserId = entity.EditUserId,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,
                    IsValid = entity.IsValid,
                    DelFlag = entity.DelFlag,
                    OrderNo = entity.OrderNo,
                    Backup1 = entity.Backup1,
                    Backup2 = entity.Backup2,
                    Backup3 = entity.Backup3,
                    Backup4 = entity.Backup4,
                    Backup5 = entity.Backup5,
                    ParentId = entity.ParentId,
                    Enabel = entity.Enabel,
                    PAppraisal_FK = entity.PAppraisal_FK != null ? entity.PAppraisal_FK.PAppraisalOID : Guid.Empty,
                    PAppraisal_FKTitle = entity.PAppraisal_FK != null ? entity.PAppraisal_FK.Title : ""
                };
                // The base object is serialized first, and extra grid fields are then spliced in
                // as text.
                string strJson = JsonHelper.ToJson(JsonData);

                // Inserting at offset 1 puts text right after the opening brace. Each later insert
                // lands before the earlier ones, so the object starts rgt, lft, expanded, isLeaf,
                // level, and then the title key given by PAppraisalItem.PropertyNameTitle. The
                // title is escaped with JavaScriptStringEncode so quotes and backslashes do not
                // break the string.
                strJson = strJson.Insert(1, "\"" + PAppraisalItem.PropertyNameTitle + "\":\"" + HttpUtility.JavaScriptStringEncode(entity.Title) + "\",");

                strJson = strJson.Insert(1, "\"level\":" + index + ",");

                // isLeaf is true when no item in the whole fetched list names this entity as its
                // parent. It is lowercased to give the JSON literals true and false.
                strJson = strJson.Insert(1,
                    "\"isLeaf\":" +
                    (ListData.Count(t => t.ParentId == entity.PAppraislItemOID) == 0 ? true : false)
                    .ToString()
                    .ToLower() + ",");
                strJson = strJson.Insert(1, "\"expanded\":true,");
                // The post-increment and post-decrement give the current value to this row and
                // then move the shared counters for the next row in visit order.
                strJson = strJson.Insert(1, "\"lft\":" + (lft++) + ",");
                strJson = strJson.Insert(1, "\"rgt\":" + (rgt--) + ",");

                sb.Append(strJson);
                // Children are written immediately after their parent, giving a depth-first,
                // parent-first row order.
                sb.Append(TreeGridJson(ListData, index, entity.PAppraislItemOID.ToString(), first));
            }
            // Sibling and child objects are concatenated with no separator. Replacing "}{" with
            // "},{" turns them into a comma-separated list that fits inside the rows array.
            return sb.ToString().Replace("}{", "},{");
        }
        #endregion

        #region 外键绑定数据通用方法

        #region 获取民主评议数据
        /// <summary>
        /// 获取数据列表，用于前台Ddl绑定
        /// </summary>
        /// <returns></returns>
        public ActionResult PAppraisal_FKListJsonForDdl(JqGridParam jqgridparam, string keywords, String PAppraisalOID)
        {
            // Same pattern as ListJsonForDdl, but for PAppraisal records. A non-empty
            // PAppraisalOID loads that one record; otherwise a keyword search fills paging data
            // into jqgridparam.
            IList<PAppraisal> list = new List<PAppraisal>();
            if (PAppraisalOID != null && PAppraisalOID != "")
                list = _IPAppraisalBll.FindListById(PAppraisalOID);
            else
                list = _IPAppraisalBll.FindListByKeyWords(ref jqgridparam, keywords);
            // id and value both carry the PAppraisal key, and text and innertext both carry its
            // title, matching the item dropdown's shape.
            var q = from entity in list
                    select new
                    {
                        id = entity.PAppraisalOID,//ID
                        text = entity.Title,//显示文本
                        value = entity.PAppraisalOID,//值
                        innertext = entity.Title//内部文本，可不需要
                    };


            //转换成简单的json数据
            return Content(JsonHelper.ToJson(q));

        }
        #endregion


        #endregion

    }
}
