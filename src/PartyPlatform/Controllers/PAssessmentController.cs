/*
 * Serves the assessment screens with JSON endpoints. Some page, filter and project assessment
 * records for grids and dropdowns, and others load one record for a form, save it, publish it or
 * delete it. Others keep per-department map records that link an assessment to an assessment group
 * and store each department's submitted total score, and the rest only return views. The data
 * endpoints work through the three business-layer properties below plus user and current-user
 * values reached from outside this class, and answer with serialized JSON text. Record states
 * chain across calls: SubmitForm saves with Status "0", SetPublic moves it to "1" only when a
 * group is linked, and PublicedAssessmentList lists only Status "1" records. For a department,
 * SetDepartAssess creates the map record with Status "0", SetAssCheck sets it to "1" once with the
 * score, and PublicedAssessmentList then flags that assessment as checked.
 */
using Newtonsoft.Json;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Holds no state of its own beyond the business-layer properties; each action builds query
    /// arguments from request strings and returns JSON text or a view.
    /// </summary>
    public class PAssessmentController : PublicController
    {
        /// <summary>
        /// Business layer for assessment records, used by every data action except SetDepartAssess
        /// and SetAssCheck, which work only on map records.
        /// </summary>
        public IPAssessmentBll _IPAssessmentBll { get; set; }
        /// <summary>
        /// Business layer for assessment groups, looked up by an assessment's AssessmentGroup_FK
        /// either to read the group name or to test that the link exists.
        /// </summary>
        public IPAssessGroupBll _IPAssessGroupBll { get; set; }
        /// <summary>
        /// Business layer for the map records keyed by assessment, department and group, each
        /// carrying a Status and a TotalScore for one department.
        /// </summary>
        public IPAssessDepartMapBll _IPAssessDepartMapBll { get; set; }

        /// <summary>
        /// 考核管理列表
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="assessmentOid"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, String keywords, String assessmentOid)
        {
            // Timing starts before the query so that costtime in the reply covers the database
            // call.
            var timerStart = CommonHelper.TimerStart();
            // jqgridparam is passed by ref so the business layer can fill total, page and records,
            // which the envelope below reads; the envelope must therefore be built after this
            // call.
            var result = _IPAssessmentBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Select is deferred, so rows are produced only when JsonHelper serializes the
            // envelope, after costtime has been taken. That includes the per-row creator lookup. A
            // Guid.Empty creator gives an empty name with no lookup, and null timestamps become
            // empty strings, while set ones use the invariant yyyy-MM-dd HH:mm:ss pattern.
            var data = result.Select(entity => new
            {
                CreateUserName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.AssessmentOid,
                entity.Title,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,

            });

            // Reply envelope combining the paging counters left in jqgridparam with the projected
            // rows.
            var JsonStr = new
            {
                total = jqgridparam.total,//总页数
                page = jqgridparam.page,//当前页码
                records = jqgridparam.records,//总记录数
                costtime = CommonHelper.TimerEnd(timerStart),//查询毫秒数
                rows = data//数据集合
            };
            return Content(JsonHelper.ToJson(JsonStr));
        }
        /// <summary>
        /// 发布小组载入数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="AssessmentGroupOid"></param>
        /// <returns></returns>
        public ActionResult PublicedAssessmentList(JqGridParam jqgridparam, String keywords,String AssessmentGroupOid,string Department_FK)
        {

            var timerStart = CommonHelper.TimerStart();
            // The three arrays pair property, value and operator by index, so they must keep the
            // same length and order: Status equals "1" as set by SetPublic, the group equals
            // AssessmentGroupOid, and Title is matched with like against keywords.
            string[] _property = { PAssessment.PropertyNameStatus, PAssessment.PropertyNameAssessmentGroup_FK, PAssessment.PropertyNameTitle };
            string[] _value = { "1", AssessmentGroupOid, keywords };
            string[] _comparisonOperator = { "=", "=", "like" };
            // jqgridparam is not passed to this query, so the paging fields in the reply below are
            // the values bound from the request.
            var result = _IPAssessmentBll.FindListByPropertyHql(_property, _value, _comparisonOperator, "");

            string[] _passessmentdepartmapproperty = { PAssessDepartMap.PropertyNameDepartment_FK, PAssessDepartMap.PropertyNameAssessGroup_Fk };
            string[] _passedessmenetdepartmapvalue = { Department_FK, AssessmentGroupOid };
            string[] _passessmentdepartvaluecomparison = { "=", "=" };
            // Fetches this department's map records within the group, for any assessment, so that
            // each row below can be flagged.
            var result2 = _IPAssessDepartMapBll.FindListByPropertyHql(_passessmentdepartmapproperty, _passedessmenetdepartmapvalue, _passessmentdepartvaluecomparison, "");

            // Collects assessments whose map record has any Status other than "0". For example, a
            // map set to "1" by SetAssCheck adds its Assessment_FK, while one just created by
            // SetDepartAssess does not.
            var checkedAss = new List<String>();
            if (result2.Count > 0)
            {
                foreach(PAssessDepartMap passessDepartMap in result2)
                {
                    if(passessDepartMap.Status != "0")checkedAss.Add(passessDepartMap.Assessment_FK.ToString());
                }
            }
            // Same row shape as ListJsonForGrid plus isCheck, which compares AssessmentOid as text
            // against the collected keys; both sides come from Guid.ToString, so their formats
            // match.
            var data = result.Select(entity => new
            {
                CreateUserName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.AssessmentOid,
                entity.Title,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                isCheck = checkedAss.Contains(entity.AssessmentOid.ToString()),
            });

            var JsonStr = new
            {
                total = jqgridparam.total,//总页数
                page = jqgridparam.page,//当前页码
                records = jqgridparam.records,//总记录数
                costtime = CommonHelper.TimerEnd(timerStart),//查询毫秒数
                rows = data//数据集合
            };
            return Content(JsonHelper.ToJson(JsonStr));
        }
        /// <summary>
        /// 个人未开始载入数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="assessmentOid"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, String keywords, String assessmentOid)
        {
            var timerStart = CommonHelper.TimerStart();
            // Rows come from FindSelfUnstartInfo instead of the general search; the paging
            // counters are filled through the ref parameter as in ListJsonForGrid.
            var result = _IPAssessmentBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var data = result.Select(entity => new
            {
                CreateUserName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.AssessmentOid,
                entity.Title,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
            });

            var JsonStr = new
            {
                total = jqgridparam.total,//总页数
                page = jqgridparam.page,//当前页码
                records = jqgridparam.records,//总记录数
                costtime = CommonHelper.TimerEnd(timerStart),//查询毫秒数
                rows = data//数据集合
            };
            return Content(JsonHelper.ToJson(JsonStr));
        }

        // <summary>
        // 获取Json数据
        // </summary>
        // <param name="keywords"></param>
        // <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, String keywords, string AssessmentOid)
        {
            IList<PAssessment> result = new List<PAssessment>();

            // A non-empty AssessmentOid narrows the list to FindListById's result; otherwise the
            // paged keyword search runs, although its paging counters are not returned.
            if (AssessmentOid != null && AssessmentOid != "")
                result = _IPAssessmentBll.FindListById(AssessmentOid );
            else
                result = _IPAssessmentBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each option carries the id and the title twice, once as key/value and once as
            // Name/Value.
            var data = result.Select(entity => new
            {
                key = entity.AssessmentOid,
                value = entity.Title,
                Name = entity.AssessmentOid,
                Value = entity.Title
            });
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 获取考核列表供考核小组管理使用
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult GetAssessListForCheck(JqGridParam jqgridparam, String keywords)
        {
            var timerStart = CommonHelper.TimerStart();
            var result = _IPAssessmentBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Also resolves the linked group's name, calling FindEntityByGet twice for each row
            // whose group exists; an unlinked or missing group gives an empty name.
            var data = result.Select(entity => new
            {
                CreateUserName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.AssessmentOid,
                entity.Title,
                entity.AssessmentGroup_FK,
                AssessmentGroupName = _IPAssessGroupBll.FindEntityByGet(entity.AssessmentGroup_FK) == null ? "" : _IPAssessGroupBll.FindEntityByGet(entity.AssessmentGroup_FK).Name,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,

            });

            var JsonStr = new
            {
                total = jqgridparam.total,//总页数
                page = jqgridparam.page,//当前页码
                records = jqgridparam.records,//总记录数
                costtime = CommonHelper.TimerEnd(timerStart),//查询毫秒数
                rows = data//数据集合
            };
            return Content(JsonHelper.ToJson(JsonStr));
        }
        /// <summary>
        /// 根据关键值获取json实体
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(String KeyValue)
        {
            var entity = new PAssessment();
            // An empty KeyValue keeps a fresh PAssessment so the form receives defaults. A
            // non-empty one must parse as a Guid, or Guid.Parse throws, and this action does not
            // catch it.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPAssessmentBll.LoadFromId( Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PAssessment();
            }
            // Defaults for a new record: IDN falls back to the current user's, null flags to true
            // and OrderNo to 0. Missing timestamps fall back to the current time in
            // DateTime.ToString's culture format rather than the invariant pattern used for stored
            // values.
            var data = new {
                                CreateUserName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                                AssessmentOid = entity.AssessmentOid == default(Guid) ? default(Guid) : entity.AssessmentOid,
                                Title = entity.Title==null?"":entity.Title,
                                Status = entity.Status == null ? "" : entity.Status,
                                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                EditUserId = entity.EditUserId == default(Guid) ? default(Guid) : entity.EditUserId,
                                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                                IsValid = entity.IsValid == null ? true : entity.IsValid,
                                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
			                    OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
            };
            return Content(JsonHelper.ToJson(data));
        }
        /// <summary>
        /// 查询是否有找到关联的小组
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult CheckConnectGroup(String KeyValue)
        {
            // Loads the assessment, then its group. The reply is Success false with Code "2" when
            // the group lookup returns null; otherwise it is Code "1" with the group name.
            var passessment = _IPAssessmentBll.FindEntityByGet(Guid.Parse(KeyValue));
            var groupEntity = _IPAssessGroupBll.FindEntityByGet(passessment.AssessmentGroup_FK);
            if(groupEntity== null)
            {
                var data = new JsonMessage { Success = false, Code = "2", Message = "没有关联的小组" };
                return Content(JsonHelper.ToJson(data));
            }
            var msg = new JsonMessage { Success = true, Code = "1", Message = "关联的小组名:" + groupEntity.Name };
            return Content(JsonHelper.ToJson(msg));
        }
        /// <summary>
        /// 新增或修改
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue, PAssessment formT)
        {
            try
            {
                // KeyValue decides between create and edit: empty builds a new record with a fresh
                // Guid, and otherwise the stored record is loaded and modified.
                var entity = new PAssessment();
                var _Message = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPAssessmentBll.LoadFromId( Guid.Parse(KeyValue));
                }
                else
                {
                    entity.AssessmentOid = Guid.NewGuid();
                }
	
                // Only Title is taken from the posted form; every other field written here is set
                // on the server.
                entity.Title = formT.Title;
                
                entity.IDN = CurrentLoginUser.IDN;
                // Every save sets Status back to "0". Saving a record that SetPublic had set to
                // "1" therefore drops it from PublicedAssessmentList until it is published again.
                entity.Status = "0";
                // Creation stamps Sys_CreateTime and Sys_Creater, while edits stamp EditDate and
                // EditUserId and leave the creation fields as loaded.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }

	// Any exception from loading, parsing or saving is caught below and returned as Code "-1" with
	// the exception's message.
	_IPAssessmentBll.SaveOrUpdate(entity);

                JsonMessage JsonM = new JsonMessage { Success = true, Code = "1", Message = _Message };
                return Content(JsonM.ToString());
            }
            catch (Exception ex)
            {
                var JsonM = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonM.ToString());
            }
        }
        /// <summary>
        /// 发布考核
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult SetPublic(String KeyValue)
        {
            // KeyValue must parse as a Guid. The record is published only when AssessmentGroup_FK
            // is set; otherwise Code "-2" is returned and nothing is saved.
            var entity = _IPAssessmentBll.FindEntityByGet(Guid.Parse(KeyValue));
            if(entity.AssessmentGroup_FK == default(Guid))
            {
                var msg = new JsonMessage { Success = false, Code = "-2", Message = "没有关联考核小组，不能发布！" };
                return Content(JsonHelper.ToJson(msg));
            }
            entity.Status = "1";
            _IPAssessmentBll.SaveOrUpdate(entity);
            var data = new JsonMessage { Success = true,Code = "1",Message = "修改成功"};
            return Content(JsonHelper.ToJson(data));
        }
        /// <summary>
        /// 设置考核小组和考核的关联值
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="Department_FK"></param>
        /// <param name="AssessGroup_FK"></param>
        /// <returns></returns>
        public ActionResult SetDepartAssess(String KeyValue, String Department_FK,String AssessGroup_FK)
        {
            string[] _propertyAss = { PAssessDepartMap.PropertyNameAssessment_FK, PAssessDepartMap.PropertyNameDepartment_FK, PAssessDepartMap.PropertyNameAssessGroup_Fk };
            string[] _valueAss = { KeyValue, Department_FK, AssessGroup_FK };
            string[] _comparisonOperatorAss = { "=", "=","=" };
            // Looks for a map record matching all three keys, so a repeated call finds the
            // existing record and creates nothing.
            var resultAss = _IPAssessDepartMapBll.FindListByPropertyHql(_propertyAss, _valueAss, _comparisonOperatorAss, "");
            if(resultAss.Count == 0)
            {
                // New map records start with Status "0", isFinish false and TotalScore 0, which
                // SetAssCheck later changes. The three strings are parsed as Guids only on this
                // path.
                var departAssessMapEntity = new PAssessDepartMap
                {
                    AssDepartMapOid = Guid.NewGuid(),
                    AssessGroup_Fk = Guid.Parse(AssessGroup_FK),
                    Department_FK = Guid.Parse(Department_FK),
                    Assessment_FK = Guid.Parse(KeyValue),
                    Status = "0",
                    isFinish = false,
                    TotalScore = 0.0,
                    IDN = CurrentLoginUser.IDN,
                    Sys_Creater = CurrentLoginUser.TUserOID,
                    Sys_CreateTime = DateTime.Now,
                };
                _IPAssessDepartMapBll.SaveOrUpdate(departAssessMapEntity);
                var msg2 = new JsonMessage { Success = true, Code = "1",Message ="加载成功。"};
                return Content(JsonHelper.ToJson(msg2));
            }
            // When the record already exists, the reply is the same success message as on
            // creation, so callers cannot tell the two cases apart.
            var msg = new JsonMessage { Success = true, Code = "1", Message = "加载成功。" };
            return Content(JsonHelper.ToJson(msg));
        }
        /// <summary>
        /// 小组独立提交考核
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="Department_FK"></param>
        /// <param name="AssessGroup_FK"></param>
        /// <returns></returns>
        public ActionResult SetAssCheck(string KeyValue, String Department_FK, String AssessGroup_FK,string totalscore)
        {
            string[] _propertyAss = { PAssessDepartMap.PropertyNameAssessment_FK, PAssessDepartMap.PropertyNameDepartment_FK, PAssessDepartMap.PropertyNameAssessGroup_Fk };
            string[] _valueAss = { KeyValue, Department_FK, AssessGroup_FK };
            string[] _comparisonOperatorAss = { "=", "=", "=" };
            // Uses the same three-key lookup as SetDepartAssess, which must have created the
            // record first.
            var resultAss = _IPAssessDepartMapBll.FindListByPropertyHql(_propertyAss, _valueAss, _comparisonOperatorAss, "");
            // Only an exact single match is updated; zero or several matches fall through to Code
            // "-2".
            if(resultAss.Count == 1)
            {
                var departMapEntity = resultAss.FirstOrDefault();
                // A record already at Status "1" is left unchanged and Code "2" is returned, so
                // the score is stored only once.
                if(departMapEntity.Status == "1")
                {
                    var msgsubmited = new JsonMessage { Success = true, Code = "2", Message = "已经提交，不能重复提交。" };
                    return Content(JsonHelper.ToJson(msgsubmited));
                }
                else
                {
                    // totalscore is parsed with the current culture; for example, "87.5" stores
                    // 87.5 and sets Status to "1". A non-numeric value throws, and this action
                    // does not catch it.
                    departMapEntity.TotalScore = double.Parse(totalscore);
                    departMapEntity.Status = "1";
                    _IPAssessDepartMapBll.SaveOrUpdate(departMapEntity);
                    var msg = new JsonMessage { Success = true, Code = "1", Message = "成功！" };
                    return Content(JsonHelper.ToJson(msg));
                }
            }
            var errorConnorj = new JsonMessage { Success = false, Code = "-2", Message = "错误，请稍后再试！" };
            return Content(JsonHelper.ToJson(errorConnorj));
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(String KeyValues)
        {
            try
            {
                Boolean _yh = true;
                var _Message = "删除失败。";
                // KeyValues is a comma-separated list of Guids, so "a,b" gives two deletes in
                // order. If a later value fails to parse or delete, earlier ones stay deleted and
                // the catch reports Code "-1". A null KeyValues also ends in the catch.
                string[] array = KeyValues.Split(new char[] { ',' });

                if (_yh)
                {
		foreach (string value in array)
                	{
                    _IPAssessmentBll.Delete(Guid.Parse(value));
                	}
			_Message = "删除成功。";
                }

                JsonMessage JsonM = new JsonMessage { Success = true, Code = "1", Message = _Message };
                return Content(JsonM.ToString());
            }
            catch(Exception ex)
            {
                var JsonM = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonM.ToString());
            }
        }
        /// <summary>
        /// 小组管理页面
        /// </summary>
        /// <returns></returns>
        public ActionResult ConnectContent()
        {
            // This and the following page actions pass no model; they only return their views.
            return View();
        }
        /// <summary>
        /// 检查连接小组后跳转的页面
        /// </summary>
        /// <returns></returns>
        public ActionResult CheckConnectItem()
        {
            return View();
        }
        /// <summary>
        /// 开展考核页面前台
        /// </summary>
        /// <returns></returns>
        public ActionResult StartAssessment()
        {
            return View();
        }
        /// <summary>
        /// 选择考核对象页面前台
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectAssessmentList()
        {
            return View();
        }
        /// <summary>
        /// 查看具体考核项单位的考核详情
        /// </summary>
        /// <returns></returns>
        public ActionResult CheckOrgAssessment()
        {
            return View();
        }
        /// <summary>
        /// 查看单位考核详情
        /// </summary>
        /// <returns></returns>
        public ActionResult CheckAssessmentDetail()
        {
            return View();
        }

        /// <summary>
        /// 查看单位考核详情2
        /// </summary>
        /// <returns></returns>
        public ActionResult CheckOrgAssess()
        {
            return View();
        }

        
    }
}
