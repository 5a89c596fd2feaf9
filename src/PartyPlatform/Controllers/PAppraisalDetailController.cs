/*
 * Serves JSON for appraisal detail records, one per appraised user, appraiser and appraisal, to
 * jqGrid tables, dropdowns and forms, and saves, scores and deletes those records. The list
 * actions share one pattern: start a timer, pass the grid parameters by ref to the service so it
 * can fill in paging totals, project each entity into an anonymous row, and wrap the rows with
 * total, page, records and elapsed time. GetEntityByUserIDAndAppraiserOid renders an appraisal's
 * item tree through the recursive TreeGridJson, which numbers nodes with the lft and rgt counters.
 * SubmitSoneAppraisl turns an ampersand-separated answer string into good, pass and unpass counts
 * on the matching record.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.UI;
using System.Linq.Expressions;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Data;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	/// <summary>
	/// Members used below but not declared here, such as _ITUserBll, CurrentUserId and
	/// CurrentLoginUser, are inherited from PublicController.
	/// </summary>
	public class PAppraisalDetailController : PublicController
	{
		/// <summary>
		/// The three service properties are public and settable, so they are assigned from outside
		/// the controller before any action runs.
		/// </summary>
		public IPAppraisalDetailBll _IPAppraisalDetailBll { get; set; }
		// 评议对象
		public IPAppraisalBll _IPAppraisalBll { get; set; }
		// 评议项目
		public IPAppraisalItemBll _IPAppraisalItemBll { get; set; }

		/// <summary>
		/// Counter for the tree-grid "lft" value: it starts at 1 and goes up by one for each node
		/// TreeGridJson writes, so nodes are numbered in pre-order. As an instance field it keeps
		/// counting across every TreeGridJson call on the same controller instance.
		/// </summary>
		private int lft = 1;
		/// <summary>
		/// Counter for the tree-grid "rgt" value: it starts at 1000000 and goes down by one per
		/// node. The first node gets rgt 1000000 and the second 999999, so each rgt stays above
		/// every lft for any tree smaller than that.
		/// </summary>
		private int rgt = 1000000;


    #region 获取列表

    /// <summary>
    /// 获取列表
    /// </summary>
    public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PAppraisal_FK, string pAppraisalDetailOID)
    {
      Stopwatch watch = CommonHelper.TimerStart();

      // The grid sorts by the display column PAppraisal_FKName, which is not a mapped property, so
      // it is swapped for the navigation path to the appraisal title before the query builds its
      // ORDER BY.
      if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "PAppraisal_FKName")
      {
        jqgridparam.sidx = "PAppraisal_FK.Title";
      }

      //接收数据
      IList<PAppraisalDetail> list = _IPAppraisalDetailBll.FindListByForeignKeys(ref jqgridparam, keywords, PAppraisal_FK);
      // FindListByForeignKeys has already written total, page and records into jqgridparam through
      // ref, so outData below can read them. Each row with a non-empty creator does one user
      // lookup, and dates are formatted with the invariant culture so the text does not depend on
      // server settings.
      var json = list.Select(entity =>
        new
        {
          Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
          entity.PAppraisalDetailOID,
          entity.UserID,
          entity.UserName,
          entity.PAppraisalItemPrice,
          entity.GoodNo,
          entity.PassNo,
          entity.UnPassNo,
          entity.AppraisalLevel,
          entity.Status,
          entity.IDN,
          entity.StartFlowFlag,
          entity.IsFlowEnd,
          Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
          entity.Sys_Creater,
          EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
          entity.EditUserId,
          entity.IsTemp,
          entity.IsChecked,
          entity.IsValid,
          entity.DelFlag,
          entity.OrderNo,
          entity.Backup1,
          entity.Backup2,
          entity.Backup3,
          entity.Backup4,
          entity.Backup5,
          PAppraisal_FK = entity.PAppraisal_FK == null ? Guid.Empty : entity.PAppraisal_FK.PAppraisalOID,
          PAppraisal_FKName = entity.PAppraisal_FK == null ? "" : entity.PAppraisal_FK.Title,
        });
      var outData = new
      {
        total = jqgridparam.total,
        page = jqgridparam.page,
        records = jqgridparam.records,
        costtime = CommonHelper.TimerEnd(watch),
        rows = json
      };

      //返回列表Json
      return Content(JsonHelper.ToJson(outData));
    }

    #endregion

    #region 获取个人未发起的信息列表

    /// <summary>
    /// 获取列表
    /// </summary>
    public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string PAppraisal_FK, string pAppraisalDetailOID)
    {
      // Only keywords reaches the query. The PAppraisal_FK and pAppraisalDetailOID arguments are
      // accepted but not used.
      Stopwatch watch = CommonHelper.TimerStart();

      //接收数据
      IList<PAppraisalDetail> list = _IPAppraisalDetailBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
      var json = list.Select(entity =>
        new
        {
          Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
          entity.PAppraisalDetailOID,
          entity.UserID,
          entity.UserName,
          entity.PAppraisalItemPrice,
          entity.GoodNo,
          entity.PassNo,
          entity.UnPassNo,
          entity.AppraisalLevel,
          entity.Status,
          entity.IDN,
          entity.StartFlowFlag,
          entity.IsFlowEnd,
          Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
          entity.Sys_Creater,
          EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
          entity.EditUserId,
          entity.IsTemp,
          entity.IsChecked,
          entity.IsValid,
          entity.DelFlag,
          entity.OrderNo,
          entity.Backup1,
          entity.Backup2,
          entity.Backup3,
          entity.Backup4,
          entity.Backup5,
          PAppraisal_FK = entity.PAppraisal_FK == null ? Guid.Empty : entity.PAppraisal_FK.PAppraisalOID,
          PAppraisal_FKName = entity.PAppraisal_FK == null ? "" : entity.PAppraisal_FK.Title,
        });
      var outData = new
      {
        total = jqgridparam.total,
        page = jqgridparam.page,
        records = jqgridparam.records,
        costtime = CommonHelper.TimerEnd(watch),
        rows = json
      };

      //返回列表Json
      return Content(JsonHelper.ToJson(outData));
    }

    #endregion

    #region 获取评议人评议列表(即个人未评议的列表)

    /// <summary>
    /// 获取评议人评议列表(即个人未评议的列表)
    /// </summary>
    public ActionResult MyAppraisalDetailList(JqGridParam jqgridparam, string keywords, string PAppraisal_FK, string pAppraisalDetailOID)
    {
      Stopwatch watch = CommonHelper.TimerStart();
      //接收数据
      string[] propertyNames = { "AppraiserOid", "PAppraisal_FK" };
      // Both filters are equality tests: the appraiser must be the logged-in user and the record
      // must belong to the given appraisal. The values are passed as strings, so the user Guid is
      // turned into text first.
      string[] propertyValues = { CurrentUserId.ToString(), PAppraisal_FK };
      string[] operations = { "=", "=" };
      IList<PAppraisalDetail> list = _IPAppraisalDetailBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, operations);
      // These rows carry the same fields as the other grids plus AppraiserOid and IsAppraisal, so
      // the page can tell which records this appraiser has already scored.
      var json = list.Select(entity =>
        new
        {
          Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
          entity.PAppraisalDetailOID,
          entity.UserID,
          entity.UserName,
          entity.PAppraisalItemPrice,
          AppraiserOid = entity.AppraiserOid,
          IsAppraisal = entity.IsAppraisal,
          entity.GoodNo,
          entity.PassNo,
          entity.UnPassNo,
          entity.AppraisalLevel,
          entity.Status,
          entity.IDN,
          entity.StartFlowFlag,
          entity.IsFlowEnd,
          Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
          entity.Sys_Creater,
          EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
          entity.EditUserId,
          entity.IsTemp,
          entity.IsChecked,
          entity.IsValid,
          entity.DelFlag,
          entity.OrderNo,
          entity.Backup1,
          entity.Backup2,
          entity.Backup3,
          entity.Backup4,
          entity.Backup5,
          PAppraisal_FK = entity.PAppraisal_FK == null ? Guid.Empty : entity.PAppraisal_FK.PAppraisalOID,
          PAppraisal_FKName = entity.PAppraisal_FK == null ? "" : entity.PAppraisal_FK.Title,
        });
      var outData = new
      {
        total = jqgridparam.total,
        page = jqgridparam.page,
        records = jqgridparam.records,
        costtime = CommonHelper.TimerEnd(watch),
        rows = json
      };

      //返回列表Json
      return Content(JsonHelper.ToJson(outData));
    }

    #endregion

    #region 获取列表Json(供条件下拉列表)

    /// <summary>
    /// 获取列表Json(供条件下拉列表)
    /// </summary>
    public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string PAppraisal_FK, string PAppraisalDetailOID)
    {

        //接收数据
        //查询条件
        IList<PAppraisalDetail> list = new List<PAppraisalDetail>();
      // A non-empty detail ID gets a lookup by ID. Otherwise the same foreign-key search as the
      // main grid runs. Null and "" both count as no ID.
      if (PAppraisalDetailOID != null && PAppraisalDetailOID != "")
        list = _IPAppraisalDetailBll.FindListById(PAppraisalDetailOID);
      else
        list = _IPAppraisalDetailBll.FindListByForeignKeys(ref jqgridparam, keywords,PAppraisal_FK);

       // Each option uses the detail ID for id and textfield and the user ID for valuefield and
       // datasource.
       var tempJson = list.Select(entity =>
        new
        {
          id = entity.PAppraisalDetailOID,
          valuefield = entity.UserID,
          textfield = entity.PAppraisalDetailOID,
          datasource=entity.UserID
        });
      return Content(JsonHelper.ToJson(tempJson));
    }

    #endregion

    #region 表单提交

    /// <summary>
    /// 表单提交
    /// </summary>
    /// <param name="KeyValue">主键</param>
    [HttpPost]
    [ValidateInput(false)]
    public ActionResult EntityJson(string KeyValue)
    {
      //接收数据
      PAppraisalDetail formT = null;
      // Without a key the form gets a blank entity, and the fallbacks below fill in the defaults a
      // new record starts with.
      if (!string.IsNullOrEmpty(KeyValue))
      {
        // Guid.Parse throws FormatException on a malformed key, and nothing here catches it.
        formT = _IPAppraisalDetailBll.LoadFromId(Guid.Parse(KeyValue));
      }
      else
      {
        // [ValidateInput(false)] turns off ASP.NET request validation for this action, so posted
        // values that contain markup are accepted.
        formT = new PAppraisalDetail();
      }
      // On a new form the ID is a fresh Guid, IDN comes from the logged-in user, the boolean flags
      // default to true and the counts default to 0. A missing create or edit time falls back to
      // DateTime.Now.ToString(), which uses the server's current culture, not the fixed yyyy-MM-dd
      // HH:mm:ss pattern used for stored values.
      var tempJson = new
      {
        Sys_CreaterName = formT.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(formT.Sys_Creater).UserName : "",
        PAppraisalDetailOID= (formT.PAppraisalDetailOID==Guid.Empty?Guid.NewGuid(): formT.PAppraisalDetailOID),
        UserID= (formT.UserID == Guid.Empty ? Guid.Empty : formT.UserID),
        UserName= (formT.UserName==null ?"" : formT.UserName),
        PAppraisal_FK= (formT.PAppraisal_FK == null ? null : formT.PAppraisal_FK),
        PAppraisalItemPrice= (formT.PAppraisalItemPrice == null ? "" : formT.PAppraisalItemPrice),
        GoodNo= (formT.GoodNo == null ? 0 : formT.GoodNo),
        PassNo= (formT.PassNo == null ? 0 : formT.PassNo),
        UnPassNo= (formT.UnPassNo == null ? 0: formT.UnPassNo),
        AppraisalLevel= (formT.AppraisalLevel == null ? 0 : formT.AppraisalLevel),
        Status= (formT.Status == null ? "": formT.Status),
        IDN= (formT.IDN == null ? CurrentLoginUser.IDN : formT.IDN),
        StartFlowFlag= (formT.StartFlowFlag == null ? true : formT.StartFlowFlag),
        IsFlowEnd= (formT.IsFlowEnd == null ? true : formT.IsFlowEnd),
        Sys_CreateTime= (formT.Sys_CreateTime != null ? formT.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
        Sys_Creater= (formT.Sys_Creater == Guid.Empty ? Guid.Empty : formT.Sys_Creater),
        EditDate= (formT.EditDate != null ? formT.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
        EditUserId= (formT.EditUserId == Guid.Empty ? Guid.Empty : formT.EditUserId),
        IsTemp= (formT.IsTemp == null ? true : formT.IsTemp),
        IsChecked= (formT.IsChecked == null ? true : formT.IsChecked),
        IsValid= (formT.IsValid == null ? true : formT.IsValid),
        DelFlag= (formT.DelFlag == null ? true : formT.DelFlag),
        OrderNo= (formT.OrderNo == null ? 0 : formT.OrderNo),
        Backup1= (formT.Backup1 == null ? "" : formT.Backup1),
        Backup2= (formT.Backup2 == null ? "" : formT.Backup2),
        Backup3= (formT.Backup3 == null ? "" : formT.Backup3),
        Backup4= (formT.Backup4 == null ? "" : formT.Backup4),
        Backup5= (formT.Backup5 == null ? "" : formT.Backup5),
        PAppraisal_FKName = (formT.PAppraisal_FK != null ? formT.PAppraisal_FK.Title :""),
      };
      //返回Json
      string strjson = JsonHelper.ToJson(tempJson);
      return Content(strjson);
    }

        #endregion


        #region 表单提交

        /// <summary>
        /// 表单提交
        /// </summary>
        public ActionResult EntityItemJson(string UserID,string AppraiserOid,string PAppraisal_FK)
        {

            //接收数据
            string[] propertyNames = { PAppraisalDetail.PropertyNameUserID,PAppraisalDetail.PropertyNameAppraiserOid, PAppraisalDetail.PropertyNamePAppraisal_FK };
            // The record is matched on all three of user, appraiser and appraisal by equality. The
            // final empty string goes to FindListByPropertyHql as its fourth argument.
            string[] propertyValues = { UserID, AppraiserOid, PAppraisal_FK };
            string[] operations = { "=", "=","=" };

            // Only the first match is used. The response holds just its stored answer string,
            // PAppraisalItemPrice.
            var fromT=_IPAppraisalDetailBll.FindListByPropertyHql(propertyNames, propertyValues, operations, "").FirstOrDefault();
      
            var tempJson = new
            {
                val = fromT.PAppraisalItemPrice

            };
            //返回Json
            string strjson = JsonHelper.ToJson(tempJson);
            return Content(strjson);
        }
        #endregion

        #region 表单提交(after滑出)

        /// <summary>
        /// 表单提交
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="AppraiserOid"></param>
        /// <param name="PAppraisal_FK"></param>
        /// <returns></returns>
        public ActionResult GetEntityByUserIDAndAppraiserOid(string UserID, string AppraiserOid, string PAppraisal_FK)
        {

            //接收数据
            string[] propertyNames = { PAppraisalDetail.PropertyNameUserID, PAppraisalDetail.PropertyNameAppraiserOid, PAppraisalDetail.PropertyNamePAppraisal_FK };
            string[] propertyValues = { UserID, AppraiserOid, PAppraisal_FK };
            string[] operations = { "=", "=","=" };

            // This runs in a chain: find the detail record, load its appraisal, then fetch the
            // item subtree rooted at that appraisal's item. The root ID is passed both to the tree
            // query and to TreeGridJson.
            var fromT = _IPAppraisalDetailBll.FindListByPropertyHql(propertyNames, propertyValues, operations, "").FirstOrDefault();
            var pAppraisal= _IPAppraisalBll.FindEntityByGet(fromT.PAppraisal_FK.PAppraisalOID);
            List<PAppraisalItem> ListData = _IPAppraisalItemBll.GetPAppraisalItemChildNodeTree(pAppraisal.PAppraisalItem_FK.PAppraislItemOID, null).ToList();
            
            StringBuilder sb = new StringBuilder();
            // TreeGridJson returns objects joined by commas with no enclosing brackets, so the
            // rows array wrapper is added here.
            sb.Append("{ \"rows\": [");
            // index starts at -1 because TreeGridJson adds one before writing a non-empty level,
            // so the root is written at level 0.
            sb.Append(TreeGridJson(ListData, -1, pAppraisal.PAppraisalItem_FK.PAppraislItemOID.ToString()));
            sb.Append("]}");

            return Content(sb.ToString());
        }

        /// <summary>
        /// Recursive pre-order writer. On the first call (first == true) it selects the item whose
        /// own ID equals ParentId, which is the root itself. It then passes first == false down,
        /// and later calls select the children whose ParentId matches. Example: root R with
        /// children A and B, where A has child C, gives R level 0, A level 1, C level 2, B level 1,
        /// with lft 1, 2, 3, 4 in that order.
        /// </summary>
        public string TreeGridJson(List<PAppraisalItem> ListData, int index, string ParentId = "00000000-0000-0000-0000-000000000000", bool first = true)
        {
            StringBuilder sb = new StringBuilder();
            List<PAppraisalItem> List;

            // first is a value parameter, so setting it to false only affects the recursive calls
            // made from this frame.
            if (first)
            {
                List = ListData.FindAll(t => t.PAppraislItemOID == Guid.Parse(ParentId));
                first = false;
            }
            else
            {
                List = ListData.FindAll(t => t.ParentId == Guid.Parse(ParentId));
            }


            // Level goes up only when the current set has items. An empty child set returns "" and
            // adds nothing.
            if (List.Count > 0)
            {
                index++;
            }


            foreach (PAppraisalItem entity in List)
            {
                var tmp = new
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
                    PAppraisal_FK = entity.PAppraisal_FK == null ? Guid.Empty : entity.PAppraisal_FK.PAppraisalOID,
                    PAppraisal_FKName = entity.PAppraisal_FK == null ? "" : entity.PAppraisal_FK.Title,
                };
                // Each Insert at position 1 goes straight after the opening brace and in front of
                // the previous insert. The object therefore begins with rgt, lft, expanded,
                // isLeaf, level and Title, followed by the serialized fields.
                string json = JsonHelper.ToJson(tmp);

                // Title is inserted a second time under the name PAppraisalItem.PropertyNameTitle,
                // escaped with JavaScriptStringEncode so quotes or backslashes in the title keep
                // the JSON valid.
                json = json.Insert(1, "\"" + PAppraisalItem.PropertyNameTitle + "\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(entity.Title) + "\",");
                json = json.Insert(1, "\"level\":" + index + ",");
                // A node is a leaf when no item in the whole list names it as parent.
                // bool.ToString() gives "True" or "False", and ToLower turns that into the JSON
                // literals true and false.
                json = json.Insert(1, "\"isLeaf\":" + (ListData.Count(t => t.ParentId == entity.PAppraislItemOID) == 0).ToString().ToLower() + ",");
                json = json.Insert(1, "\"expanded\":true,");
                // Post-increment and post-decrement write the current counter values, then move
                // them on for the next node.
                json = json.Insert(1, "\"lft\":" + lft++ + ",");
                json = json.Insert(1, "\"rgt\":" + rgt-- + ",");
                sb.Append(json);

                // The children are written straight after their parent, so the output order is
                // depth-first.
                sb.Append(TreeGridJson(ListData, index, entity.PAppraislItemOID.ToString(), first));
            }

            // The objects are appended back to back, as in "{..}{..}". Replacing "}{" with "},{"
            // turns them into a comma-separated list that the caller wraps in an array.
            return sb.ToString().Replace("}{", "},{");
        }

        #endregion

        #region 表单提交

        /// <summary>
        /// 表单提交
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">需要提交的对象</param>
        [HttpPost]
    public ActionResult SubmitForm(string KeyValue, PAppraisalDetail formT ,string PAppraisal_FK)
    {
      try
      {
        //接收数据
        PAppraisalDetail model = new PAppraisalDetail();
        // The message is chosen before the record is touched: an empty key means insert and any
        // key means edit.
        string ItemMsg = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
        //通过主键判断是编辑还是添加
        //查询实体
        if (!string.IsNullOrEmpty(KeyValue))
        {
          // An edit loads the stored entity and overwrites the fields below on it. Fields that are
          // not assigned here, such as IsTemp, IsChecked, IsValid, DelFlag and OrderNo, keep their
          // stored values.
          model = _IPAppraisalDetailBll.LoadFromId(Guid.Parse(KeyValue));

        }
        else
        {
          // A new record gets its ID here on the server. The ID that EntityJson generated for a
          // blank form is not used.
          model.PAppraisalDetailOID = Guid.NewGuid();

        }

        //=======================================人员信息

          model.UserID = formT.UserID;//
          model.UserName = formT.UserName;//
          model.PAppraisalItemPrice = formT.PAppraisalItemPrice;//
          model.GoodNo = formT.GoodNo;//
          model.PassNo = formT.PassNo;//
          model.UnPassNo = formT.UnPassNo;//
          model.AppraisalLevel = formT.AppraisalLevel;// 
         

          model.Status = formT.Status;// 
          // IDN always comes from the logged-in user, not from the posted form. Both flow flags
          // are reset to false on every save, whether insert or edit.
          model.IDN = CurrentLoginUser.IDN;//
          model.StartFlowFlag = false;//
          model.IsFlowEnd = false;//
          // Creator and creation time are set only on insert. Editor and edit time are set only on
          // update, so an edit keeps the original creator.
          if (string.IsNullOrEmpty(KeyValue))
          {
            model.Sys_CreateTime = DateTime.Now;//
            model.Sys_Creater = CurrentUserId;//
          }
          else
          {
            model.EditDate = DateTime.Now;//
            model.EditUserId = CurrentUserId;//
          }
          model.Backup1 = formT.Backup1;//
          model.Backup2 = formT.Backup2;//
          model.Backup3 = formT.Backup3;//
          model.Backup4 = formT.Backup4;//
          model.Backup5 = formT.Backup5;//
          // The appraisal is loaded by its ID string. An empty or missing value clears the link.
          if (!PAppraisal_FK.IsNullOrEmpty())
          {
            model.PAppraisal_FK = _IPAppraisalBll.LoadFromId(PAppraisal_FK);
          }
          else
            model.PAppraisal_FK = null;
          
          // Any exception from here or above, including a failed parse or load, is caught below
          // and returned as Success false with Code "-1".
          _IPAppraisalDetailBll.SaveOrUpdate(model);



        JsonMessage jsonMsg = new JsonMessage();
        jsonMsg.Success = true;
        jsonMsg.Code = "1";
        jsonMsg.Message = ItemMsg;
        //返回成功
        return Content(jsonMsg.ToString());

      }
      catch (Exception ex)
      {
        JsonMessage jsonMsg = new JsonMessage();
        jsonMsg.Success = false;
        jsonMsg.Code = "-1";
        jsonMsg.Message = "操作失败：" + ex.Message;
        return Content(jsonMsg.ToString());
      }
    }

    #endregion

    #region 评议

    /// <summary>
    /// The record is found by user, appraisal and the logged-in user as appraiser. The AppraiserOid
    /// argument is not used in the filter.
    /// </summary>
    public ActionResult SubmitSoneAppraisl(string UserID, string AppraiserOid,string KeyValue, string PAppraisal_FK)
    {
      string[] propertyNames = { PAppraisalDetail.PropertyNameUserID, PAppraisalDetail.PropertyNameAppraiserOid, PAppraisalDetail.PropertyNamePAppraisal_FK };
      string[] propertyValues = { UserID, CurrentUserId.ToString(), PAppraisal_FK };
      string[] operations = { "=", "=","=" };

      var fromT = _IPAppraisalDetailBll.FindListByPropertyHql(propertyNames, propertyValues, operations, "").FirstOrDefault();
      // The raw answer string is stored as-is, and the record is marked as appraised.
      fromT.PAppraisalItemPrice = KeyValue;
      fromT.IsAppraisal = true;
      int good = 0, pass = 0, unpass = 0;
      // KeyValue has the form "k=v&k=v". For each pair, the text after its last '=' is counted
      // when it is good, pass or unpass, and anything else is ignored. Example:
      // "a=good&b=pass&c=good&d=x" gives good 2, pass 1, unpass 0.
      string[] items = KeyValue.Split('&');
      foreach (string item in items)
      {
        string[] p = item.Split('=');
        switch (p.Last())
        {
          case "good":
            good++;
            break;
          case "pass":
            pass++;
            break;
          case "unpass":
            unpass++;
            break;
        }
      }
      // The counts replace the earlier values rather than adding to them, so submitting again
      // recounts from the new string.
      fromT.GoodNo = good;
      fromT.PassNo = pass;
      fromT.UnPassNo = unpass;
      _IPAppraisalDetailBll.SaveOrUpdate(fromT);


      //返回成功
      JsonMessage jsonMsg = new JsonMessage();
      jsonMsg.Success = true;
      jsonMsg.Code = "1";
      jsonMsg.Message = "评议已经保存。";
      //返回成功
      return Content(JsonHelper.ToJson(jsonMsg));
    }
        #endregion
        #region 删除数据

        /// <summary>
        /// 删除数据
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
    {
      try
      {
        bool canDel = true;//能否删除
        string outmsg = "删除失败。";

        // Keys are comma-separated Guids. They are deleted one by one, so if a later key fails to
        // parse, the ones before it stay deleted and the catch returns a failure message.
        string[] keys = KeyValues.Split(',');

        foreach (var key in keys)
        {
          outmsg = "有被引用的地方，不能删除。";

        }

        if (canDel)
        {
          foreach (var key in keys)
          {
            _IPAppraisalDetailBll.Delete(Guid.Parse(key));
          }
          outmsg = "删除成功。";
        }

        //返回成功
        JsonMessage jsonMsg = new JsonMessage();
        jsonMsg.Success = true;
        jsonMsg.Code = "1";
        jsonMsg.Message = outmsg;
        return Content(jsonMsg.ToString());

      }
      catch (Exception ex)
      {
        JsonMessage jsonMsg = new JsonMessage();
        jsonMsg.Success = false;
        jsonMsg.Code = "-1";
        jsonMsg.Message = "操作失败：" + ex.Message;
        return Content(jsonMsg.ToString());
      }
    }


    #endregion
    #region 获取列表做相应关联字段的下拉

    /// <summary>
    /// 获取列表Json(供条件下拉列表)
    /// </summary>
    public ActionResult PAppraisal_FKListJsonForDdl(JqGridParam jqgridparam,string keywords,  string PAppraisalOID)
    {
        // Same pattern as ListJsonForDdl, but over appraisals. A non-empty ID is looked up by ID,
        // and otherwise a keyword search runs.
        IList<PAppraisal> list=new List<PAppraisal>();
        //接收数据
        //查询条件
        if (PAppraisalOID != null && PAppraisalOID != "")
            list = _IPAppraisalBll.FindListById(PAppraisalOID);
        else
            list = _IPAppraisalBll.FindListByKeyWords(ref jqgridparam, keywords);
        // Each option uses the appraisal ID for id and textfield and the title for valuefield and
        // datasource.
        var tempJson = list.Select(entity =>
          new
          {
            id = entity.PAppraisalOID,
            valuefield = entity.Title,
            textfield =entity.PAppraisalOID,
            datasource= entity.Title
          });
        return Content(JsonHelper.ToJson(tempJson));
    }
    #endregion
    #region 考核结果管理相关

    /// <summary>
    /// Returns the default view for the appraisal results page. The page loads its data through the
    /// JSON actions above.
    /// </summary>
    public ActionResult MyAppraisalList()
    {
      return View();
    }

    #endregion

    #region 评议表管理相关

    /// <summary>
    /// Returns the default view for the page where the appraisal form is filled in.
    /// </summary>
    public ActionResult AppraisalItemPrice()
    {
      return View();
    }

    #endregion

    #region 评议汇总表管理相关

    /// <summary>
    /// Returns the default view for the appraisal summary check page.
    /// </summary>
    public ActionResult AppraisalItemCheck()
        {
            return View();
        }

        #endregion
  }
}
