/*
 * MVC controller for assessment items, which are nodes in a tree linked by ParentId, and for the
 * map rows that attach leaf items to an assessment. Grid, dropdown and single-entity actions read
 * items through the item service and send JSON with dates in invariant "yyyy-MM-dd HH:mm:ss". Form
 * actions create or update items. SubmitForConnect writes the map rows. The relation, scoring and
 * summary actions read those map rows back, group the mapped items under their parents, and look
 * up detail rows per department for scores. Tree actions build JSON text by concatenating single
 * objects and then turning every "}{" into "},{" to make sibling lists valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using System.Collections;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 描述：评估考核项Controller
    /// </summary>
    public class PAssessmentItemController : PublicController
    {
        #region 依赖注入

        /// <summary>
        /// Service dependencies are set through public properties, not a constructor, so each one
        /// stays null until the container fills it before an action runs.
        /// </summary>
        public IPAssessmentItemBll _IPAssessmentItemBll { get; set; }
         public IPAssessmentBll _IPAssessmentBll { get; set; }
         public IPAssessMentItemMapBll _IPAssessmentItemMapBll { get; set; }
         public IPAssessMentDetailBll _IPAssessMentDetailBll { get; set; }
        #endregion

        #region 获取JqGrid数据JSON PAssessmentItemListJson

        /// <summary>
        /// 
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="queryJson">查询参数</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string Assessment_Fk,string assessmentItemOid)
        {
            // The stopwatch starts before the query so that costtime covers the lookup and the row
            // projection.
            Stopwatch sw = CommonHelper.TimerStart();
            // The grid posts the display column name as the sort key. A sort on Assessment_FkName
            // is rewritten to the path of the related assessment's Title, because that display
            // column is not a stored field.
            if (jqgridparam.sidx != null)
            {
                //如果是排序时设计到切换外键类型的字段，按如下代码修改,Key替换为你实际的字段名称
                if (jqgridparam.sidx.Trim() == "Assessment_FkName")
                {
                    jqgridparam.sidx = "Assessment_Fk.Title";  //根据Title字段模糊查找Key所关联的表数据；
                }
            }
            // jqgridparam goes in by ref, and the service fills total, page and records on it. The
            // JSON below reads those values back after this call.
            IList<PAssessmentItem> list = _IPAssessmentItemBll.FindListByForeignKeys(ref jqgridparam, keywords,
                Assessment_Fk);

           

            // The anonymous object matches the jqGrid JSON reader: paging counters at the top and
            // one flat object per row under rows.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),        //js前台防止跨列显示，赋值如(999px)类型的字符
                rows = (from entity in list
                        select new
                        {
                            // A creator id equal to the all-zero Guid maps to an empty name. Any
                            // other id causes one user lookup per row, so a page of 20 rows makes
                            // up to 20 extra service calls.
                            Sys_CreaterName = entity.Sys_Creater.Equals(new Guid()) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            AssessmentItemOid = entity.AssessmentItemOid,
                            Title = entity.Title,
                            Socre = entity.Socre,
                            BaseContent = entity.BaseContent,
                            QualityContent = entity.QualityContent,
                            IsTempItem = entity.IsTempItem,
                            TempItemScoreType = entity.TempItemScoreType,
                            LeastNum = entity.LeastNum,
                            LimitDate = entity.LimitDate==null?"": entity.LimitDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            OldItemId = entity.OldItemId,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null?"": entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null?"": entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            OrderNo = entity.OrderNo,
                            Enabel = entity.Enabel,
                            ParentId = entity.ParentId,
                            AssessmentOid = entity.Assessment_Fk == null ? Guid.Empty : entity.Assessment_Fk.AssessmentOid,
                            Assessment_FkName = entity.Assessment_Fk != null ? (entity.Assessment_Fk.Title) : ""
                        }).ToArray()
            };
            // JsonHelper serializes the anonymous object, and the text is returned as plain
            // content rather than as a JsonResult.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 描述：加载考场评分详情
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="queryJson">查询参数</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string Assessment_Fk,string assessmentItemOid)
        {
            // Builds the same row shape as ListJsonForGrid but from a different query, so the same
            // grid column model can show both lists.
            Stopwatch sw = CommonHelper.TimerStart();

            // The rows come from FindSelfUnstartInfo, which takes only the paging state and the
            // keywords. It fills the paging counters on jqgridparam in the same way.
            IList<PAssessmentItem> list = _IPAssessmentItemBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),        //js前台防止跨列显示，赋值如(999px)类型的字符
                rows = (from entity in list
                        select new
                        {
                            // The per-row creator name lookup works as in ListJsonForGrid, and an
                            // empty Guid also gives an empty string here.
                            Sys_CreaterName = entity.Sys_Creater.Equals(new Guid()) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            AssessmentItemOid = entity.AssessmentItemOid,
                            Title = entity.Title,
                            Socre = entity.Socre,
                            BaseContent = entity.BaseContent,
                            QualityContent = entity.QualityContent,
                            IsTempItem = entity.IsTempItem,
                            TempItemScoreType = entity.TempItemScoreType,
                            LeastNum = entity.LeastNum,
                            LimitDate = entity.LimitDate == null ? "" : entity.LimitDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            OldItemId = entity.OldItemId,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            OrderNo = entity.OrderNo,
                            Enabel = entity.Enabel,
                            ParentId = entity.ParentId,
                            AssessmentOid = entity.Assessment_Fk == null ? Guid.Empty : entity.Assessment_Fk.AssessmentOid,
                            Assessment_FkName = entity.Assessment_Fk != null ? (entity.Assessment_Fk.Title) : ""
                        }).ToArray()
            };
            // The response has the same layout as ListJsonForGrid, so any change to one projection
            // has to be made in both for the shared grid to keep working.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 获取绑定JqGridDLL数据JSON PAssessmentItemListJsonForDDL

        /// <summary>
        /// 
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="queryJson">查询参数</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string Assessment_Fk,string AssessmentItemOid)
        {
            // The list starts empty and is replaced by exactly one of the two lookups below.
            IList<PAssessmentItem> list = new List<PAssessmentItem>();
            // A given item id takes priority over the keyword and foreign-key filters, so a
            // dropdown can load just its current selection.
            if (AssessmentItemOid != null && AssessmentItemOid != "") //如果传进来的Id不为空，那么就ial只查询这一条信息
            {
               // The id goes to the service as a string, and FindListById returns a list so that
               // both branches feed the same projection.
               list = _IPAssessmentItemBll.FindListById(AssessmentItemOid);
            }
            else
            {
                // Without an id, the list is filtered by keywords and assessment key, with paging
                // applied through jqgridparam.
                list = _IPAssessmentItemBll.FindListByForeignKeys(ref jqgridparam, keywords,
                Assessment_Fk);                             //按照查询条件检索出数据   
            }
            // Each option carries the id and title twice (id/text and key/text1), so pickers that
            // read either pair of names can bind to it.
            var JsonData = (from entity in list
                            select new
                            {
                                id = entity.AssessmentItemOid,
                                text = entity.Title,
                                key = entity.AssessmentItemOid,
                                text1 = entity.Title
                            }).ToList();
            // The result is a bare JSON array with no paging wrapper.
            return Content(JsonHelper.ToJson(JsonData));                        //返回列表数据
        }
        #endregion

        #region 根据Key获取数据 EntityByKeyJson

        /// <summary>
        /// 描述：根据主键取得对象集合Json， 如果关联的属性为非基础类型需单独处理
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // With an empty key, the form gets a new unsaved entity whose nulls are replaced by
            // the defaults below. With a key, it gets the stored entity.
            PAssessmentItem entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException when the key is not a Guid. Nothing here
                // catches it, so the request fails with that exception.
                entity = _IPAssessmentItemBll.LoadFromId(Guid.Parse(KeyValue));          //加载entity
            }
            else
            {
                // The new entity is not saved. It exists only so the field defaults below can be
                // serialized for an empty form.
                entity = new PAssessmentItem();
            }

                // Null values get form defaults: text becomes "", numbers 0, flags true. Missing
                // dates become the current time in DateTime.ToString current-culture format, while
                // stored dates use the invariant pattern, so the two cases can differ in format.
                var JsonData = new



            {
                Sys_CreaterName = entity.Sys_Creater.Equals(new Guid()) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                AssessmentItemOid = entity.AssessmentItemOid.Equals(new Guid()) ? entity.AssessmentItemOid : entity.AssessmentItemOid,
                Title = entity.Title == null ? "" : entity.Title,
                Socre = entity.Socre == null ? 0 : entity.Socre,
                BaseContent = entity.BaseContent == null ? "" : entity.BaseContent,
                QualityContent = entity.QualityContent == null ? "" : entity.QualityContent,
                IsTempItem = entity.IsTempItem == null ? true : entity.IsTempItem,
                TempItemScoreType = entity.TempItemScoreType == null ? 0 : entity.TempItemScoreType,
                LeastNum = entity.LeastNum == null ? 0 : entity.LeastNum,
                LimitDate = entity.LimitDate == null ? DateTime.Now.ToString() : entity.LimitDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Assessment_Fk = entity.Assessment_Fk==null?new Guid(): entity.Assessment_Fk.AssessmentOid,
                OldItemId = entity.OldItemId.Equals(new Guid()) ? entity.OldItemId : entity.OldItemId,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater.Equals(new Guid()) ? entity.Sys_Creater : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId.Equals(new Guid()) ? entity.EditUserId : entity.EditUserId,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Enabel = entity.Enabel == null ? true : entity.Enabel,
                ParentId = entity.ParentId.Equals(new Guid()) ? entity.ParentId : entity.ParentId,
                Assessment_FkName = entity.Assessment_Fk != null ? (entity.Assessment_Fk.Title) : ""
            };
            // The related assessment is sent both as its id (Assessment_Fk) and as its title
            // (Assessment_FkName), so the form can preselect the dropdown and show the label.
            string Json = JsonHelper.ToJson(JsonData);
            return Content(Json);
        }

        #endregion


        #region 获取连接关系树

        /// <summary>
        /// Builds a two-level tree for one assessment. Each outer node is the parent of at least
        /// one mapped item, and its nodes array holds those mapped items as leaves.
        /// </summary>
        public ActionResult GetConnectRelation(string KeyValue)
        {
            // The three parallel arrays form one condition, Assessment_FK = KeyValue, for the HQL
            // helper. Index i of each array describes one condition.
            string[] propertyname = new string[] { PAssessMentItemMap.PropertyNameAssessment_FK };
            string[] values = new string[] { KeyValue };
            string[] strsym = new string[] { "=" };
            // Every map row for the assessment is loaded. Each row points to one attached item.
            IList<PAssessMentItemMap> Maplist = _IPAssessmentItemMapBll.FindListByPropertyHql(propertyname, values, strsym, "");

            // entity_group keeps one (item, parent) pair per map row. haveGroup keeps each
            // distinct parent once, in first-seen order, and that order becomes the order of the
            // groups in the output.
            List<ItemTreeRelation> entity_group = new List<ItemTreeRelation>();
            List<Guid> haveGroup = new List<Guid>();
            foreach (PAssessMentItemMap s in Maplist)
            {
                // One service call per map row is needed to find the item's ParentId, which is not
                // stored on the map row.
                PAssessmentItem item = _IPAssessmentItemBll.FindEntityByGet(s.AssessmentItem_FK);
                ItemTreeRelation entity = new ItemTreeRelation(s.AssessmentItem_FK, item.ParentId);
                entity_group.Add(entity);
                if (haveGroup.Contains(item.ParentId)) { }
                else
                {
                    haveGroup.Add(item.ParentId);
                }
            }
            // Each group is written as a complete object. Groups are appended with no separator,
            // and the final Replace inserts the commas.
            StringBuilder jsoncontent = new StringBuilder();
            foreach (Guid parentId in haveGroup)
            {
                string strjson = "";
                // The parent is loaded again to get its title and its own ParentId for the group
                // node.
                PAssessmentItem p_item = _IPAssessmentItemBll.FindEntityByGet(parentId);
                strjson += "{\"text\":" + JsonText(p_item.Title) + ",\"orgid\":\"" + p_item.AssessmentItemOid + "\",\"pid\":\"" + p_item.ParentId + "\"";
                strjson += ",\"nodes\":[";
                // This scans all pairs once for each parent. With G groups and N mapped items, it
                // makes G×N comparisons, but each item is emitted only under its own parent.
                foreach (ItemTreeRelation entity in entity_group)
                {
                    if (parentId == entity.PItemId)
                    {
                        PAssessmentItem item = _IPAssessmentItemBll.FindEntityByGet(entity.ItemId);
                        // Leaf nodes repeat the parent title as ptext and set leafnode, so the
                        // client can tell them from group nodes without looking at nesting.
                        strjson += "{\"text\":" + JsonText(item.Title) + ",\"orgid\":\"" + item.AssessmentItemOid + "\",\"pid\":\"" + item.ParentId + "\",\"ptext\":" + JsonText(p_item.Title) + ",\"leafnode\":true}";
                    }
                }
                strjson += "]}";
                jsoncontent.Append(strjson);
            }
            // Wraps the appended group objects in array brackets. Inserting at Length appends at
            // the end.
            jsoncontent = jsoncontent.Insert(0, "[");
            jsoncontent = jsoncontent.Insert(jsoncontent.Length, "]");
            // Adjacent objects are joined by replacing every "}{" with "},{". This covers both
            // sibling leaves in a nodes array and sibling groups. For example, "[{a}{b}]" becomes
            // "[{a},{b}]".
            return Content(jsoncontent.ToString().Replace("}{", "},{"));
        }
        #endregion

        #region 获取考核评分关系树

        /// <summary>
        /// Same grouped tree as GetConnectRelation, but each leaf also shows its maximum score and,
        /// once the department has a detail row for it, the score it got.
        /// </summary>
        public ActionResult GetCommentRelation(string KeyValue, string DepartOid)
        {
            string[] propertyname = new string[] { PAssessMentItemMap.PropertyNameAssessment_FK };
            string[] values = new string[] { KeyValue };
            string[] strsym = new string[] { "=" };
            IList<PAssessMentItemMap> Maplist = _IPAssessmentItemMapBll.FindListByPropertyHql(propertyname, values, strsym, "");

            List<ItemTreeRelation> entity_group = new List<ItemTreeRelation>();
            List<Guid> haveGroup = new List<Guid>();
            foreach (PAssessMentItemMap s in Maplist)
            {
                PAssessmentItem item = _IPAssessmentItemBll.FindEntityByGet(s.AssessmentItem_FK);
                entity_group.Add(new ItemTreeRelation(s.AssessmentItem_FK, item.ParentId));
                // A parent is recorded only the first time it is seen, so several mapped items
                // under one parent end up in one group.
                if (!haveGroup.Contains(item.ParentId))
                {
                    haveGroup.Add(item.ParentId);
                }
            }
            StringBuilder jsoncontent = new StringBuilder();
            foreach (Guid parentId in haveGroup)
            {
                PAssessmentItem p_item = _IPAssessmentItemBll.FindEntityByGet(parentId);
                string strjson = "{\"text\":" + JsonText(p_item.Title) + ",\"orgid\":\"" + p_item.AssessmentItemOid + "\",\"pid\":\"" + p_item.ParentId + "\",\"nodes\":[";
                // The Where filter keeps only this parent's pairs, in map-row order.
                foreach (ItemTreeRelation entity in entity_group.Where(r => r.PItemId == parentId))
                {
                    PAssessmentItem item = _IPAssessmentItemBll.FindEntityByGet(entity.ItemId);
                    // The detail lookup uses two equality conditions together: this item and the
                    // given department. The result is the department's score records for the item.
                    string[] detailProps = new string[] { PAssessMentDetail.PropertyNameAssItem_FK, PAssessMentDetail.PropertyNameDepartmentOid };
                    string[] detailValues = new string[] { item.AssessmentItemOid.ToString(), DepartOid };
                    string[] detailSyms = new string[] { "=", "=" };
                    // This is one query per leaf, in addition to the item lookup, so a tree with N
                    // leaves makes about 2N service calls plus one per group.
                    IList<PAssessMentDetail> detailist = _IPAssessMentDetailBll.FindListByPropertyHql(detailProps, detailValues, detailSyms, "");

                    string node = "{\"text\":" + JsonText(item.Title) + ",\"orgid\":\"" + item.AssessmentItemOid + "\",\"pid\":\"" + item.ParentId + "\",\"ptext\":" + JsonText(p_item.Title);
                    // When there are several detail rows for the same item and department, only
                    // the first one returned is shown as getscore.
                    if (detailist.Count > 0)
                    {
                        //已评分的项加上得分和底色
                        node += ",\"getscore\":\"" + detailist[0].AssScore.ToString() + "\",\"score\":\"" + item.Socre + "\",\"backColor\":\"#dff0d8\",\"leafnode\":true}";
                    }
                    else
                    {
                        // An unscored leaf still carries its maximum score, so the client can show
                        // what it is worth.
                        node += ",\"score\":\"" + item.Socre + "\",\"leafnode\":true}";
                    }
                    // Leaf objects are concatenated with no comma. The Replace on the final text
                    // separates them.
                    strjson += node;
                }
                strjson += "]}";
                jsoncontent.Append(strjson);
            }
            // The groups are wrapped in an array here. Without this, the client would receive a
            // run of objects instead of one JSON array.
            jsoncontent = jsoncontent.Insert(0, "[");
            jsoncontent = jsoncontent.Insert(jsoncontent.Length, "]");
            // Commas are added between adjacent objects in the same way as in GetConnectRelation.
            return Content(jsoncontent.ToString().Replace("}{", "},{"));
        }
        #endregion

       
        #region 提交添加的关联
      /// <summary>
      /// Attaches the comma-separated item ids in KeyValues to assessment KeyValue by writing one
      /// map row per new item. Ids that are already mapped, or that are direct children of the
      /// single top-level item, are skipped.
      /// </summary>
      public  ActionResult SubmitForConnect(string KeyValue, string KeyValues)
        { 
        // Split is called on KeyValues directly, so a null KeyValues throws. An empty string gives
        // one empty id, which then fails in Guid.Parse.
        string[] items = KeyValues.Split(',');
        List<string> haves = new List<string>();

        string[] propertyname = new string[] { PAssessMentItemMap.PropertyNameAssessment_FK };
        string[] values = new string[] { KeyValue };
        string[] strsym = new string[] { "=" };
        // Loads the existing map rows first so that ids already attached to this assessment can be
        // skipped.
        IList<PAssessMentItemMap> Maplist = _IPAssessmentItemMapBll.FindListByPropertyHql(propertyname, values, strsym, "");
        if (Maplist.Count > 0)
        {
            foreach (PAssessMentItemMap entity in Maplist)
            {
                // Ids are kept as Guid strings, so the Contains check below compares text against
                // the incoming ids.
                haves.Add(entity.AssessmentItem_FK.ToString());
            }
        }
        foreach (string s in items)
        {
            if (haves.Contains(s))
            {

            }
            else
            {
                // This looks up the items whose ParentId is the all-zero Guid, i.e. the top-level
                // items. It runs again for every new id even though the result does not depend on
                // s.
                string[] prop_collection = new string[] { PAssessmentItem.PropertyNameParentId };
                string[] values_collection = new string[] { "00000000-0000-0000-0000-000000000000" };
                string[] strsyms_collection = new string[] { "=" };
                IList<PAssessmentItem> childCollections = _IPAssessmentItemBll.FindListByPropertyHql(prop_collection, values_collection, strsyms_collection, "");
                PAssessmentItem childCollection = new PAssessmentItem();
                // The top-level item is used only when exactly one exists. Otherwise the
                // comparison below is against a fresh, empty PAssessmentItem.
                if (childCollections.Count == 1)
                {
                    childCollection = childCollections.First();
                }

                PAssessmentItem item = _IPAssessmentItemBll.FindEntityByGet(Guid.Parse(s));
                // Items placed directly under the top-level item are category nodes, as
                // SubmitFormForClass creates them. They are skipped so that only items below a
                // category get attached.
                if (item.ParentId == childCollection.AssessmentItemOid)
                {
                    continue;
                }


                // Each map row gets a new key and stamps the creator, time and IDN of the current
                // login, just as items do when they are created.
                PAssessMentItemMap entity = new PAssessMentItemMap();
                entity.AssessmentItemMapOId = Guid.NewGuid();
                entity.Assessment_FK = Guid.Parse(KeyValue);
                entity.AssessmentItem_FK = Guid.Parse(s);
                entity.Sys_CreateTime = DateTime.Now;
                entity.Sys_Creater = CurrentUserId;
                entity.IDN = CurrentLoginUser.IDN;
                // Each row is saved on its own as the loop runs. If a later id fails to parse, the
                // earlier rows stay saved and the exception leaves the action.
                _IPAssessmentItemMapBll.SaveOrUpdate(entity);
            }
        }
        JsonMessage jsonmsg = new JsonMessage
        {
            Success = true,
            Code = "1",
            Message = "成功添加！重复项不会被多次添加哦。"
        };
        // The reply reports success whenever the loop finishes, including when every id was
        // skipped.
        return Content(JsonHelper.ToJson(jsonmsg));
    }
        #endregion


        #region 删除PAssessmentItem实体

        /// <summary>
        /// 当created/1 删除
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Any exception, from a bad id or from the delete itself, is caught below and returned
            // as a Code "-1" message carrying the exception text.
            try
            {
                bool flag = true;
                string msg = "删除失败。";

                // Ids come in comma-separated. Each one must parse as a Guid when it reaches the
                // delete loop.
                string[] ids = KeyValues.Split(',');
                foreach (var s in ids)
                {
                    //修改报错信息，提示外键被引用
                    msg = "有被引用的地方，不能删除。";
                }

                if (flag)
                {
                    // Deletes run one at a time. If one throws, the ids before it have already
                    // been passed to Delete when the catch runs.
                    foreach (var s in ids)
                    {
                        _IPAssessmentItemBll.Delete(Guid.Parse(s));
                    }
                    msg = "删除成功。";
                }
                JsonMessage jsonmsg = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = msg
                };
                // This reply is built with JsonMessage.ToString, while the query actions use
                // JsonHelper.ToJson.
                return Content(jsonmsg.ToString());
            }
            catch (Exception e)
            {
                // The failure reply puts the exception message after the prefix "操作失败：", so
                // service errors reach the client verbatim.
                JsonMessage jsonmsg = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                return Content(jsonmsg.ToString());
            }
        }
        #endregion
        #region 提交表单 PAssessmentItemForm

        /// <summary>
        /// 描述：新增或修改验证返回信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PAssessmentItem formT, string Assessment_Fk)
        {
            // Saves the item edit form. An empty or null KeyValue creates a new item, and any
            // other value must be an existing item's Guid.
            try
            {
                PAssessmentItem entity = new PAssessmentItem();
                // The message is chosen by comparing with "" only. A null KeyValue still creates
                // an item, but the message reports an edit.
                string msg = (KeyValue == "" ? "新增成功。" : "编辑成功。");
                 if (!string.IsNullOrEmpty(KeyValue))
                {
                    // An existing item is loaded so that fields the form does not post, such as
                    // status and flow flags, keep their stored values.
                    entity = _IPAssessmentItemBll.LoadFromId(Guid.Parse(KeyValue));          //加载entity
                }
                else
                {
                    // A new item gets its key here, before the save, so SaveOrUpdate receives an
                    // entity that already has an id.
                    entity.AssessmentItemOid = System.Guid.NewGuid();
                }
                
                 // Only these form fields are copied. All other fields of a loaded entity stay as
                 // stored.
                 entity.Title = formT.Title;
                 entity.Socre = formT.Socre;
                 entity.BaseContent = formT.BaseContent;
                 entity.QualityContent = formT.QualityContent;
                 entity.IsTempItem = formT.IsTempItem;
                 entity.TempItemScoreType = formT.TempItemScoreType;
                 entity.LeastNum = formT.LeastNum;
                 entity.LimitDate = formT.LimitDate;
                // IDN is overwritten from the current login on both create and edit, so editing an
                // item moves it to the editor's IDN.
                entity.IDN = CurrentLoginUser.IDN;
                // The creator and creation time are set only on create, so editing keeps the
                // original creator.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                // The parent comes straight from the form. Nothing checks that the parent exists
                // or that it does not make a cycle.
                entity.ParentId = formT.ParentId;
                
                // A posted assessment id loads the related entity. A blank one clears the link, so
                // leaving the field empty on edit removes an existing association.
                if (!MyExtensions.IsNullOrEmpty(Assessment_Fk))
                {    
                    entity.Assessment_Fk = _IPAssessmentBll.LoadFromId(Assessment_Fk);
                }
                else
                {
                    entity.Assessment_Fk = null;
                }
               // One call handles both cases: the new item with its fresh Guid, and the loaded
               // one.
               _IPAssessmentItemBll.SaveOrUpdate(entity);
                JsonMessage jsonmsg = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = msg
                };
                // Success returns Code "1" with the create or edit message picked above.
                return Content(jsonmsg.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonmsg = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                return Content(jsonmsg.ToString());
            }
        }
        #endregion
        #region 提交表单 PAssessmentItemForm

        /// <summary>
        /// 描述：新增或修改验证返回信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitFormForClass(string KeyValue, PAssessmentItem formT, string Assessment_Fk)
        {
            // Saves a category item: only the title, the audit fields and the assessment link come
            // from the request, and the parent is always the top-level item.
            try
            {
                PAssessmentItem entity = new PAssessmentItem();
                // As in SubmitForm, only an empty string gives the create message.
                string msg = (KeyValue == "" ? "新增成功。" : "编辑成功。");
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPAssessmentItemBll.LoadFromId(Guid.Parse(KeyValue));          //加载entity
                }
                else
                {
                    entity.AssessmentItemOid = System.Guid.NewGuid();
                }

                // Only Title is taken from formT. Score, contents and dates are left unset on a
                // new category and unchanged on an edited one.
                entity.Title = formT.Title;
                // The creation stamp is applied only when there is no key, so an edit keeps the
                // original creator and time.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }

                // The single condition ParentId = Guid.Empty finds the top-level items. A category
                // is then placed under the first of them.
                string[] prop_collection = new string[] { PAssessmentItem.PropertyNameParentId };
                string[] values_collection = new string[] { Guid.Empty.ToString() };
                string[] strsyms_collection = new string[] { "=" };
                // First() throws InvalidOperationException when no top-level item exists. The
                // catch then returns a failure and nothing is saved. When several exist, which one
                // is chosen depends on the order the service returns.
                entity.ParentId = _IPAssessmentItemBll.FindListByPropertyHql(prop_collection, values_collection, strsyms_collection, "").First().AssessmentItemOid;

                // The assessment link follows the same rule as SubmitForm: set when posted,
                // cleared when blank.
                if (!MyExtensions.IsNullOrEmpty(Assessment_Fk))
                {
                    entity.Assessment_Fk = _IPAssessmentBll.LoadFromId(Assessment_Fk);
                }
                else
                {
                    entity.Assessment_Fk = null;
                }
                // The save runs only after the parent lookup succeeds, so a missing root never
                // leaves a category without a parent.
                _IPAssessmentItemBll.SaveOrUpdate(entity);
                JsonMessage jsonmsg = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = msg
                };
                // Returns the same JsonMessage shape as SubmitForm, so both forms can share one
                // client handler.
                return Content(jsonmsg.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonmsg = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                // The message includes the exception text, for example the First() error when
                // there is no top-level item.
                return Content(jsonmsg.ToString());
            }
        }
        #endregion
        #region DLL多外键数据绑定： getDDLData

        /// <summary>
        /// 2014年6月3日 09:34:44 选择项统一返回 ID 和 Title字段
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="queryJson">查询参数</param>
        /// <returns></returns>
        public ActionResult Assessment_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string AssessmentOid)
        {
            // Dropdown source for assessments. It follows the same id-or-keyword rule as
            // ListJsonForDdl.
            IList<PAssessment> list = new List<PAssessment>();
            if (AssessmentOid != null && AssessmentOid != "") //如果传进来的Id不为空，那么就ial只查询这一条信息
            {
                 // A given assessment id returns just that one, so the dropdown can load its
                 // current selection.
                 list = _IPAssessmentBll.FindListById(AssessmentOid);
            }
            else
            {
                 // Otherwise the list is filtered by keywords, and jqgridparam is passed by ref
                 // for paging.
                 list = _IPAssessmentBll.FindListByKeyWords(ref jqgridparam, keywords);     //按照查询条件检索出数据   
            }
            var JsonData = (from entity in list
                            select new
                            {
                                // Each option carries the same id/text/key/text1 fields as the
                                // item dropdown, and the result is an array.
                                id = entity.AssessmentOid,
                                text = entity.Title,
                                key = entity.AssessmentOid,
                                text1 = entity.Title
                            }).ToArray();
            // A bare JSON array is returned with no paging counters.
            return Content(JsonHelper.ToJson(JsonData));                        //返回列表数据
        }
        #endregion

        #region 绘制树形菜单JSON

        /// <summary>
        /// 绘制所有树 列表JSON
        /// </summary>
        /// <returns></returns>
        public ActionResult TreeJson()
        {
            // Loads every item, ordered by OrderNo ascending. Null arguments mean no filter
            // conditions.
            List<PAssessmentItem> listData = _IPAssessmentItemBll.FindListByPropertyHql(null, null, null, "OrderNo ASC").ToList();
            List<TreeJsonEntity> tree = new List<TreeJsonEntity>();
            foreach (PAssessmentItem item in listData)
            {
                Guid id = item.AssessmentItemOid;
                bool hasChildren = false;
                // Whether a node has children is found by scanning the whole list for items that
                // name it as parent. For N items this is N×N comparisons.
                List<PAssessmentItem> itemlist = listData.FindAll(t => t.ParentId == id);
                if (itemlist.Count > 0)
                {
                    hasChildren = true;
                }
                TreeJsonEntity tree1 = new TreeJsonEntity();
                tree1.id = id.ToString();
                tree1.text = item.Title;
                tree1.value = item.AssessmentItemOid.ToString();
                // Every node is sent expanded and marked complete, so the client gets the whole
                // tree at once and never asks for children lazily.
                tree1.isexpand = true;
                tree1.complete = true;
                tree1.hasChildren = hasChildren;
                // The parent id goes out as text, so the top-level item's parent is the all-zero
                // Guid string.
                tree1.parentId = item.ParentId.ToString();
                tree.Add(tree1);
            }
            // The flat list, with parentId on each node, is handed to TreeJson.TreeToJson to
            // produce the menu JSON.
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(tree));
        }
        #endregion
        #region 绘制树形表格JSON

        /// <summary>
        /// An empty assessmentItemOid returns empty content, not an empty rows object.
        /// </summary>
        public ActionResult TreeGridListJson(string assessmentItemOid)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(assessmentItemOid))
            {
                // The service returns the subtree for the given node. TreeGridJson then starts
                // from the node whose own id equals assessmentItemOid, so rows appear only if that
                // node is in the returned list.
                List<PAssessmentItem> ListData = _IPAssessmentItemBll.GetPAssessmentItemChildNodeTree(Guid.Parse(assessmentItemOid)).ToList();
                sb.Append("{ \"rows\": [");
                // The index starts at -1 so that the first increment gives the root level 0.
                sb.Append(TreeGridJson(ListData, -1, assessmentItemOid.ToString()));
                sb.Append("]}");
            }

            return Content(sb.ToString());
        }

        /// <summary>
        /// lft and rgt are instance fields shared by every recursive TreeGridJson call. lft counts
        /// up from 1 and rgt counts down from 1000000 in visit order.
        /// </summary>
        int lft = 1;
        int rgt = 1000000;

        /// <summary>
        /// Writes a pre-order tree for the tree grid. On the first call it selects the node whose
        /// id equals ParentId; later calls select that node's children. Example: root R with
        /// children A and B, where A has child C, visits R (level 0, lft 1, rgt 1000000), then A
        /// (level 1, lft 2), then C (level 2, lft 3), then B (level 1, lft 4).
        /// </summary>
        public string TreeGridJson(List<PAssessmentItem> ListData, int index, string ParentId = "00000000-0000-0000-0000-000000000000", bool first = true)
        {
            StringBuilder sb = new StringBuilder();
            List<PAssessmentItem> entitys;

            if (first)
            {
                // Only the first call matches by the node's own id. Guid.Parse runs once per
                // element, and a non-Guid ParentId throws here.
                entitys = ListData.FindAll(t => t.AssessmentItemOid == Guid.Parse(ParentId));
                // first is cleared before recursing, so every deeper call looks up children by
                // ParentId.
                first = false;
            }
            else
            {
                entitys = ListData.FindAll(t => t.ParentId == Guid.Parse(ParentId));
            }

            if (entitys.Count > 0)
            {
                // The level is raised once per call, not once per node, so all siblings found in
                // this call share one level.
                index++;
                foreach (PAssessmentItem entity in entitys)
                {
                    var obj = new
                    {
                        AssessmentItemOid = entity.AssessmentItemOid,
                        Title = entity.Title,
                        Socre = entity.Socre,
                        BaseContent = entity.BaseContent,
                        QualityContent = entity.QualityContent,
                        IsTempItem = entity.IsTempItem,
                        TempItemScoreType = entity.TempItemScoreType,
                        LeastNum = entity.LeastNum,
                        LimitDate = entity.LimitDate,
                        OldItemId = entity.OldItemId,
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
                        Enabel = entity.Enabel,
                        ParentId = entity.ParentId,
                        AssessmentOid = entity.Assessment_Fk == null ? Guid.Empty : entity.Assessment_Fk.AssessmentOid,
                        Assessment_FkName = entity.Assessment_Fk != null ? (entity.Assessment_Fk.Title) : ""
                    };

                    // The object is serialized first, and the grid fields are then spliced in
                    // after the opening brace.
                    string strJson = JsonHelper.ToJson(obj);
                    // Every splice is an insert at position 1. Each one lands before the previous
                    // ones, so the final order is rgt, lft, expanded, isLeaf, level, then the
                    // title key, then the serialized fields.
                    strJson = strJson.Insert(1, JsonText(PAssessmentItem.PropertyNameTitle) + ":" + JsonText(entity.Title) + ",");
                    strJson = strJson.Insert(1, "\"level\":" + index + ",");
                    // A node is a leaf when no item in ListData names it as parent. The bool is
                    // lowercased to produce JSON true or false.
                    strJson = strJson.Insert(1, "\"isLeaf\":" + (ListData.Count(t => t.ParentId == entity.AssessmentItemOid) == 0 ? true : false).ToString().ToLower() + ",");
                    strJson = strJson.Insert(1, "\"expanded\":true,");
                    // The post-increment and post-decrement give each node the current counter
                    // values and then move them on, so no two nodes share lft or rgt.
                    strJson = strJson.Insert(1, "\"lft\":" + lft++ + ",");
                    strJson = strJson.Insert(1, "\"rgt\":" + rgt-- + ",");
                    sb.Append(strJson);
                    // The node is written, then its whole subtree at once, which produces the
                    // pre-order sequence. Passing first=false keeps the deeper calls in child
                    // mode.
                    sb.Append(TreeGridJson(ListData, index, entity.AssessmentItemOid.ToString(), first));
                }
            }
            // Commas are added between adjacent objects when each level returns, so the joined
            // rows form a valid array body.
            return sb.ToString().Replace("}{", "},{");
        }
        #endregion

        #region 获取连接关系树

        /// <summary>
        /// 获取指标树
        /// </summary>
        /// <returns></returns>
        public ActionResult GetItemTreeForConnect(string rootOid = "00000000-0000-0000-0000-000000000000")
        {
            // The default rootOid is the all-zero Guid, so the query selects the top-level items.
            // Those items are not emitted themselves. Their children become the outer entries of
            // the array.
            string[] prop_collection = new string[] { PAssessmentItem.PropertyNameParentId };
            string[] values_collection = new string[] { rootOid.ToString() };
            string[] strsyms_collection = new string[] { "=" };
            List<PAssessmentItem> targetCollection = _IPAssessmentItemBll.FindListByPropertyHql(prop_collection, values_collection, strsyms_collection, "").ToList();
            string con = "";
            foreach (PAssessmentItem targe in targetCollection)
            {
                // Each top-level item's subtree is fetched on its own, and its descendants are
                // rendered from that list.
                List<PAssessmentItem> ListData = _IPAssessmentItemBll.GetPAssessmentItemChildNodeTree(targe.AssessmentItemOid).ToList();

                // GetItemChildrenNode returns objects with no commas between them. The Replace at
                // the end adds the commas, including between the parts that come from different
                // top-level items.
                con += GetItemChildrenNode(targe.AssessmentItemOid.ToString(), ListData);
            }

            con = con.Insert(0, "[");
            con = con.Insert(con.Length, "]");
            // With no top-level items, the result is the empty array "[]".
            return Content(con.ToString().Replace("}{", "},{"));
        }

        /// <summary>
        /// Recursively writes every item in ListData whose parent id string equals
        /// AssessmentItemOid. Items with children get a nodes array, and the rest get leafnode. The
        /// comparison is by Guid text, so both sides use the same lowercase D format from
        /// Guid.ToString.
        /// </summary>
        public string GetItemChildrenNode(string AssessmentItemOid, List<PAssessmentItem> ListData)
        {
            StringBuilder sb_sub_sub = new StringBuilder();

            foreach (PAssessmentItem item in ListData)
            {
                if (item.ParentId.ToString() == AssessmentItemOid)
                {
                    string strjson = "";
                    // Checking for children before writing decides the node's shape: nodes holds
                    // the result of recursing into the item, and leafnode marks items with no
                    // children.
                    if (ItemHasChildren(item.AssessmentItemOid.ToString(), ListData))
                    {
                        // Each level rescans the full ListData, so a subtree of N items costs
                        // about N×N comparisons. A cycle in ParentId would make this recurse
                        // without end.
                        strjson += "{\"text\":" + JsonText(item.Title) + ",\"orgid\":\"" + item.AssessmentItemOid + "\",\"pid\":\"" + item.ParentId + "\",\"nodes\":[" + GetItemChildrenNode(item.AssessmentItemOid.ToString(), ListData) + "]}";
                        sb_sub_sub.Append(strjson);
                    }
                    else
                    {
                        strjson += "{\"text\":" + JsonText(item.Title) + ",\"orgid\":\"" + item.AssessmentItemOid + "\",\"pid\":\"" + item.ParentId + "\",\"leafnode\":true}";
                        sb_sub_sub.Append(strjson);
                    }
                }
            }
            // Returns the sibling objects concatenated with no separator. The caller's final
            // Replace supplies the commas.
            return sb_sub_sub.ToString();
        }

        /// <summary>
        /// Reports whether any item in ListData has AssessmentItemOid as its parent. It compares by
        /// Guid string in the same way as GetItemChildrenNode.
        /// </summary>
        public bool ItemHasChildren(string AssessmentItemOid, List<PAssessmentItem> ListData)
        {
            bool flag = ListData.Any(i => i.ParentId.ToString() == AssessmentItemOid);

            return flag;
        }

        /// <summary>
        /// Produces a quoted and escaped JSON string literal for text built by hand. A null becomes
        /// "", so titles with quotes or backslashes keep the output valid.
        /// </summary>
        private static string JsonText(string value)
        {
            return JsonConvert.ToString(value ?? "");
        }


        #endregion

        #region 获取考核得分汇总

        /// <summary>
        /// Totals one department's scores on one assessment. totalscore and totalcount cover mapped
        /// items that have a detail row, and totalneedscore and totalfinish cover every mapped
        /// item. Example: items worth 10, 5 and 5, with two of them scored 8 and 4, give totalscore
        /// 12, totalneedscore 20, totalcount 2 and totalfinish 3.
        /// </summary>
        public ActionResult GetAssesstotalinfo(string KeyValue,string DepartOid)
        {
            string[] propertyname = new string[] { PAssessMentItemMap.PropertyNameAssessment_FK };
            string[] values = new string[] { KeyValue };
            string[] strsym = new string[] { "=" };
            // The same map-row lookup as the relation trees, so the totals cover exactly the items
            // those trees show.
            IList<PAssessMentItemMap> Maplist = _IPAssessmentItemMapBll.FindListByPropertyHql(propertyname, values, strsym, "");

            List<ItemTreeRelation> entity_group = new List<ItemTreeRelation>();
            List<Guid> haveGroup = new List<Guid>();
            // The items are grouped by parent in the same way as GetCommentRelation. The grouping
            // only decides the visit order here, and each mapped item is still counted once.
            foreach (PAssessMentItemMap s in Maplist)
            {
                PAssessmentItem item = _IPAssessmentItemBll.FindEntityByGet(s.AssessmentItem_FK);
                ItemTreeRelation entity = new ItemTreeRelation(s.AssessmentItem_FK, item.ParentId);
                entity_group.Add(entity);
                if (haveGroup.Contains(item.ParentId)) { }
                else
                {
                    haveGroup.Add(item.ParentId);
                }
            }
           
            // Nullable accumulators start at zero. Adding a null value to a double? makes the
            // total null from then on.
            double? score = 0;
            double? needscore = 0;
            int totalitem=0;
            int finishitems = 0;
            foreach (Guid parentId in haveGroup)
            {
               
                // The parent is loaded for each group but none of its values go into the totals.
                PAssessmentItem p_item = _IPAssessmentItemBll.FindEntityByGet(parentId);
                foreach (ItemTreeRelation entity in entity_group)
                {
                    if (parentId == entity.PItemId)
                    {
                        PAssessmentItem item = _IPAssessmentItemBll.FindEntityByGet(entity.ItemId);
                        string[] propertyname1 = new string[] { PAssessMentDetail.PropertyNameAssItem_FK, PAssessMentDetail.PropertyNameDepartmentOid };
                        string[] values1 = new string[] { item.AssessmentItemOid.ToString(), DepartOid };
                        string[] strsym1 = new string[] { "=", "=" };
                        // Looks up this item's detail rows for the department, with the same two
                        // conditions as GetCommentRelation.
                        IList<PAssessMentDetail> detailist = _IPAssessMentDetailBll.FindListByPropertyHql(propertyname1, values1, strsym1, "");
                        if (detailist.Count > 0)
                        {
                            // A scored item adds to both counters. When there are several detail
                            // rows, only the first row's AssScore is added.
                            totalitem++;
                            finishitems++;
                            score = score + detailist[0].AssScore;
                            needscore = needscore + item.Socre;
                        }
                        else
                        {
                            // An unscored item still counts toward totalfinish. Its maximum score
                            // is added with null treated as 0.
                            finishitems++;
                            needscore = needscore + (item.Socre ?? 0);
                        }

                    }
                }
                
               
            }
            var JsonData = new
            {
                totalscore = score,
                totalneedscore = needscore,
                totalcount = totalitem,
                totalfinish = finishitems

            };
            // The four totals are returned as one JSON object.
            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion

        #region 获取添加指标的详细信息

        /// <summary>
        /// Returns the view that matches the action name, with no model.
        /// </summary>
        public ActionResult EditClass()
        {
            return View();
        }
        #endregion
    }
}
