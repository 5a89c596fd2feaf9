/*
 * Serves the daily-affairs records of the OA module as JSON strings and as views. Grid actions run
 * a paged query through the daily-affairs business object, which writes paging totals back into
 * the JqGridParam passed by ref. Each entity is then projected into a flat row, with the creator's
 * user name and the affair-type display name looked up per row. EntityJson and EntityJsonForCheck
 * load one record by key, or with no key create and save a blank one first, so the form edits a
 * stored record. SubmitForm writes the edited fields back, Delete removes records by a
 * comma-separated key list, and both report their outcome as a JsonMessage instead of an HTTP
 * error status.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Controllers;
namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// _ITUserBll, CurrentUserId and CurrentLoginUser are not declared in this class and come
    /// through PublicController; most actions use them to resolve user names and to stamp the
    /// current user on records.
    /// </summary>
    public class OA_DailyAffairsController : PublicController
    {
        // GET: /OA_DailyAffairs/
public IOA_DailyAffairsBll _IOA_DailyAffairsBll { get; set; }
     /// <summary>
     /// Turns affair-type codes under the dictionary key OA_DailyAffairsAffireType into display
     /// names. Like _IOA_DailyAffairsBll above, it is called without a null check, so both must be
     /// assigned before any action runs.
     /// </summary>
     public ITDicCfgBll _ITDicCfgBll { get; set; }
    /// <summary>
    /// 获取特定条件的datagrid序列化json数据
    /// </summary>
    /// <returns></returns>
    public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string AffireType,string StartFlowFlag)
    {
        Stopwatch watch = CommonHelper.TimerStart();

        // The filter is made of parallel arrays matched by position: Title is compared with like
        // against keywords, and AffireType and StartFlowFlag by equality. Sys_Creater is pinned to
        // the current user, so this grid only lists records the caller created.
        string[] _filterProperties = { OA_DailyAffairs.PropertyNameTitle, OA_DailyAffairs.PropertyNameAffireType, OA_DailyAffairs.PropertyNameSys_Creater ,OA_DailyAffairs.PropertyNameStartFlowFlag};
        string[] _filterValues = { keywords, AffireType, CurrentUserId.ToString(),StartFlowFlag};
        string[] _filterOperates = { " like ", "=", "=", "=", "=" };

        // jqgridparam goes in by ref, and the total, page and records read below come from that
        // same object, so the query has to run before the JSON object is assembled.
        IList<OA_DailyAffairs> queryData = _IOA_DailyAffairsBll.FindListByPropertyHql(ref jqgridparam, _filterProperties, _filterValues, _filterOperates);

        // costtime is taken while this object is built, but rows is a deferred LINQ query that
        // runs only when ToJson enumerates it. The reported time therefore covers the database
        // query and not the per-row user and dictionary lookups.
        var json = new
        {
            total = jqgridparam.total,
            page = jqgridparam.page,
            records = jqgridparam.records,
            costtime = CommonHelper.TimerEnd(watch),
            rows = from entity in queryData
                   select new
                   {
                       #region 列
                       // A creator of Guid.Empty gives an empty name with no lookup, and any other
                       // creator costs one user lookup per row. AffireType likewise costs one
                       // dictionary lookup per row when it is non-empty. EditUserId in the row
                       // carries the creator id, while EditUserId1 carries the stored editor id.
                       Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                       OA_DailyAffairsOID = entity.OA_DailyAffairsOID,
                       Title = entity.Title,
                       Description = entity.Description,
                       AffireType = string.IsNullOrEmpty(entity.AffireType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_DailyAffairsAffireType", entity.AffireType),
                       IDN = entity.IDN,
                       Status = entity.Status,
                       ExcutePerIDs = entity.ExcutePerIDs,
                       ExcutePers = entity.ExcutePers,
                       Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                       EditUserId = entity.Sys_Creater,
                       EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                       EditUserId1 = entity.EditUserId,
                       IsTemp = entity.IsTemp,
                       IsChecked = entity.IsChecked,
                       IsValid = entity.IsValid,
                       DelFlag = entity.DelFlag,
                       OrderNo = entity.OrderNo,
                       StartFlowFlag = entity.StartFlowFlag,
                       IsFlowEnd = entity.IsFlowEnd,
                       OA_DailyAffairs_Flag = entity.OA_DailyAffairs_Flag,
                       OA_DailyAffairs_ActiveFlag = entity.OA_DailyAffairs_ActiveFlag
                       

                       #endregion
                   }
        };
        // ToJson yields a string sent through Content, so the response body is JSON text rather
        // than a JsonResult.
        return Content(JsonHelper.ToJson(json));


    }

    /// <summary>
    /// 获取与自己有相关性的日常事务
    /// </summary>
    /// <returns></returns>
    public ActionResult ListRelativeSelfJsonForGrid(JqGridParam jqgridparam, string keywords)
    {
        Stopwatch watch = CommonHelper.TimerStart();

        // Which records count as related to the current user is decided inside
        // FindListRelativeMySelf. It receives the user id, a fixed identifier string and the
        // keywords; no title or type filter arrays are built here.
        IList<OA_DailyAffairs> queryData = _IOA_DailyAffairsBll.FindListRelativeMySelf(ref jqgridparam, CurrentUserId.ToString(),"80c6356e-96b0-400f-9cd0-2fbd27a24090",keywords);

        var json = new
        {
            total = jqgridparam.total,
            page = jqgridparam.page,
            records = jqgridparam.records,
            costtime = CommonHelper.TimerEnd(watch),
            rows = from entity in queryData
                   select new
                   {
                       #region 列
                       // Same row shape and per-row lookups as ListJsonForGrid.
                       Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                       OA_DailyAffairsOID = entity.OA_DailyAffairsOID,
                       Title = entity.Title,
                       Description = entity.Description,
                       AffireType = string.IsNullOrEmpty(entity.AffireType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_DailyAffairsAffireType", entity.AffireType),
                       IDN = entity.IDN,
                       Status = entity.Status,
                       ExcutePerIDs = entity.ExcutePerIDs,
                       ExcutePers = entity.ExcutePers,
                       Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                       EditUserId = entity.Sys_Creater,
                       EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                       EditUserId1 = entity.EditUserId,
                       IsTemp = entity.IsTemp,
                       IsChecked = entity.IsChecked,
                       IsValid = entity.IsValid,
                       DelFlag = entity.DelFlag,
                       OrderNo = entity.OrderNo,
                       StartFlowFlag = entity.StartFlowFlag,
                       IsFlowEnd = entity.IsFlowEnd,
                       OA_DailyAffairs_Flag = entity.OA_DailyAffairs_Flag,
                       OA_DailyAffairs_ActiveFlag = entity.OA_DailyAffairs_ActiveFlag
                       

                       #endregion
                   }
        };
        return Content(JsonHelper.ToJson(json));


    }


    /// <summary>
    /// Same as ListJsonForGrid except that the Sys_Creater filter is dropped, so matching records
    /// of every creator are returned.
    /// </summary>
    public ActionResult ListJsonForGridForAll(JqGridParam jqgridparam, string keywords, string AffireType, string StartFlowFlag)
    {
        Stopwatch watch = CommonHelper.TimerStart();

        string[] _filterProperties = { OA_DailyAffairs.PropertyNameTitle, OA_DailyAffairs.PropertyNameAffireType, OA_DailyAffairs.PropertyNameStartFlowFlag };
        string[] _filterValues = { keywords, AffireType, StartFlowFlag };
        string[] _filterOperates = { " like ", "=", "=", "=" };

        // As above, the paging fields read afterward come from the jqgridparam this call fills.
        IList<OA_DailyAffairs> queryData = _IOA_DailyAffairsBll.FindListByPropertyHql(ref jqgridparam, _filterProperties, _filterValues, _filterOperates);

        var json = new
        {
            total = jqgridparam.total,
            page = jqgridparam.page,
            records = jqgridparam.records,
            costtime = CommonHelper.TimerEnd(watch),
            rows = from entity in queryData
                   select new
                   {
                       #region 列
                       // Rows are projected exactly as in the other grid actions. A change to the
                       // column set has to be repeated in all four grid actions to keep their
                       // output the same.
                       Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                       OA_DailyAffairsOID = entity.OA_DailyAffairsOID,
                       Title = entity.Title,
                       Description = entity.Description,
                       AffireType = string.IsNullOrEmpty(entity.AffireType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_DailyAffairsAffireType", entity.AffireType),
                       IDN = entity.IDN,
                       Status = entity.Status,
                       ExcutePerIDs = entity.ExcutePerIDs,
                       ExcutePers = entity.ExcutePers,
                       Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                       EditUserId = entity.Sys_Creater,
                       EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                       EditUserId1 = entity.EditUserId,
                       IsTemp = entity.IsTemp,
                       IsChecked = entity.IsChecked,
                       IsValid = entity.IsValid,
                       DelFlag = entity.DelFlag,
                       OrderNo = entity.OrderNo,
                       StartFlowFlag = entity.StartFlowFlag,
                       IsFlowEnd = entity.IsFlowEnd,
                       OA_DailyAffairs_Flag = entity.OA_DailyAffairs_Flag,
                       OA_DailyAffairs_ActiveFlag = entity.OA_DailyAffairs_ActiveFlag


                       #endregion
                   }
        };
        return Content(JsonHelper.ToJson(json));


    }

    public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string oA_DailyAffairsOID)
    {
        Stopwatch watch = CommonHelper.TimerStart();

        // Paging and the choice of records are left to FindSelfUnstartInfo, which receives only
        // the keywords; the current user id is not passed from here.
        IList<OA_DailyAffairs> queryData = _IOA_DailyAffairsBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

        var json = new
        {
            total = jqgridparam.total,
            page = jqgridparam.page,
            records = jqgridparam.records,
            costtime = CommonHelper.TimerEnd(watch),
            rows = from entity in queryData
                   select new
                   {
                       #region 列
                       // The columns are listed in a different order than in the other grids, but
                       // the property names match, so serialized rows carry the same keys.
                       Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                       OA_DailyAffairsOID = entity.OA_DailyAffairsOID,
                       Title = entity.Title,
                       Description = entity.Description,
                       AffireType = string.IsNullOrEmpty(entity.AffireType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_DailyAffairsAffireType", entity.AffireType),
                       ExcutePerIDs = entity.ExcutePerIDs,
                       ExcutePers = entity.ExcutePers,
                       IDN = entity.IDN,
                       Status = entity.Status,
                       Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                       EditUserId = entity.Sys_Creater,
                       EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                       EditUserId1 = entity.EditUserId,
                       IsTemp = entity.IsTemp,
                       IsChecked = entity.IsChecked,
                       IsValid = entity.IsValid,
                       DelFlag = entity.DelFlag,
                       OrderNo = entity.OrderNo,
                       StartFlowFlag = entity.StartFlowFlag,
                       IsFlowEnd = entity.IsFlowEnd,
                       OA_DailyAffairs_Flag = entity.OA_DailyAffairs_Flag,
                       OA_DailyAffairs_ActiveFlag = entity.OA_DailyAffairs_ActiveFlag
                       #endregion
                   }
        };
        return Content(JsonHelper.ToJson(json));
    }


    /// <summary>
    /// 获取实体类序列化json数据
    /// </summary>
    /// <returns></returns>
    public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OA_DailyAffairsOID)
    {
        IList<OA_DailyAffairs> queryData = new List<OA_DailyAffairs>();
        // A non-empty OA_DailyAffairsOID, given as text, selects records by id. A null or empty
        // one falls back to the keyword search, whose paging values in jqgridparam are not sent
        // back.
        if (OA_DailyAffairsOID != null && OA_DailyAffairsOID != "")
            queryData = _IOA_DailyAffairsBll.FindListById(OA_DailyAffairsOID);
        else
        {
            queryData = _IOA_DailyAffairsBll.FindListByForeignKeys(ref jqgridparam, keywords);
        }
        var json = from entity in queryData
                   select new
                   {
                       #region 列
                       // dataValue and dataText form a value/text pair for each entity, and the id
                       // and title are also repeated under their own names.
                       dataValue = entity.OA_DailyAffairsOID,
                       dataText = entity.Title,
                       OA_DailyAffairsOID = entity.OA_DailyAffairsOID,
                       Title = entity.Title,
                       #endregion

                   };
        // The response is a bare JSON array, with no total, page or records fields.
        return Content(JsonHelper.ToJson(json));

    }


    /// <summary>
    /// 获取实体类序列化json数据
    /// </summary>
    /// <param name="KeyValue"></param>
    /// <returns></returns>
    [HttpPost]
    [ValidateInput(false)]
    public ActionResult EntityJson(string KeyValue)
    {

        OA_DailyAffairs oEntity = null;
        // A null or empty KeyValue means a new record. A non-empty one must parse as a Guid, or
        // Guid.Parse throws a FormatException that is not caught in this action.
        if (!string.IsNullOrEmpty(KeyValue))
        {
            oEntity = _IOA_DailyAffairsBll.LoadFromId(Guid.Parse(KeyValue));

        }
        else
        {
            // The blank record is saved right away with a fresh id, the current user as creator,
            // the current time and both flow flags false. Its id therefore already exists in
            // storage when SubmitForm later loads it by key.
            oEntity = new OA_DailyAffairs();
            oEntity.OA_DailyAffairsOID = Guid.NewGuid();
            oEntity.Sys_Creater = CurrentUserId;
            oEntity.Sys_CreateTime = DateTime.Now;

            oEntity.StartFlowFlag = false;
            oEntity.IsFlowEnd = false;
            _IOA_DailyAffairsBll.SaveOrUpdate(oEntity);//创建新记录
        }
        // Null fields are filled for the form: text becomes empty, IDN becomes the login user's
        // IDN, and timestamps become the server's current time in culture-dependent ToString
        // format. Nullable flags default to true and OrderNo to 0. For a record created just
        // above, StartFlowFlag and IsFlowEnd are false and come out false, while any of IsTemp,
        // IsChecked, IsValid and the two OA flags still null come out true. AffireType is returned
        // as the stored code, not its display name.
        var json = new
        {
            #region 列
            Sys_Creater = oEntity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(oEntity.Sys_Creater).UserName,
            OA_DailyAffairsOID = oEntity.OA_DailyAffairsOID == Guid.Empty ? Guid.NewGuid() : oEntity.OA_DailyAffairsOID,
            Title = oEntity.Title == null ? "" : oEntity.Title,
            Description = oEntity.Description == null ? "" : oEntity.Description,
            AffireType = oEntity.AffireType == null ? "" : oEntity.AffireType,
            IDN = oEntity.IDN == null ? CurrentLoginUser.IDN : oEntity.IDN,
            Status = oEntity.Status == null ? "" : oEntity.Status,
            ExcutePerIDs = oEntity.ExcutePerIDs,
            ExcutePers = oEntity.ExcutePers,
            Sys_CreateTime = oEntity.Sys_CreateTime == null ? System.DateTime.Now.ToString() : oEntity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
            EditUserId = oEntity.Sys_Creater == Guid.Empty ? Guid.Empty : oEntity.Sys_Creater,
            EditDate = oEntity.EditDate == null ? System.DateTime.Now.ToString() : oEntity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
            EditUserId1 = oEntity.EditUserId == Guid.Empty ? Guid.Empty : oEntity.EditUserId,
            IsTemp = oEntity.IsTemp == null ? true : oEntity.IsTemp,
            IsChecked = oEntity.IsChecked == null ? true : oEntity.IsChecked,
            IsValid = oEntity.IsValid == null ? true : oEntity.IsValid,
            DelFlag = oEntity.DelFlag == null ? true : oEntity.DelFlag,
            OrderNo = oEntity.OrderNo == null ? 0 : oEntity.OrderNo,
            StartFlowFlag = oEntity.StartFlowFlag == null ? true : oEntity.StartFlowFlag,
            IsFlowEnd = oEntity.IsFlowEnd == null ? true : oEntity.IsFlowEnd,
            OA_DailyAffairs_Flag = oEntity.OA_DailyAffairs_Flag == null ? true : oEntity.OA_DailyAffairs_Flag,
            OA_DailyAffairs_ActiveFlag = oEntity.OA_DailyAffairs_ActiveFlag == null ? true : oEntity.OA_DailyAffairs_ActiveFlag


            #endregion

        };
        string strJson = JsonHelper.ToJson(json);
        return Content(strJson);
    }

    /// <summary>
    /// 获取实体类序列化json数据
    /// </summary>
    /// <param name="KeyValue"></param>
    /// <returns></returns>

    public ActionResult EntityJsonForCheck(string KeyValue)
    {
        // Loads or creates exactly as EntityJson does, including saving a blank record when no key
        // is given. With no HttpPost attribute, this action also answers GET requests.
        OA_DailyAffairs oEntity = null;
        if (!string.IsNullOrEmpty(KeyValue))
        {
            oEntity = _IOA_DailyAffairsBll.LoadFromId(Guid.Parse(KeyValue));

        }
        else
        {
            oEntity = new OA_DailyAffairs();
            oEntity.OA_DailyAffairsOID = Guid.NewGuid();
            oEntity.Sys_Creater = CurrentUserId;
            oEntity.Sys_CreateTime = DateTime.Now;

            oEntity.StartFlowFlag = false;
            oEntity.IsFlowEnd = false;
            _IOA_DailyAffairsBll.SaveOrUpdate(oEntity);//创建新记录
        }
        // The output differs from EntityJson only in AffireType, which here is the dictionary
        // display name instead of the stored code.
        var json = new
        {
            #region 列
            Sys_Creater = oEntity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(oEntity.Sys_Creater).UserName,
            OA_DailyAffairsOID = oEntity.OA_DailyAffairsOID == Guid.Empty ? Guid.NewGuid() : oEntity.OA_DailyAffairsOID,
            Title = oEntity.Title == null ? "" : oEntity.Title,
            Description = oEntity.Description == null ? "" : oEntity.Description,
            AffireType = string.IsNullOrEmpty(oEntity.AffireType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_DailyAffairsAffireType", oEntity.AffireType),
            IDN = oEntity.IDN == null ? CurrentLoginUser.IDN : oEntity.IDN,
            Status = oEntity.Status == null ? "" : oEntity.Status,
            ExcutePerIDs = oEntity.ExcutePerIDs,
            ExcutePers = oEntity.ExcutePers,
            Sys_CreateTime = oEntity.Sys_CreateTime == null ? System.DateTime.Now.ToString() : oEntity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
            EditUserId = oEntity.Sys_Creater == Guid.Empty ? Guid.Empty : oEntity.Sys_Creater,
            EditDate = oEntity.EditDate == null ? System.DateTime.Now.ToString() : oEntity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
            EditUserId1 = oEntity.EditUserId == Guid.Empty ? Guid.Empty : oEntity.EditUserId,
            IsTemp = oEntity.IsTemp == null ? true : oEntity.IsTemp,
            IsChecked = oEntity.IsChecked == null ? true : oEntity.IsChecked,
            IsValid = oEntity.IsValid == null ? true : oEntity.IsValid,
            DelFlag = oEntity.DelFlag == null ? true : oEntity.DelFlag,
            OrderNo = oEntity.OrderNo == null ? 0 : oEntity.OrderNo,
            StartFlowFlag = oEntity.StartFlowFlag == null ? true : oEntity.StartFlowFlag,
            IsFlowEnd = oEntity.IsFlowEnd == null ? true : oEntity.IsFlowEnd,
            OA_DailyAffairs_Flag = oEntity.OA_DailyAffairs_Flag == null ? true : oEntity.OA_DailyAffairs_Flag,
            OA_DailyAffairs_ActiveFlag = oEntity.OA_DailyAffairs_ActiveFlag == null ? true : oEntity.OA_DailyAffairs_ActiveFlag

            #endregion

        };
        string strJson = JsonHelper.ToJson(json);
        return Content(strJson);
    }


    /// <summary>
    /// 更新实体数据
    /// </summary>
    /// <param name="KeyValue"></param>
    /// <param name="formT"></param>
    /// <returns></returns>
    [HttpPost]
    public ActionResult SubmitForm(string KeyValue, OA_DailyAffairs formT)
    {
        // Any exception in this block is turned into a JsonMessage with Success false, Code -1 and
        // the exception text. This includes a KeyValue or ExcutePerIDs that fails Guid.Parse and a
        // failing save.
        try
        {
            OA_DailyAffairs oEntity = new OA_DailyAffairs();
            string strMess = KeyValue == "" ? "新增成功。" : "编辑成功。";
            //修改保存到数据库中
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // An edit reloads the stored entity and overwrites only the title, description,
                // type and IDN. The creator, creation time and flow flags already stored survive
                // the post.
                oEntity = _IOA_DailyAffairsBll.LoadFromId(Guid.Parse(KeyValue));
                oEntity.Title = formT.Title;
                oEntity.Description = formT.Description;
                oEntity.AffireType = formT.AffireType;
                oEntity.IDN = CurrentLoginUser.IDN;
                // ExcutePerIDs is replaced only when the form sends a value; an empty one keeps
                // the stored executor. The value is parsed as one Guid and that user's name is
                // stored in ExcutePers, so two ids joined by a comma fail parsing and end in the
                // error message.
                if (!string.IsNullOrEmpty(formT.ExcutePerIDs))
                {
                    oEntity.ExcutePerIDs = formT.ExcutePerIDs;
                    oEntity.ExcutePers = string.IsNullOrEmpty(formT.ExcutePerIDs) ? "" : _ITUserBll.FindEntityByGet(Guid.Parse(formT.ExcutePerIDs)).UserName;
                }
                // Both OA flags are set to true on every save, whether editing or adding.
                oEntity.OA_DailyAffairs_Flag = true;
                oEntity.OA_DailyAffairs_ActiveFlag = true;
                
                
            }
            else
            {
                // A new record gets the form's fields, a fresh id, the current user and time as
                // its creation stamp, and both flow flags false, matching what EntityJson writes
                // for a blank record.
                oEntity.Title = formT.Title;
                oEntity.Description = formT.Description;
                oEntity.AffireType = formT.AffireType;
                oEntity.IDN = CurrentLoginUser.IDN;
                oEntity.ExcutePerIDs = formT.ExcutePerIDs;
                // An empty ExcutePerIDs leaves ExcutePers empty with no user lookup; otherwise it
                // must be a single parseable Guid.
                oEntity.ExcutePers = string.IsNullOrEmpty(formT.ExcutePerIDs) ? "" : _ITUserBll.FindEntityByGet(Guid.Parse(formT.ExcutePerIDs)).UserName;
                oEntity.Sys_Creater = CurrentUserId;
                oEntity.OA_DailyAffairsOID = Guid.NewGuid();
                oEntity.Sys_CreateTime = DateTime.Now;
                oEntity.Sys_Creater = CurrentUserId;
                oEntity.StartFlowFlag = false;
                oEntity.IsFlowEnd = false;
                oEntity.OA_DailyAffairs_Flag = true;
                oEntity.OA_DailyAffairs_ActiveFlag = true;

                //新增保存到数据库中               
            }
            // One SaveOrUpdate call persists the entity from either branch.
            _IOA_DailyAffairsBll.SaveOrUpdate(oEntity);
            JsonMessage msg = new JsonMessage { Success = true, Code = "1", Message = strMess };
            return Content(msg.ToString());
        }
        catch (Exception ex)
        {
            JsonMessage msg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
            return Content(msg.ToString());
        }
    }

    /// <summary>
    /// 删除实体数据
    /// </summary>
    /// <param name="KeyValues"></param>
    /// <returns></returns>
    [HttpPost]
    public ActionResult Delete(string KeyValues)
    {
        try
        {
            bool existsFlag = true;
            string resultMess = "删除失败。";
            // KeyValues is split on commas, so two ids joined by a comma delete two records. A
            // null KeyValues throws at Split and is reported through the catch below.
            string[] arr_KeyValues = KeyValues.Split(',');
            if (existsFlag)
            {
                foreach (string keyvalue in arr_KeyValues)
                {
                    // Deletes run one at a time. If a key fails to parse, the keys before it have
                    // already been passed to Delete, yet the response reports failure.
                    _IOA_DailyAffairsBll.Delete(Guid.Parse(keyvalue));
                }
                resultMess = "删除成功。";
            }
            // Success is reported only once the loop has finished without an exception.
            JsonMessage msg = new JsonMessage { Success = true, Code = "1", Message = resultMess };
            return Content(msg.ToString());
        }
        catch (Exception ex)
        {
            // Failures carry Code -1 and the exception text, the same shape SubmitForm uses.
            JsonMessage msg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
            return Content(msg.ToString());
        }
    }

    #region 页面显示
    /// <summary>
    /// 用于显示查询记录页面
    /// </summary>
    /// <returns></returns>
    public ActionResult QueryList()
    {
        // Renders the view named after the action with no model; any records the page shows are
        // fetched through a separate request.
        return View();
    }

	 /// <summary>
    /// 用于显示查询所有未开始的日常事务记录页面
    /// </summary>
    /// <returns></returns>
    public ActionResult QueryListForAll()
    {
        // Also passes no model, so the page gets its rows from one of the JSON actions.
        return View();
    }
    /// <summary>
    /// 用于显示详情页面
    /// </summary>
    /// <returns></returns>
    public ActionResult DetailInfo()
    {
        // Renders the detail view with no model; the record itself has to be requested separately,
        // for example by key through an entity action.
        return View();
    }

    /// <summary>
    /// 用于显示相关日常事务的页面
    /// </summary>
    /// <returns></returns>
    public ActionResult QueryListForRelativeMe()
    {
        // Like the other page actions, passes no model to its view.
        return View();
    }
    #endregion

    }
}
