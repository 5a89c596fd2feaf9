/*
 * Serves the trip-person records to a grid and drop-down front end as JSON text and takes form
 * posts to create, edit and delete them. The list actions fetch entities through the person
 * service, which also fills in paging totals on the shared grid parameter, then project each row
 * to a flat shape that carries creator name, formatted time and the linked trip application's id
 * and title. Saving copies a few form fields onto a loaded or new entity, resolves the department
 * name and the linked application, and saves. Writes report their result as a JsonMessage, with
 * code "1" for success and "-1" for a caught exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Service;
using ZalraRen.Models;
using ZalraRen.Data;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// 出差人员
    /// </summary>
    public class OABusiTripPersonController : PublicController
    {
        #region 依赖注入
        /// <summary>
        /// 增删查改
        /// </summary>
        public IOABusiTripPersonBll _IOABusiTripPersonBll { get; set; }

        /// <summary>
        /// Trip application service, used to resolve the linked application when saving and to list
        /// applications for the foreign-key drop-down.
        /// </summary>
        public IOABusiTripApplyBll _IOABusiTripApplyBll { get; set; }

        /// <summary>
        /// Dictionary service, used to turn a stored job-title code into its display name in the
        /// main grid.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        /// <summary>
        /// 组织机构接口
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        #endregion

        #region 获取
        /// <summary>
        /// 出差人员列表Json
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string OABusiTripApply_FK)
        {
            // The elapsed time comes back to the client as costtime.
            var Stopwatch = CommonHelper.TimerStart();
            //把模型中没有的字段排序去掉
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "OABusiTripApply_FKName")
            {
                // The grid sorts by the projected column name OABusiTripApply_FKName, which the
                // entity does not have; sorting on the linked application's BusiTripTitle gives
                // the same order.
                jqgridparam.sidx = "OABusiTripApply_FK.BusiTripTitle";
            }
            // Passed by ref because the service writes total, page and records back onto
            // jqgridparam, and those values go into the response below.
            var entities = _IOABusiTripPersonBll.FindListByForeignKeys(ref jqgridparam, keywords, OABusiTripApply_FK);

            // Select is deferred, so the per-row creator lookup and the dictionary lookup run
            // while ToJson enumerates rows, after costtime has been taken; costtime therefore does
            // not include them. A row whose creator is Guid.Empty gets an empty name and skips the
            // user lookup.
            var temp = entities.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OABusiTripPersonOID = entity.OABusiTripPersonOID,
                UserOID = entity.UserOID,
                UserName = entity.UserName,
                CON_JOB_TITLE = entity.CON_JOB_TITLE == null ? "" : _ITDicCfgBll.getDicNamebyCode("OABusiTripPersonCON_JOB_TITLE", entity.CON_JOB_TITLE),
                BillCheckLevel = entity.BillCheckLevel,
                AccountMoney = entity.AccountMoney,
                PersonDeptName = entity.PersonDeptName,
                PersonDivistionOID = entity.PersonDivistionOID,
                DivisionLeader = entity.DivisionLeader,
                Sys_Creater = entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime ==null?"": entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                OABusiTripPerson_Flag = entity.OABusiTripPerson_Flag,
                OABusiTripPerson_ActiveFlag = entity.OABusiTripPerson_ActiveFlag,
                OABusiTripApply_FKOID = entity.OABusiTripApply_FK == null ? Guid.Empty : entity.OABusiTripApply_FK.OABusiTripApplyOID,//FK字段
                OABusiTripApply_FKName = entity.OABusiTripApply_FK == null ? "" : entity.OABusiTripApply_FK.BusiTripTitle,//FK字段
            });
            // total, page and records are the values the service set on jqgridparam during the
            // query.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(Stopwatch),
                rows = temp
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 出差人员列表Json
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string OABusiTripApply_FK, string oABusiTripPersonOID)
        {
            // Same response shape as ListJsonForGrid, but rows come from the service's own-records
            // query with only the keywords filter.
            var Stopwatch = CommonHelper.TimerStart();
            // No sort-name remapping happens here, and CON_JOB_TITLE below is the stored code, not
            // translated through the dictionary as in ListJsonForGrid.
            var entities = _IOABusiTripPersonBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var temp = entities.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OABusiTripPersonOID = entity.OABusiTripPersonOID,
                UserOID = entity.UserOID,
                UserName = entity.UserName,
                CON_JOB_TITLE = entity.CON_JOB_TITLE,
                BillCheckLevel = entity.BillCheckLevel,
                AccountMoney = entity.AccountMoney,
                PersonDeptName = entity.PersonDeptName,
                PersonDivistionOID = entity.PersonDivistionOID,
                DivisionLeader = entity.DivisionLeader,
                Sys_Creater = entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                OABusiTripPerson_Flag = entity.OABusiTripPerson_Flag,
                OABusiTripPerson_ActiveFlag = entity.OABusiTripPerson_ActiveFlag,
                OABusiTripApply_FKOID = entity.OABusiTripApply_FK == null ? Guid.Empty : entity.OABusiTripApply_FK.OABusiTripApplyOID,//FK字段
                OABusiTripApply_FKName = entity.OABusiTripApply_FK == null ? "" : entity.OABusiTripApply_FK.BusiTripTitle,//FK字段
            });
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(Stopwatch),
                rows = temp
            };
            return Content(JsonHelper.ToJson(JsonData));
        }


        /// <summary>
        /// 返回Json(Ddl下拉框使用)
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OABusiTripApply_FK, string OABusiTripPersonOID)
        {
            // When an id is given, only that lookup is used and the paging and keyword arguments
            // are ignored; otherwise this is the same filtered query as the grid.
            IList<OABusiTripPerson> entitys = new List<OABusiTripPerson>();
            if (OABusiTripPersonOID != null && OABusiTripPersonOID != "")
                entitys = _IOABusiTripPersonBll.FindListById(OABusiTripPersonOID);
            else
                entitys = _IOABusiTripPersonBll.FindListByForeignKeys(ref jqgridparam, keywords, OABusiTripApply_FK);
            // Both name and value carry UserOID, while id and guid carry the record key.
            var temp = entitys.Select(entity => new
            {
                id = entity.OABusiTripPersonOID,
                name = entity.UserOID,
                guid = entity.OABusiTripPersonOID.ToString(),
                value = entity.UserOID,
            });
            return Content(JsonHelper.ToJson(temp));
        }
        #endregion

        #region 提交数据

        /// <summary>
        /// 返回实体Json
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty KeyValue yields a blank entity so the form gets defaults for a new record;
            // a value that is not a GUID makes Guid.Parse throw.
            OABusiTripPerson entity = null;
            if (!String.IsNullOrEmpty(KeyValue))
            {
                entity = _IOABusiTripPersonBll.LoadFromId(Guid.Parse(KeyValue));

            }
            else
            {
                entity = new OABusiTripPerson();
            }
            var temp = new
            {
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OABusiTripPersonOID = entity.OABusiTripPersonOID == Guid.Empty ? Guid.NewGuid() : entity.OABusiTripPersonOID,
                UserOID = entity.UserOID == null ? "" : entity.UserOID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                CON_JOB_TITLE = entity.CON_JOB_TITLE == null ? "" : entity.CON_JOB_TITLE,
                BillCheckLevel = entity.BillCheckLevel == null ? "" : entity.BillCheckLevel,
                AccountMoney = entity.AccountMoney.ToString() == ""?"0.0": entity.AccountMoney.ToString(),
                PersonDeptName = entity.PersonDeptName == null ? "" : entity.PersonDeptName,
                PersonDivistionOID = entity.PersonDivistionOID == null ? "" : entity.PersonDivistionOID,
                DivisionLeader = entity.DivisionLeader == null ? "" : entity.DivisionLeader,
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty,
                Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                OABusiTripPerson_Flag = !entity.OABusiTripPerson_Flag.HasValue ? true : entity.OABusiTripPerson_Flag,
                OABusiTripPerson_ActiveFlag = !entity.OABusiTripPerson_ActiveFlag.HasValue ? true : entity.OABusiTripPerson_ActiveFlag,
                OABusiTripApply_FKOID = entity.OABusiTripApply_FK == null ? Guid.Empty : entity.OABusiTripApply_FK.OABusiTripApplyOID,//FK字段
                OABusiTripApply_FKName = entity.OABusiTripApply_FK == null ? "" : entity.OABusiTripApply_FK.BusiTripTitle,//FK字段
            };
            string Json = JsonHelper.ToJson(temp);
            return Content(Json);
        }

        /// <summary>
        /// 提交数据(用于Insert和Update)
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OABusiTripPerson formT , string OABusiTripApply_FK)
        {
            try
            {

                // Only UserName, CON_JOB_TITLE, PersonDivistionOID, PersonDeptName and the
                // application link are set from the post; on edit other fields keep their stored
                // values, on insert they keep entity defaults.
                OABusiTripPerson entity = new OABusiTripPerson();
                // The message depends on KeyValue being exactly empty, while the branch below also
                // treats null as new.
                var result = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!String.IsNullOrEmpty(KeyValue))//编辑
                {
                    entity = _IOABusiTripPersonBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else//新增
                {
                    entity.OABusiTripPersonOID = Guid.NewGuid();
                }

                entity.UserName = formT.UserName;
                entity.CON_JOB_TITLE = formT.CON_JOB_TITLE;
                entity.PersonDivistionOID = formT.PersonDivistionOID;
                // The department name is read from the organization record rather than taken from
                // the form. A missing or non-GUID PersonDivistionOID, or no matching organization,
                // throws, and the catch returns code "-1" before anything is saved.
                var org = _ITOrganizeBll.FindEntityByGet(Guid.Parse(formT.PersonDivistionOID));
                entity.PersonDeptName = org.OrgName;
                // An empty OABusiTripApply_FK clears the link; otherwise the application is loaded
                // by id.
                entity.OABusiTripApply_FK = string.IsNullOrEmpty(OABusiTripApply_FK) ? null : _IOABusiTripApplyBll.LoadFromId(Guid.Parse(OABusiTripApply_FK));

                _IOABusiTripPersonBll.SaveOrUpdate(entity);

                var Json = new JsonMessage { Success = true, Code = "1", Message = result };
                return Content(Json.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including GUID parse failures, becomes a failure message carrying
                // the exception text.
                var Json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(Json.ToString());
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除数据(用于删除,可删除多个 Id 用,分割)
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool Success = true;
                string Message = "删除失败。";//成功后提示信息
                // Ids are comma-separated GUID strings, for example "a,b" deletes two records in
                // order.
                string[] Ids = KeyValues.Split(',');

                foreach (string Id in Ids)
                {
                    Message = "有被引用的地方，不能删除。";
                }

                if (Success)
                {
                    // Each id is parsed and deleted one at a time; if one fails to parse, the ids
                    // before it have already been passed to Delete when the catch runs.
                    foreach (string Id in Ids)
                    {
                        _IOABusiTripPersonBll.Delete(Guid.Parse(Id));//删除
                    }

                    Message = "删除成功。";
                }

                var Json = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(Json.ToString());
            }
            catch (Exception ex)
            {
                var Json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(Json.ToString());
            }
        }

        #endregion

        #region 验证数据

        /// <summary>
        /// 验证输入的参数是否存在(检测用户名、机构代码是否存在)
        /// </summary>
        /// <param name="recValue">参数</param>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {
            string Code = "0";
            // Returns code "1" when some record already has recValue in fieldName, otherwise "0".
            if (_IOABusiTripPersonBll.CheckFieldValueExist<OABusiTripPerson>(fieldName, recValue))
            {
                Code = "1";
            }
            var Json = new JsonMessage { Code = Code };
            return Content(Json.ToString());
        }

        /// <summary>
        /// 检测在某对象范围内 属性是否存在且值相同（可限制对象查询范围） 检测机构下员工账号是否存在
        /// </summary>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            string Code = "0";
            // Same check as IsFieldValueExist, but limited to records whose ScropFieldName equals
            // ScropFieldVal, with filterWhere passed through to the service.
            if (_IOABusiTripPersonBll.CheckFieldValueExistInScrop<OABusiTripPerson>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
            {
                Code = "1";
            }
            var Json = new JsonMessage { Code = Code };
            return Content(Json.ToString());
        }

        #endregion

        #region 外键下拉的操作

        #region OABusiTripApply_FK
        /// <summary>
        /// 返回Json(OABusiTripApply_FK外键对象使用)
        /// </summary>
        public ActionResult OABusiTripApply_FKListJsonForDdl(JqGridParam jqgridparam, string keywords, string OABusiTripApplyOID)
        {
            // With an application id, only that record is listed; otherwise a keyword search uses
            // the grid paging parameters.
            IList<OABusiTripApply> entitys = new List<OABusiTripApply>();
            if (OABusiTripApplyOID != null && OABusiTripApplyOID != "")
                entitys = _IOABusiTripApplyBll.FindListById(OABusiTripApplyOID);
            else
                entitys = _IOABusiTripApplyBll.FindListByKeyWords(ref jqgridparam, keywords);
            // Both name and value carry the application title, so the drop-down shows and submits
            // the title, with the key in id and guid.
            var temp = entitys.Select(entity => new
            {
                id = entity.OABusiTripApplyOID,
                name = entity.BusiTripTitle,
                guid = entity.OABusiTripApplyOID.ToString(),
                value = entity.BusiTripTitle,
            });
            return Content(JsonHelper.ToJson(temp));
        }
        #endregion

        #endregion

    }
}
