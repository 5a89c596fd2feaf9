/*
 * Serves JSON for assessment groups to list grids, dropdowns and the edit form, and saves groups,
 * their in-charge user, links from assessments to groups, and deletions. Read actions fetch groups
 * through the group service, then look up creator and in-charge names row by row through the user
 * service and the group-user map service. SubmitForm saves the group first and then the one map
 * row flagged IsInCharge for that group's id, which is the row ListJsonForGrid reads back as
 * applyForUserUserName. SubmitForm, SetConnectGroup and Delete catch every exception and answer
 * with a JsonMessage whose Success is false.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// _ITUserBll, CurrentUserId and CurrentLoginUser are not declared in this class and are
    /// inherited from PublicController.
    /// </summary>
    public class PAssessGroupController : PublicController
    {
        /// <summary>
        /// These service properties have public setters and no initializer, so they must be
        /// assigned before an action runs; every action except ConnectGroup dereferences at least
        /// one of them.
        /// </summary>
        public IPAssessGroupBll _IPAssessGroupBll { get; set; }
        public IPAssessGroupUserMapBll _IPAssessGroupUserMapBll { get; set; }
        public IPAssessmentBll _IPAssessmentBll { get; set; }
        #region 获取数据
        /// <summary>
        /// 查询列表展示
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="assessGroupOid"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string assessGroupOid)
        {
            // The row projection below is a deferred LINQ query, so costtim measures only the
            // group query. The per-row user and map lookups run later, when JsonHelper.ToJson
            // enumerates the rows.
            var watch = CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the service can fill in the total, page and records
            // values that jsonData sends back to the grid.
            IList<PAssessGroup> list =
                _IPAssessGroupBll
                .FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row also queries the map service for entries whose group key is this group's id
            // and whose IsInCharge is "1". It takes the first UserName, or "" when there is none.
            // A page of 20 groups therefore costs up to 20 user lookups and 20 map queries.
            var pageData = new
            {
                rows = from entity in list
                       select new
                       {
                           // An empty creator Guid yields "" without calling the user service; any
                           // other value triggers one lookup per row.
                           UserName = entity.Sys_Creater == null || entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           entity.AssessGroupOid,
                           entity.Name,
                           applyForUserUserName = _IPAssessGroupUserMapBll.FindListByPropertyHql(
                               new string[] {
                                     PAssessGroupUserMap.PropertyNameAssessGroup_FK,
                                     PAssessGroupUserMap.PropertyNameIsInCharge },
                               new string[] { entity.AssessGroupOid.ToString (), "1" },
                               new string[] { "=", "=" },
                               "").Select(m => m.UserName).FirstOrDefault() ?? "",
                           entity.Status,
                           entity.IDN,

                           entity.StartFlowFlag,
                           entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.EditUserId,
                           entity.IsTemp,
                           entity.IsChecked,
                           entity.IsValid,
                           entity.DelFlag,

                           entity.OrderNo,
                       }

            };

            // total, page and records are read after the ref call above, so they reflect the
            // paging the service applied.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtim = CommonHelper.TimerEnd(watch),
                rows = pageData.rows,
            };

            // Serializing enumerates rows, and that is when the per-row lookups actually execute.
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// 查询列表展示
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="assessGroupOid"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string assessGroupOid)
        {
            var watch = CommonHelper.TimerStart();

            // The rows come from FindSelfUnstartInfo. Apart from that, this action differs from
            // ListJsonForGrid only in leaving out the in-charge name column.
            IList<PAssessGroup> list =
                _IPAssessGroupBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var pageData = new
            {
                rows = from entity in list
                       select new
                       {
                           // This uses the same creator-name rule as ListJsonForGrid: "" for an
                           // empty Guid, otherwise one user lookup per row.
                           UserName = entity.Sys_Creater == null || entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           entity.AssessGroupOid,
                           entity.Name,
                           entity.Status,
                           entity.IDN,
                           entity.StartFlowFlag,
                           entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.EditUserId,
                           entity.IsTemp,
                           entity.IsChecked,
                           entity.IsValid,
                           entity.DelFlag,

                           entity.OrderNo,
                       }

            };

            // The paging values are read from jqgridparam after FindSelfUnstartInfo has updated it
            // by ref.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtim = CommonHelper.TimerEnd(watch),
                rows = pageData.rows,
            };

            return Content(JsonHelper.ToJson(jsonData));
        }


        /// <summary>
        /// 查询列表展示
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="AssessGroupOid"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string AssessGroupOid)
        {
            IList<PAssessGroup> list = new List<PAssessGroup>();
            // A non-empty AssessGroupOid selects the id lookup, so the dropdown can show one
            // preselected group. Null or "" falls back to the paged keyword search.
            if ((AssessGroupOid != null) && (AssessGroupOid != ""))
                list = _IPAssessGroupBll.FindListById(AssessGroupOid);
            else 
                list = _IPAssessGroupBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Only the bare array is returned; the paging totals written into jqgridparam are
            // dropped.
            var pageData = from entity in list
                           select new
                           {
                               // id and value both carry the group id, and text and name both
                               // carry its name.
                               id = entity.AssessGroupOid,
                               text = entity.Name,
                               value = entity.AssessGroupOid,
                               name = entity.Name
                           };
            return Content(JsonHelper.ToJson(pageData));
        }

        /// <summary>
        /// 获得我所在的组织
        /// </summary>
        /// <returns></returns>
        public ActionResult GetMyGroupList()
        {
            // This finds every map row that links the current user to a group, whether or not the
            // user is in charge of it.
            var list =
              _IPAssessGroupUserMapBll.FindListByPropertyHql(
                new String[] { PAssessGroupUserMap.PropertyNameUserId_FK },
                new String[] { CurrentUserId.ToString() },
                new string[] { "=" },
                ""
                );
            // Groups are loaded one at a time per map row and are not deduplicated, so a user
            // mapped twice to the same group gets that group twice.
            List<PAssessGroup> list2 = new List<PAssessGroup>();
            foreach (var item in list)
            {
                list2.Add(_IPAssessGroupBll.FindEntityByGet(item.AssessGroup_FK));
            }
            // The result has the text/value shape used by dropdowns.
            var pageData = from e in list2
                    select new
                    {
                        text = e.Name,
                        value = e.AssessGroupOid
                    };
            return Content(JsonHelper.ToJson(pageData));
        }

        #endregion

        #region 提交数据

        /// <summary>
        /// 读取列表页面的数据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PAssessGroup entity = new PAssessGroup();
            // A non-empty KeyValue must parse as a Guid. If it does not, Guid.Parse throws, and
            // this action has no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPAssessGroupBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PAssessGroup();
            }
            // For a new entity the null fallbacks supply display defaults: the current user's IDN,
            // true for the boolean flags, 0 for OrderNo, and DateTime.Now.ToString() for the
            // times. That last format depends on the server culture, unlike the fixed "yyyy-MM-dd
            // HH:mm:ss" format used for stored values.
            var jsonData = new
            {
                UserName = entity.Sys_Creater == null || entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                AssessGroupOid = entity.AssessGroupOid == null || entity.AssessGroupOid == default(Guid) ? default(Guid) : entity.AssessGroupOid,
                Name = (entity.Name == null ? "" : entity.Name),
                Status = (entity.Status == null ? "" : entity.Status),
                IDN = (entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN),
                StartFlowFlag = (entity.StartFlowFlag == null ? true : entity.StartFlowFlag),
                IsFlowEnd = (entity.IsFlowEnd == null ? true : entity.IsFlowEnd),
                Sys_CreateTime = entity.Sys_CreateTime == null ? System.DateTime.Now.ToString() : ((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == null || entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? System.DateTime.Now.ToString() : ((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == null || entity.EditUserId == default(Guid) ? default(Guid) : entity.EditUserId,

                IsTemp = (entity.IsTemp == null ? true : entity.IsTemp),
                IsChecked = (entity.IsChecked == null ? true : entity.IsChecked),
                IsValid = (entity.IsValid == null ? true : entity.IsValid),
                DelFlag = (entity.DelFlag == null ? true : entity.DelFlag),

                OrderNo = (entity.OrderNo == null ? 0 : entity.OrderNo)
            };
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }


        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue, PAssessGroup formT, String InCharge)
        {
            try
            {
                PAssessGroup actualt = new PAssessGroup();
                // The success message is chosen up front, from whether KeyValue is empty: add when
                // it is empty, edit otherwise.
                String sussessMessgae = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // For an edit the stored entity is loaded and only the fields set below are
                    // changed, so other columns keep their database values.
                    actualt = _IPAssessGroupBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    actualt.AssessGroupOid = Guid.NewGuid();
                }
                // Name is the only field taken from the posted form; IDN is always stamped from
                // the logged-in user.
                actualt.Name = formT.Name;
                actualt.IDN = CurrentLoginUser.IDN;
                // The creation time and creator are set only for a new group, so editing keeps the
                // original values.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    actualt.Sys_CreateTime = DateTime.Now;
                    actualt.Sys_Creater = CurrentUserId;
                }
                // The group is saved before the in-charge row is written. If InCharge fails to
                // parse below, the group stays saved and the response still reports failure.
                _IPAssessGroupBll.SaveOrUpdate(actualt);


                // This looks for the existing in-charge row of this group so that an edit reuses
                // its key instead of adding a second in-charge row.
                PAssessGroupUserMap pAssessGroupUserMap = _IPAssessGroupUserMapBll.FindListByPropertyHql(
                    new string[] {
                        PAssessGroupUserMap.PropertyNameAssessGroup_FK,
                        PAssessGroupUserMap.PropertyNameIsInCharge },
                    new string[] { actualt.AssessGroupOid.ToString(), "1" },
                    new string[] { "=", "=" },
                    "").FirstOrDefault();
                if (pAssessGroupUserMap == null)
                {
                    // A new map row gets a fresh key only when the group has no in-charge row yet.
                    pAssessGroupUserMap = new PAssessGroupUserMap();
                    pAssessGroupUserMap.AssGroupUserMap = Guid.NewGuid();
                }
                pAssessGroupUserMap.AssessGroup_FK = actualt.AssessGroupOid;
                pAssessGroupUserMap.IsInCharge = true;
                // InCharge must be a Guid string. Null or bad input makes Guid.Parse throw, and
                // the catch turns that into a Code "-1" message.
                pAssessGroupUserMap.UserId_FK = Guid.Parse(InCharge);
                pAssessGroupUserMap.UserName = _ITUserBll.FindEntityByGet(Guid.Parse(InCharge)).UserName;
                // These creation fields are overwritten on every save, including edits.
                pAssessGroupUserMap.Sys_CreateTime = DateTime.Now;
                pAssessGroupUserMap.Sys_Creater = CurrentUserId;
                pAssessGroupUserMap.IDN = CurrentLoginUser.IDN;
                var actuall = pAssessGroupUserMap;
                _IPAssessGroupUserMapBll.SaveOrUpdate(actuall);

                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = (sussessMessgae) };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // The exception message is appended to the failure text and sent back to the
                // client.
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 关联组
        /// <summary>
        /// This links an assessment to a group by setting the assessment's group key to KeyValue
        /// and saving it. Both ids must parse as Guids.
        /// </summary>
        public ActionResult SetConnectGroup(String KeyValue,String AssessmentOid)
        {
            try
            {
                // If the assessment lookup or either Guid.Parse throws, nothing is saved and the
                // catch returns Code "-3".
                PAssessment entity = _IPAssessmentBll.FindEntityByGet(Guid.Parse(AssessmentOid));
                entity.AssessmentGroup_FK = Guid.Parse(KeyValue);
                _IPAssessmentBll.SaveOrUpdate(entity);

                JsonMessage jsonMsg = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = "关联成功"
                };
                // This action serializes through JsonHelper.ToJson, while SubmitForm and Delete
                // use JsonMessage.ToString.
                return Content(JsonHelper.ToJson(jsonMsg));
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage
                {
                    Success = false,
                    Code = "-3",
                    Message = ex.Message
                };
                return Content(JsonHelper.ToJson(jsonMsg));
            }

        }
        #endregion

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool res = true;
                string resS = "删除失败。";
                // KeyValues is a comma-separated list of group Guids. An empty string splits into
                // one empty id, which Guid.Parse rejects, so the catch returns a failure message.
                string[] ids = KeyValues.Split(',');
                foreach (string id in ids)
                {
                    resS = "有被引用的地方，不能删除。";
                }
                if (res)
                {
                    // The ids are deleted one by one in list order. If one throws, the ids before
                    // it stay deleted and the rest are skipped.
                    foreach (string id in ids)
                    {
                        _IPAssessGroupBll.Delete(Guid.Parse(id));
                    }
                    resS = "删除成功。";
                }

                // On a run that finishes without an exception, resS ends as the delete-success
                // message.
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = (resS) };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // A null KeyValues or any id that fails to parse or delete ends up here with Code
                // "-1".
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

        #region 界面
        /// <summary>
        /// Returns the default view for this action, with no model.
        /// </summary>
        public ActionResult ConnectGroup()
        {
            return View();
        }
        #endregion
    }
}
