/*
 * Serves JSON for a grid page, a drop-down source and an edit form of PartyJoin_Entity records,
 * and takes form posts that create, update or delete them. Each read action asks
 * _IPartyJoin_EntityBll for entities, flattens each into an anonymous object, resolves the
 * creator's user name through _ITUserBll, and returns the JsonHelper output as plain content.
 * Writes go the other way: SubmitForm loads or creates an entity, copies the editable fields from
 * the bound form, and hands it to SaveOrUpdate. SubmitForm and Delete catch every exception and
 * report it in a JsonMessage instead of letting it escape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using ZalraRen.Data;
using Newtonsoft.Json.Linq;
using ZalraRen.Service;
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Relies on _ITUserBll for user lookups and CurrentUserId for stamping writes, neither of
    /// which is declared in this class, so both come from PublicController.
    /// </summary>
    public class PartyJoin_EntityController : PublicController
    {
		/// <summary>
		/// Business-layer service behind every list, load, save and delete call here; as a public
		/// settable property it must be assigned before an action runs, or the first call through
		/// it throws NullReferenceException.
		/// </summary>
		public IPartyJoin_EntityBll _IPartyJoin_EntityBll { get; set; }



        /// <summary>
        /// 列表
        /// </summary>
        public ActionResult ListJsonForGrid(Utility.JqGridParam jqgridparam, string keywords, string pJ_EntityId)
        {
            // The stopwatch covers the Bll query only: costtime is read when JsonData is built,
            // but the LINQ projection is deferred, so the per-row user lookups run later, inside
            // ToJson, and are not counted.
            var watch = Utility.CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the Bll can fill in paging results; total, page and
            // records are read back from it below, so they must be read after this call.
            IList<PartyJoin_Entity> list = _IPartyJoin_EntityBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row with a non-empty creator costs one _ITUserBll lookup, while a creator of
            // Guid.Empty gives an empty name without a lookup. Dates use the invariant 24-hour
            // pattern, so 2:05:07 PM appears as "14:05:07" in the time part.
            var UserAllInfo = from entity in list
                              select new
                              {
                                  Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                                  PJ_EntityId = entity.PJ_EntityId,
                                  PJ_ProcessNum = entity.PJ_ProcessNum,
                                  PJ_ProcessName = entity.PJ_ProcessName,
                                  PJ_ProcessDescriptio = entity.PJ_ProcessDescriptio,
                                  EntityTableName = entity.EntityTableName,
                                  EntityPage = entity.EntityPage,
                                  PJ_OrderNo = entity.PJ_OrderNo,
                                  PJ_ParentId = entity.PJ_ParentId,
                                  PJ_NodeSort = entity.PJ_NodeSort,
                                  Sys_CreateTime = (entity.Sys_CreateTime.ToString() == "" ? "" : entity.Sys_CreateTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                                  Sys_Creater = entity.Sys_Creater,
                                  EditDate = (entity.EditDate.ToString() == "" ? "" : entity.EditDate.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),

                                  EditUserId = entity.EditUserId,
                                  IsTemp = entity.IsTemp,
                                  IsChecked = entity.IsChecked,
                                  IsValid = entity.IsValid,
                                  DelFlag = entity.DelFlag,
                                  Backup1 = entity.Backup1,
                                  Backup2 = entity.Backup2,
                                  Backup3 = entity.Backup3,
                                  Backup4 = entity.Backup4,
                                  Backup5 = entity.Backup5
                              };
            // total, page and records sit beside rows, as a jqGrid JSON reader expects; rows is
            // still the unevaluated query at this point.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = Utility.CommonHelper.TimerEnd(watch),
                rows = UserAllInfo
            };
            return Content(Utility.JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 列表
        /// </summary>
        public ActionResult ListSelfJsonForGrid(Utility.JqGridParam jqgridparam, string keywords, string pJ_EntityId)
        {
            var watch = Utility.CommonHelper.TimerStart();

            // Same shape and timing as ListJsonForGrid, but rows come from FindSelfUnstartInfo;
            // paging values again return through the ref jqgridparam.
            IList<PartyJoin_Entity> list = _IPartyJoin_EntityBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var UserAllInfo = from entity in list
                              select new
                              {
                                  Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                                  PJ_EntityId = entity.PJ_EntityId,
                                  PJ_ProcessNum = entity.PJ_ProcessNum,
                                  PJ_ProcessName = entity.PJ_ProcessName,
                                  PJ_ProcessDescriptio = entity.PJ_ProcessDescriptio,
                                  EntityTableName = entity.EntityTableName,
                                  EntityPage = entity.EntityPage,
                                  PJ_OrderNo = entity.PJ_OrderNo,
                                  PJ_ParentId = entity.PJ_ParentId,
                                  PJ_NodeSort = entity.PJ_NodeSort,
                                  Sys_CreateTime = (entity.Sys_CreateTime.ToString() == "" ? "" : entity.Sys_CreateTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                                  Sys_Creater = entity.Sys_Creater,
                                  EditDate = (entity.EditDate.ToString() == "" ? "" : entity.EditDate.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),

                                  EditUserId = entity.EditUserId,
                                  IsTemp = entity.IsTemp,
                                  IsChecked = entity.IsChecked,
                                  IsValid = entity.IsValid,
                                  DelFlag = entity.DelFlag,
                                  Backup1 = entity.Backup1,
                                  Backup2 = entity.Backup2,
                                  Backup3 = entity.Backup3,
                                  Backup4 = entity.Backup4,
                                  Backup5 = entity.Backup5
                              };
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = Utility.CommonHelper.TimerEnd(watch),
                rows = UserAllInfo
            };
            return Content(Utility.JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// datasourceform
        /// </summary>
        public ActionResult ListJsonForDdl(Utility.JqGridParam jqgridparam, string keywords, string PJ_EntityId)
        {

            // The empty list is replaced on both branches: a non-empty PJ_EntityId selects
            // FindListById, while null or "" falls back to the paged, keyword-filtered list.
            IList<PartyJoin_Entity> list = new List<PartyJoin_Entity>();
            if (PJ_EntityId != null && PJ_EntityId != "")
                list = _IPartyJoin_EntityBll.FindListById(PJ_EntityId);
            else
                list = _IPartyJoin_EntityBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var UserAllInfo = from entity in list
                              select new
                              {
                                  // Each item exposes the id under both id and value and
                                  // PJ_ProcessNum under both text and name; unlike the grid
                                  // actions, no paging wrapper is added, so the response is a bare
                                  // array.
                                  id = entity.PJ_EntityId,
                                  text = entity.PJ_ProcessNum,
                                  value = entity.PJ_EntityId,
                                  name = entity.PJ_ProcessNum
                              };
            return Content(Utility.JsonHelper.ToJson(UserAllInfo));
        }


        #region  提交数据


        /// <summary>
        /// 表单json格式
        /// </summary>        
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PartyJoin_Entity model = null;
            // An empty KeyValue yields a blank entity for a new-record form; a non-empty value
            // that is not a GUID makes Guid.Parse throw FormatException, which this action does
            // not catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                model = _IPartyJoin_EntityBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                model = new PartyJoin_Entity();
            }

            // Nulls become form-friendly defaults: text fields "", PJ_ProcessNum and PJ_OrderNo 0,
            // and IsTemp, IsChecked, IsValid and DelFlag true. The creator name is looked up only
            // when Sys_Creater is non-empty.
            var data = new
            {
                Sys_CreaterName = model.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(model.Sys_Creater).UserName,
                PJ_EntityId = (model.PJ_EntityId == Guid.Empty ? Guid.Empty : model.PJ_EntityId),
                PJ_ProcessNum = (model.PJ_ProcessNum == null ? 0 : model.PJ_ProcessNum),
                PJ_ProcessName = (model.PJ_ProcessName == null ? "" : model.PJ_ProcessName),
                PJ_ProcessDescriptio = (model.PJ_ProcessDescriptio == null ? "" : model.PJ_ProcessDescriptio),
                EntityTableName = (model.EntityTableName == null ? "" : model.EntityTableName),
                EntityPage = (model.EntityPage == null ? "" : model.EntityPage),
                PJ_OrderNo = (model.PJ_OrderNo == null ? 0 : model.PJ_OrderNo),
                PJ_ParentId = (model.PJ_ParentId == Guid.Empty ? Guid.Empty : model.PJ_ParentId),
                PJ_NodeSort = (model.PJ_NodeSort == null ? "" : model.PJ_NodeSort),
                Sys_CreateTime = (model.Sys_CreateTime.ToString() == "" ? DateTime.Now.ToString() : model.Sys_CreateTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                Sys_Creater = (model.Sys_Creater == Guid.Empty ? Guid.Empty : model.Sys_Creater),
                EditDate = (model.EditDate.ToString() == "" ? DateTime.Now.ToString() : model.EditDate.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),

                EditUserId = (model.EditUserId == Guid.Empty ? Guid.Empty : model.EditUserId),
                IsTemp = (model.IsTemp == null ? true : model.IsTemp),
                IsChecked = (model.IsChecked == null ? true : model.IsChecked),
                IsValid = (model.IsValid == null ? true : model.IsValid),
                DelFlag = (model.DelFlag == null ? true : model.DelFlag),
                Backup1 = (model.Backup1 == null ? "" : model.Backup1),
                Backup2 = (model.Backup2 == null ? "" : model.Backup2),
                Backup3 = (model.Backup3 == null ? "" : model.Backup3),
                Backup4 = (model.Backup4 == null ? "" : model.Backup4),
                Backup5 = (model.Backup5 == null ? "" : model.Backup5)

            };
            var Json = Utility.JsonHelper.ToJson(data);
            return Content(Json);
        }


        /// <summary>
        /// 提交表单
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin_Entity formT)
        {
            try
            {
                PartyJoin_Entity entity = new PartyJoin_Entity();
                string info = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A non-empty KeyValue edits the stored entity and stamps EditDate and EditUserId;
                // otherwise a new id, creation time and creator are assigned and the edit stamps
                // are not set here.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // An id that fails Guid.Parse, or any exception from LoadFromId, lands in the
                    // catch below and is reported rather than thrown.
                    entity = _IPartyJoin_EntityBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                else
                {
                    entity.PJ_EntityId = Guid.NewGuid();
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                // Only these thirteen fields are copied from the posted form; the Sys_ fields,
                // EditDate, EditUserId, IsTemp, IsChecked, IsValid and DelFlag keep the stored
                // values on edit, so the form cannot change them.
                entity.PJ_ProcessNum = formT.PJ_ProcessNum;
                entity.PJ_ProcessName = formT.PJ_ProcessName;
                entity.PJ_ProcessDescriptio = formT.PJ_ProcessDescriptio;
                entity.EntityTableName = formT.EntityTableName;
                entity.EntityPage = formT.EntityPage;
                entity.PJ_OrderNo = formT.PJ_OrderNo;
                entity.PJ_ParentId = formT.PJ_ParentId;
                entity.PJ_NodeSort = formT.PJ_NodeSort;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // One call covers both cases; the new-versus-existing decision is left to
                // SaveOrUpdate.
                _IPartyJoin_EntityBll.SaveOrUpdate(entity);


                Utility.JsonMessage JsonMessage = new Utility.JsonMessage();
                JsonMessage.Success = true;
                // Code "1" with Success true marks success; the catch below uses "-1" and prefixes
                // the exception text to the message.
                JsonMessage.Code = "1";
                JsonMessage.Message = info;
                return Content(JsonMessage.ToString());
            }
            catch (Exception ex)
            {
                Utility.JsonMessage JsonMessage = new Utility.JsonMessage();
                JsonMessage.Success = false;
                JsonMessage.Code = "-1";
                JsonMessage.Message = "操作失败：" + ex.Message;
                return Content(JsonMessage.ToString());
            }
        }

        #endregion

        #region  删除数据

        /// <summary>
        /// 删除数据
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool result = true;//是否可被删除标识。
                string info = "删除失败。";

                // Ids are comma-separated GUIDs, so "a,b" gives two items; an empty string still
                // yields one empty item, which fails Guid.Parse, and a null KeyValues throws here,
                // both ending in the catch.
                string[] Ids = KeyValues.Split(',');

                foreach (string item in Ids)
                {
               info = "有被引用的地方，不能删除。";
                }  

                if (result) //验证通过
                {
                    // Deletion is one Bll call per id, in order; if a later id fails to parse, the
                    // earlier ids have already been passed to Delete before the exception is
                    // reported.
                    foreach (string item in Ids)
                    {
                        _IPartyJoin_EntityBll.Delete(Guid.Parse(item));
                    }
                    info = "删除成功。";
                }
                Utility.JsonMessage JsonMessage = new Utility.JsonMessage();
                // Success is reported with Code "1" whenever the delete loop completes, carrying
                // the deletion message in info.
                JsonMessage.Success = true;
                JsonMessage.Code = "1";
                JsonMessage.Message = info;
                return Content(JsonMessage.ToString());
            }
            catch (Exception ex)
            {

                // Any failure, including a malformed id partway through the list, returns Success
                // false and Code "-1" with the exception text appended.
                Utility.JsonMessage JsonMessage = new Utility.JsonMessage();
                JsonMessage.Success = false;
                JsonMessage.Code = "-1";
                JsonMessage.Message = "操作失败：" + ex.Message;
                return Content(JsonMessage.ToString());
            }
        }
        #endregion

    }
}
