/*
 * Serves the JSON endpoints and views for the 阵地建设 records, with every database read and write
 * going through one injected business-layer object. The grid and dropdown actions pass jqGrid
 * paging state by reference so the business layer can fill in totals. Each grid row becomes an
 * anonymous object with string-formatted dates, serialized with JsonHelper. EntityJson supplies a
 * filled-in form, including a freshly generated key for a new record, and SubmitForm saves the
 * posted form under that key. SubmitForm and Delete check the record's CompanyID against the
 * logged-in user's before writing, and the top-flag and view-count actions update single fields of
 * one loaded record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;

using ZalraRen.Utility;
using ZalraRen.Service;
using ZalraRen.Data;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
   /// <summary>
   /// Relies on members it does not declare: _ITUserBll, CurrentLoginUser and CurrentUserId come
   /// from the PublicController base class. Every write action takes its company, branch and IDN
   /// values from CurrentLoginUser, so a request needs a logged-in user.
   /// </summary>
   public class PPositionConstructionController : PublicController
    {
		#region 属性注入

		/// <summary>
		/// Public and settable so the dependency container can assign it after construction. Every
		/// action calls through it, so it must be set before any request runs.
		/// </summary>
		public IPPositionConstructionBll _IPPositionConstructionBll { get; set; }

		#endregion

        #region Json数据源
        /// <summary>
        /// 获取阵地建设实体列表Json
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string orgID)
        {

            // Started before the query so that costtime in the response covers the database call
            // and the row projection.
            Stopwatch sw = CommonHelper.TimerStart();
            // The search arrays are matched by position: column i is compared with value i using
            // operator i. All three arrays must keep the same length and order.
            string[] _searchColumn = new string[] { PPositionConstruction.PropertyNameTitle
                                                    ,PPositionConstruction.PropertyNameCompanyID
                                                    ,PPositionConstruction.PropertyNameOrgId
                                                    };
            // The company filter always uses the logged-in user's CompanyID, not a client value,
            // so the grid only lists rows from that user's company. Keywords and orgID come
            // straight from the request.
            string[] _searchValue = new string[] { keywords,CurrentLoginUser.CompanyID.ToString(),orgID};
            // The title uses "like" for a partial match, while the company and organisation ids
            // must match exactly.
            string[] _searchOper = new string[] { "like", "=","=" };
            // jqgridparam is passed by ref because the business layer writes total, page and
            // records back into it. Those fields must be read after this call, as the JSON below
            // does.
            IList<PPositionConstruction> listppc = _IPPositionConstructionBll.FindListByPropertyHql(ref jqgridparam, _searchColumn, _searchValue, _searchOper);
            
           // Rows with a non-empty Sys_Creater each cost one extra user lookup to get the
           // creator's name. An empty Guid gives "". Null dates become "" rather than null.
           // NewsTime here is date-only, while ListSelfJsonForGrid uses the full timestamp.
           var JsonData = new
            {
              
               total = jqgridparam.total, 
               page = jqgridparam.page, 
               records = jqgridparam.records, 
               costtime = CommonHelper.TimerEnd(sw), 
               rows = listppc.Select(entity => new
               {
                  sys_creater=entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "" ,
                  PositionConstructionOID=entity.PositionConstructionOID,
                  Title=entity.Title,
                  PositionConstructionContent=entity.PositionConstructionContent,
                  Type=entity.Type,
                  IsPublic=entity.IsPublic,
                  IsTop = entity.IsTop,
                  NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                  CanComment=entity.CanComment,
                  Score=entity.Score,
                  RealScore=entity.RealScore,
                  HitRate=entity.HitRate,
                  PV=entity.PV,
                  GoodHit=entity.GoodHit,
                  BadHit=entity.BadHit,
                  Status=entity.Status,
                  IDN=entity.IDN,
                  StartFlowFlag=entity.StartFlowFlag,
                  IsFlowEnd=entity.IsFlowEnd,
                  Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                  Sys_Creater=entity.Sys_Creater,
                  EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                  EditUserId=entity.EditUserId,
                  IsTemp=entity.IsTemp,
                  IsChecked=entity.IsChecked,
                  IsValid=entity.IsValid,
                  DelFlag=entity.DelFlag,
                  OrderNo=entity.OrderNo,
                  Backup1=entity.Backup1,
                  Backup2=entity.Backup2,
                  Backup3=entity.Backup3,
                  Backup4=entity.Backup4,
                  Backup5=entity.Backup5,
               })
            
            };
            // Returns the serialized text through Content rather than a JsonResult.
            return Content(JsonHelper.ToJson(JsonData));
        }



        /// <summary>
        /// 获取阵地建设实体列表Json
        /// </summary>
        /// <param name="keywords">关键词</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string positionConstructionOID)
        {

            // Same timing pattern as ListJsonForGrid: the elapsed time is taken when the anonymous
            // object is built.
            Stopwatch sw = CommonHelper.TimerStart();
            // Only keywords and the paging state reach the query. The business method chooses the
            // rows itself, with no company or organisation arrays built here.
            IList<PPositionConstruction> listppc = _IPPositionConstructionBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Adds optorgname and optorgid to the row shape used by ListJsonForGrid, so the client
            // can show the owning branch. NewsTime keeps hours, minutes and seconds.
            var JsonData = new
            {

                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = listppc.Select(entity => new
                {
                    sys_creater = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                    PositionConstructionOID = entity.PositionConstructionOID,
                    Title = entity.Title,
                    PositionConstructionContent = entity.PositionConstructionContent,
                    Type = entity.Type,
                    IsPublic = entity.IsPublic,
                    optorgname = entity.OrgName,
                    optorgid = entity.OrgId,
                    IsTop = entity.IsTop,
                    NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    CanComment = entity.CanComment,
                    Score = entity.Score,
                    RealScore = entity.RealScore,
                    HitRate = entity.HitRate,
                    PV = entity.PV,
                    GoodHit = entity.GoodHit,
                    BadHit = entity.BadHit,
                    Status = entity.Status,
                    IDN = entity.IDN,
                    StartFlowFlag = entity.StartFlowFlag,
                    IsFlowEnd = entity.IsFlowEnd,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = entity.Sys_Creater,
                    EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                })

            };
            // Serializes the paging fields and the projected rows in one object, in the layout
            // jqGrid reads.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Json数据源Ddl
        /// </summary>
        /// <param name="PositionConstructionOID">主键值</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PositionConstructionOID)
        {
            // The empty list is replaced on both branches below; it only gives the variable a
            // starting value.
            IList<PPositionConstruction> list = new List<PPositionConstruction>();
            // A non-empty key loads just that record, for example to preselect the current value.
            // Otherwise the keyword search with paging runs. Both null and "" count as "no key".
            if (PositionConstructionOID != null && PositionConstructionOID != "")
                list = _IPPositionConstructionBll.FindListById(PositionConstructionOID);
            else list = _IPPositionConstructionBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // id and selectvalue both carry the key, and text and selecttext both carry the title,
            // so either pair of names can feed the dropdown.
            var obj = list.Select(entity => new { id = entity.PositionConstructionOID, text = entity.Title, selectvalue = entity.PositionConstructionOID, selecttext = entity.Title });
            //获取Json对象  
            return Content(JsonHelper.ToJson(obj));
        }
        #endregion

        #region 提交数据

        #region EntityJson

        /// <summary>
        ///获取实体Json对象
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty KeyValue means "new record". Any other value must parse as a Guid, or
            // Guid.Parse throws.
            PPositionConstruction entity = null;
            if (KeyValue != "")
            {
                entity = _IPPositionConstructionBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // The blank entity has no values set, so every fallback in the projection below
                // applies.
                entity = new PPositionConstruction();
            }

            // Fills each missing value with a form default: "" for strings, 0 for numbers, true
            // for most flags, and the user's IDN. A blank entity gets Guid.NewGuid() as its key.
            // That key is what SubmitForm later receives and uses to create the row. Missing dates
            // fall back to DateTime.Now.ToString(), which uses the server culture's default format
            // instead of the fixed yyyy-MM-dd HH:mm:ss pattern.
            var JsonData = new
            {
                sys_creater = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PositionConstructionOID = entity.PositionConstructionOID != default(Guid) ? entity.PositionConstructionOID : Guid.NewGuid(),
                Title = entity.Title != null ? entity.Title : "",
                PositionConstructionContent = entity.PositionConstructionContent != null ? entity.PositionConstructionContent : "",
                OrgId = entity.OrgId != default(Guid) ? entity.OrgId : default(Guid),
                OrgName = entity.OrgName != null ? entity.OrgName : "",
                Type = entity.Type.HasValue ? entity.Type : 0,
                IsPublic = entity.IsPublic.HasValue ? entity.IsPublic : true,
                IsTop = entity.IsTop.HasValue ? entity.IsTop : true,
                NewsTime = entity.NewsTime != null ? entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                CanComment = entity.CanComment.HasValue ? entity.CanComment : true,
                Score = entity.Score.HasValue ? entity.Score : 0d,
                RealScore = entity.RealScore.HasValue ? entity.RealScore : 0d,
                HitRate = entity.HitRate.HasValue ? entity.HitRate : 0,
                PV = entity.PV.HasValue ? entity.PV : 0,
                GoodHit = entity.GoodHit.HasValue ? entity.GoodHit : 0,
                BadHit = entity.BadHit.HasValue ? entity.BadHit : 0,
                Status = entity.Status != null ? entity.Status : "",
                IDN = entity.IDN.HasValue ? entity.IDN : CurrentLoginUser.IDN,
                StartFlowFlag = entity.StartFlowFlag != null ? entity.StartFlowFlag : true,
                IsFlowEnd = entity.IsFlowEnd != null ? entity.IsFlowEnd : true,
                Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater != default(Guid) ? entity.Sys_Creater : default(Guid),
                EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = entity.EditUserId != default(Guid) ? entity.EditUserId : default(Guid),
                IsTemp = entity.IsTemp.HasValue ? entity.IsTemp : true,
                IsChecked = entity.IsChecked.HasValue ? entity.IsChecked : true,
                IsValid = entity.IsValid.HasValue ? entity.IsValid : true,
                DelFlag = entity.DelFlag.HasValue ? entity.DelFlag : true,
                OrderNo = entity.OrderNo.HasValue ? entity.OrderNo : 0,
                Backup1 = entity.Backup1 != null ? entity.Backup1 : "",
                Backup2 = entity.Backup2 != null ? entity.Backup2 : "",
                Backup3 = entity.Backup3 != null ? entity.Backup3 : "",
                Backup4 = entity.Backup4 != null ? entity.Backup4 : "",
                Backup5 = entity.Backup5 != null ? entity.Backup5 : "",
            };
            // The client loads this object into the edit form.
            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion


        #region SubmitForm

        /// <summary>
        /// 提交表单数据
        /// </summary>
        /// <param name="KeyValue">主键值，String类型</param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PPositionConstruction formT)
        {
            // Any exception in lookup, parsing or saving ends in the catch below. The client then
            // gets a failure message carrying the exception text instead of an error page.
            try
            {
                // The success text is chosen only from whether KeyValue is empty, before the
                // database lookup decides between insert and update.
                string message = (KeyValue == "" ? "新增成功。" : "编辑成功。");

                IList<PPositionConstruction> listPPC = new List<PPositionConstruction>();
                PPositionConstruction item = new PPositionConstruction();
                //1.根据KeyValue从数据库中获取实体对象:如果有就是编辑;如果没有就是新增
                string[] propertyNames = new string[] { PPositionConstruction.PropertyNamePositionConstructionOID };
                // The posted key is compared for equality with the primary key column, so at most
                // the matching row comes back.
                string[] propertyValues = new string[] { KeyValue };
                string[] oper = new string[] { "=" };

                // The trailing "" is passed as the fourth argument to the business call. No paging
                // object is involved, unlike the grid overload.
                listPPC = _IPPositionConstructionBll.FindListByPropertyHql(propertyNames, propertyValues, oper, "");
                // No row means insert. The new row takes its key from KeyValue, which must
                // therefore parse as a Guid; an empty or malformed key throws here and goes to the
                // catch.
                if (listPPC.Count == 0)
                {
                    //2.如果实体对象不存在：才初始化值
                    item = new PPositionConstruction();
                    item.PositionConstructionOID = Guid.Parse(KeyValue);
                    // PV, creation time and creator are set only on insert. The copy step below
                    // never touches them, so edits keep their stored values.
                    item.PV = 0;
                    item.Sys_CreateTime = DateTime.Now;
                    item.Sys_Creater = CurrentUserId;//当前用户的ID
                }
                else
                {
                    // Editing an existing row is refused before any field changes if the row
                    // belongs to another company.
                    item = listPPC.FirstOrDefault();
                    if (item.CompanyID != CurrentLoginUser.CompanyID)
                    {
                        JsonMessage jmDenied = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：无权编辑该记录。" };
                        // Returns early, so SaveOrUpdate never runs for a denied edit.
                        return Content(jmDenied.ToString());
                    }
                }

                //3.直接修改实体对象的值 
                item.Title = formT.Title;
                // Only these content fields come from the posted form. Key, PV, creator and
                // creation time stay as loaded or as set above.
                item.PositionConstructionContent = formT.PositionConstructionContent;
                item.Type = formT.Type;
                item.IsPublic = formT.IsPublic;
                item.IsTop = formT.IsTop;
                item.NewsTime = formT.NewsTime;
                // CompanyID, IDN, OrgId and OrgName are always overwritten from the logged-in
                // user. Saving an existing record therefore moves it to the editor's party branch.
                item.CompanyID = CurrentLoginUser.CompanyID;
                item.CanComment = formT.CanComment;
                item.Score = formT.Score;
                item.RealScore = formT.RealScore;
                item.HitRate = formT.HitRate;
                item.GoodHit = formT.GoodHit;
                item.BadHit = formT.BadHit;
                item.Status = formT.Status;
                item.IDN = CurrentLoginUser.IDN; ;
                // Both workflow flags are reset to false on every save, for new and edited records
                // alike.
                item.StartFlowFlag = false;
                item.IsFlowEnd = false;
                item.OrgId = CurrentLoginUser.PartyBranch_FK;
                item.OrgName = CurrentLoginUser.PartyBranchName;

                //4.调用BLL提供的保存方法，同步更新到数据库
                _IPPositionConstructionBll.SaveOrUpdate(item);

                // Code "1" marks success and "-1" marks failure, matching the other actions.
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = message };
  
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }

        }
        #endregion

        #endregion


        #region 删除操作
        #region Delete
        /// <summary>
        /// Expects a comma-separated list of Guid keys, such as "a,b", which Split turns into two
        /// entries.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                // delflag stays true only if every key passes the ownership check. This makes
                // deletion all-or-nothing with respect to ownership.
                bool delflag = true;
                string message = "删除失败。";
                string[] KeyValue = KeyValues.Split(',');

                // The first pass only checks ownership and deletes nothing. If one record out of
                // three belongs to another company, the loop breaks and none of the three is
                // deleted.
                foreach (string value in KeyValue)
                {
                    message = "有被引用的地方，不能删除。";
                    PPositionConstruction owned = _IPPositionConstructionBll.FindEntityByGet(Guid.Parse(value));
                    // A key with no matching record (owned == null) passes the check. Only a
                    // record whose company differs stops the batch.
                    if (owned != null && owned.CompanyID != CurrentLoginUser.CompanyID)
                    {
                        delflag = false;
                        message = "无权删除该记录。";
                        break;
                    }
                }

                if (delflag)
                {
                    // The second pass runs only after every key has been checked. Each key is
                    // parsed again and deleted one by one.
                    foreach (string value in KeyValue)
                    {                        
						_IPPositionConstructionBll.Delete(Guid.Parse(value));
                    }
                    message = "删除成功。";
                }
                // Success is true both when the records were deleted and when ownership stopped
                // the batch. The two outcomes differ only in Message.
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = message };
                return Content(jm.ToString());

            }
            catch (Exception ex)
            {
                // A key that does not parse as a Guid, or a failing delete, lands here. Records
                // deleted earlier in the second pass are not restored by this code.
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }

        }
        #endregion 
        #endregion

        #region 附属操作
        /// <summary>
        /// 置顶
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns></returns>
        public ActionResult SetTop(string KeyValue)
        {

            // Loads the record by key. KeyValue must be a valid Guid.
            PPositionConstruction entity = _IPPositionConstructionBll.FindEntityByGet(Guid.Parse(KeyValue));
            // IsTop is compared with true, so null counts as "not on top". A record with IsTop
            // null is set to true and reported as a success.
            if (entity.IsTop == true)
            {
                JsonMessage jmsg=new JsonMessage();
                jmsg.Success=false;
                // "-2" marks a refusal because the flag already has the requested state, as
                // distinct from "-1" failures elsewhere.
                jmsg.Code="-2";
                jmsg.Message="阵地建设已经置顶，不能再次设置置顶！";

                return Content(
           JsonHelper.ToJson(jmsg));
            }
            // Only IsTop changes, and the whole loaded entity is saved back.
            entity.IsTop = true;

            _IPPositionConstructionBll.SaveOrUpdate(entity);

            JsonMessage jmsg2 = new JsonMessage();
            jmsg2.Success = true;
            jmsg2.Code = "1";
            jmsg2.Message = "阵地建设已置顶！";

            return Content(
       JsonHelper.ToJson(jmsg2));


        }

        /// <summary>
        /// 取消置顶
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns></returns>
        public ActionResult CancelTop(string KeyValue)
        {

            PPositionConstruction entity = _IPPositionConstructionBll.FindEntityByGet(Guid.Parse(KeyValue));
            // Only an explicit false counts as "not on top". A null IsTop passes, so it becomes
            // false and is reported as cancelled. Both SetTop and CancelTop succeed on a null
            // flag.
            if (entity.IsTop == false)
            {
                JsonMessage jmsg = new JsonMessage();
                jmsg.Success = false;
                jmsg.Code = "-2";
                jmsg.Message = "阵地建设未置顶，不能取消置顶";

                return Content(
           JsonHelper.ToJson(jmsg)); ;
            }
            // Mirrors SetTop: the flag is changed and the full entity is saved through the same
            // SaveOrUpdate call.
            entity.IsTop = false;

            _IPPositionConstructionBll.SaveOrUpdate(entity);

            JsonMessage jmsg2 = new JsonMessage();
            jmsg2.Success = true;
            jmsg2.Code = "1";
            jmsg2.Message = "阵地建设已取消置顶";

            return Content(
       JsonHelper.ToJson(jmsg2)); ;


        }

        /// <summary>
        /// 浏览数
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns></returns>
        public ActionResult AddRead(string KeyValue)
        {
            PPositionConstruction entity = _IPPositionConstructionBll.FindEntityByGet(Guid.Parse(KeyValue));
            // PV is nullable. A stored value of 5 becomes 6, while a null PV stays null under C#'s
            // lifted addition. Rows created by SubmitForm start at 0.
            entity.PV = entity.PV + 1;
            // Loading, incrementing and saving are separate steps. Two requests that read the same
            // PV before either save will both write the same value.
            _IPPositionConstructionBll.SaveOrUpdate(entity);


            // The reply always reports success once the save returns. Exceptions here are not
            // caught by this action.
            JsonMessage jmsg = new JsonMessage();
            jmsg.Success = true;
            jmsg.Code = "1";
            jmsg.Message = "Read++";

            return Content(
       JsonHelper.ToJson(jmsg)); ;
        }
        #endregion


        #region 视图功能

        /// <summary>
        /// Returns the list page. Its grid data comes from the JSON actions above.
        /// </summary>
        public ActionResult PPCList()
        {
            return View();
        }
        /// <summary>
        /// Returns the detail page, which can load its record through EntityJson and bump the view
        /// count through AddRead.
        /// </summary>
        public ActionResult PPCDetail()
        {
            return View();}

        #endregion
    }
}
