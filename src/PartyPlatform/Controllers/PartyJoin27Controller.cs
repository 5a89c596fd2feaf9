/*
 * Serves JSON for a grid-based UI over PartyJoin27 records. Three list actions query the injected
 * business object, turn each entity into an anonymous row with formatted dates and the creator's
 * user name, and wrap the rows with paging values and elapsed time. EntityJson returns one record,
 * or a new one filled with defaults, for a form. SubmitForm creates or updates a record from
 * posted fields, and Delete removes comma-separated ids. Every action returns text built by a
 * serializer through Content, and the list actions pass jqgridparam by ref so the business layer
 * can fill in the paging values the response reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Service;
using ZalraRen.Data;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{ 
    /// <summary>
    /// Extends PublicController; _ITUserBll, CurrentLoginUser and CurrentUserId are used below but
    /// not declared here, so they come from that base.
    /// </summary>
    public class PartyJoin27Controller : PublicController
    {
        #region 依赖注入

            /// <summary>
            /// Filled by property injection rather than through a constructor, so it must be set
            /// before any action runs; every action calls it directly.
            /// </summary>
            public IPartyJoin27Bll _IPartyJoin27Bll { get; set; }

        #endregion


        /// <summary>
        /// 查询数据列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid数据模型</param> 
        /// <returns>json字符串</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin27OID)
        {             
            // Select below is deferred, so the row mapping and its user lookups run inside ToJson,
            // after TimerEnd; costtime measures the query, not the serialization.
            var stopwatch = CommonHelper.TimerStart();
            // Passing jqgridparam by ref lets the business layer write total, page and records
            // back into it, and the response object reads them from there.
            var list = _IPartyJoin27Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            var jsonList = list.Select(entity => 
            {
				// Looks up one user per row whose creator is set; a Guid.Empty creator skips the
				// lookup and gives an empty name. A page of 20 rows with creators means 20
				// lookups.
				var UserName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName: "";	
                return new
                {
					CreaterName = UserName,
					PartyJoin27OID=  entity.PartyJoin27OID  ,
					Title=  entity.Title  ,
					CheckMark=  entity.CheckMark  ,//通过标记
					UserID=  entity.UserID  ,//申请人标识
					UserName=  entity.UserName  ,
					PartyJoin27Content=  entity.PartyJoin27Content  ,
					IsFinished=  entity.IsFinished  ,//是否已办结1已办结0未办结
					FinishTime=  (entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo))  ,
					IDN=  entity.IDN  ,
					Sys_CreateTime=  (entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo))  ,
					Sys_Creater=  entity.Sys_Creater  ,
					EditDate=  (entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo))  ,
					EditUserId=  entity.EditUserId  ,
					IsTemp=  entity.IsTemp  ,
					IsChecked=  entity.IsChecked  ,
					IsValid=  entity.IsValid  ,
					DelFlag=  entity.DelFlag  ,
					OrderNo=  entity.OrderNo  ,
					Backup1=  entity.Backup1  ,
					Backup2=  entity.Backup2  ,
					Backup3=  entity.Backup3  ,
					Backup4=  entity.Backup4  ,
					Backup5=  entity.Backup5
                };
            });

            // total, page and records are not computed here; they are whatever the business call
            // stored in jqgridparam.
            var JsonData = new
            {
                total    = jqgridparam.total,
                page     = jqgridparam.page,
                records  = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows     = jsonList
            };

            // JsonHelper produces the text and Content returns it as is; no content type is set
            // here.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 查询数据列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid数据模型</param> 
        /// <returns>json字符串</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin27OID)
        {             
            var stopwatch = CommonHelper.TimerStart();
            // Same row shape and ref paging contract as ListJsonForGrid; only the business query
            // differs.
            var list = _IPartyJoin27Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var jsonList = list.Select(entity => 
            {
				// Same creator-name lookup as the main list, also deferred until serialization.
				var UserName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName: "";	
                return new
                {
					CreaterName = UserName,
					PartyJoin27OID=  entity.PartyJoin27OID  ,
					Title=  entity.Title,
					CheckMark=  entity.CheckMark  ,//通过标记
					UserID=  entity.UserID  ,//申请人标识
					UserName=  entity.UserName  ,
					PartyJoin27Content=  entity.PartyJoin27Content  ,
					IsFinished=  entity.IsFinished   ,//是否已办结1已办结0未办结
					FinishTime=  (entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo))  ,
					IDN=  entity.IDN  ,
					Sys_CreateTime=  (entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo))  ,
					Sys_Creater=  entity.Sys_Creater  ,
					EditDate=  (entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo))  ,
					EditUserId=  entity.EditUserId  ,
					IsTemp=  entity.IsTemp  ,
					IsChecked=  entity.IsChecked  ,
					IsValid=  entity.IsValid  ,
					DelFlag=  entity.DelFlag  ,
					OrderNo=  entity.OrderNo  ,
					Backup1=  entity.Backup1  ,
					Backup2=  entity.Backup2  ,
					Backup3=  entity.Backup3  ,
					Backup4=  entity.Backup4  ,
					Backup5=  entity.Backup5
                };
            });

            var JsonData = new
            {
                total    = jqgridparam.total,
                page     = jqgridparam.page,
                records  = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows     = jsonList
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

	     //
        // GET: /PartyJoin27/GetApplyerList
        // 查询申请人信息
        /// <summary>
        /// 查询申请人信息
        /// </summary> 
        /// <param name="jqgridparam">jqgrid数据模型</param> 
        /// <returns>json字符串</returns>
        public ActionResult GetApplyerList(JqGridParam jqgridparam, string UserId)
        {
            // Timed the same way as the other lists, so costtime again excludes the deferred row
            // mapping.
            var stopwatch = CommonHelper.TimerStart();

            // One condition built as parallel arrays: the UserID property, the requested UserId
            // value and the "=" operator.
            String[] propertyNames = { PartyJoin27.PropertyNameUserID };
            String[] propertyValues = { UserId };
            String[] operations = { "=" };
            // jqgridparam is passed by ref here too, so paging values come back from the business
            // layer.
            var list = _IPartyJoin27Bll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, operations);

            var jsonList = list.Select(entity =>
            {
                // Creator name is resolved per row; a default Guid gives an empty string and skips
                // the lookup.
                var UserName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "";
                return new
                {
                    CreaterName = UserName,
                    PartyJoin27OID = entity.PartyJoin27OID,//编号
                    Title = entity.Title,//普通群众入党申请书标题
                    CheckMark = entity.CheckMark,//通过标记
                    UserID = entity.UserID,//申请人标识
                    UserName = entity.UserName,
                    PartyJoin27Content = entity.PartyJoin27Content,//普通群众入党申请书正文
                    IsFinished = entity.IsFinished,//是否已办结1已办结0未办结
                    FinishTime = (entity.FinishTime == null ? "" :
                                 entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),//办结时间
                    IDN = entity.IDN,
                    Sys_CreateTime = (entity.Sys_CreateTime == null ? "" :
                                 entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),//系统科目-创建时间
                    Sys_Creater = entity.Sys_Creater,
                    EditDate = (entity.EditDate == null ? "" :
                                 entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),//最后修改时间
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
                    Backup5 = entity.Backup5
                };
            });

            // Uses the same response shape as the other grid actions, so one client-side grid
            // setup can read all three.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = jsonList
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取下拉列表JSON
        /// </summary>
        /// <param name="jqgridparam">jqgrid数据模型</param>
        /// <param name="partyJoin27OID">主键</param>
        /// <returns>json字符串</returns>
	     //
        // GET: /PartyJoin27/ListJsonForDdl
        // 获取下拉列表JSON

        /// <summary>
        /// 获取下拉列表JSON
        /// </summary>
        /// <param name="jqgridparam">jqgrid数据模型</param>
        /// <param name="partyJoin27OID">主键</param>
        /// <returns>json字符串</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin27OID)
        {
            IList<PartyJoin27> list = new List<PartyJoin27>();
            // A non-empty id limits the list to that record. Otherwise the keyword list is used,
            // which also writes paging values into jqgridparam, although this response does not
            // return them.
            if (PartyJoin27OID != null && PartyJoin27OID != "")
                list = _IPartyJoin27Bll.FindListById(PartyJoin27OID);
            else
                list = _IPartyJoin27Bll.FindListByForeignKeys(ref  jqgridparam, keywords);

            // id and text repeat the key and title, giving the dropdown a value and a label while
            // keeping the field names for other readers.
            var jsonList = list.Select(entity => new
            {
                id = (entity.PartyJoin27OID),
                text = (entity.Title),
                PartyJoin27OID = (entity.PartyJoin27OID),
                Title = (entity.Title) 
            });

            // Returns a bare array, unlike the grid actions, which wrap their rows with paging
            // fields.
            return Content(JsonHelper.ToJson(jsonList));
        }

        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="KeyValue">主键</param> 
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
	    //
        // GET: /PartyJoin27/EntityJson
        // 更改实体数据的jason格式
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty KeyValue yields a blank entity so the form opens with defaults. A non-empty
            // one must parse as a Guid, or Guid.Parse throws; this action has no catch.
            PartyJoin27 data = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                data = _IPartyJoin27Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                data = new PartyJoin27();
            }

            // The creator name resolves only for saved records; a blank entity has a default
            // Sys_Creater and gets an empty name.
            var UserName = data.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(data.Sys_Creater).UserName : "";
                // For a blank entity this gives a freshly generated key, empty strings, 0 for
                // CheckMark and OrderNo, true for each flag, and IDN from the logged-in user.
                // Missing dates use DateTime.Now.ToString(), which follows the server culture,
                // while stored dates use the invariant "yyyy-MM-dd HH:mm:ss" pattern. The
                // generated key is not saved: SubmitForm with an empty KeyValue makes its own.
                var jsonData = new
            {
          		CreaterName = UserName,
				PartyJoin27OID= (data.PartyJoin27OID == default(Guid))?Guid.NewGuid():data.PartyJoin27OID ,
				Title= (data.Title  == null ? "" : data.Title ) ,
				CheckMark= (data.CheckMark == null ? 0 : data.CheckMark ) ,	//通过标记
				UserID= (data.UserID == default(Guid))?default(Guid):data.UserID  ,	//申请人标识
				UserName= (data.UserName  == null ? "" : data.UserName ) ,
				PartyJoin27Content= (data.PartyJoin27Content  == null ? "" : data.PartyJoin27Content ) ,
				IsFinished= (data.IsFinished == null ? true : data.IsFinished ) ,	//是否已办结1已办结0未办结
				FinishTime= data.FinishTime == null ? DateTime.Now.ToString() : data.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)  ,
				IDN= (data.IDN == null ? CurrentLoginUser.IDN : data.IDN ) ,
				Sys_CreateTime= data.Sys_CreateTime == null ? DateTime.Now.ToString() : data.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)  ,
				Sys_Creater= (data.Sys_Creater == default(Guid))?default(Guid):data.Sys_Creater  ,
				EditDate= data.EditDate == null ? DateTime.Now.ToString() : data.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)  ,

				EditUserId= (data.EditUserId == default(Guid))?default(Guid):data.EditUserId  ,
				IsTemp= (data.IsTemp == null ? true : data.IsTemp ) ,	//1=0 代表临时数据
				IsChecked= (data.IsChecked == null ? true : data.IsChecked ) ,	//复核标记 暂时放到这里
				IsValid= (data.IsValid == null ? true : data.IsValid ) ,	//有效状态
				DelFlag= (data.DelFlag == null ? true : data.DelFlag ) ,	//删除标记
				OrderNo= (data.OrderNo == null ? 0 : data.OrderNo ) ,	//排序字段
				Backup1= (data.Backup1  == null ? "" : data.Backup1 ) ,	//备用字段1
				Backup2= (data.Backup2  == null ? "" : data.Backup2 ) ,	//备用字段2
				Backup3= (data.Backup3  == null ? "" : data.Backup3 ) ,	//备用字段3
				Backup4= (data.Backup4  == null ? "" : data.Backup4 ) ,	//备用字段4
				Backup5= (data.Backup5  == null ? "" : data.Backup5 ) 	//备用字段5
            };

            // Serialized and returned as text, like the list actions.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 表单提交
        /// </summary>
        /// <param name="KeyValue">主键</param> 
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PartyJoin27 formT)
        {
            try
            {
			    // A blank entity is created even on edit and is replaced by the loaded one just
			    // below.
			    PartyJoin27 data= new PartyJoin27();
                // The message is chosen up front from KeyValue alone: empty means insert,
                // non-empty means edit.
                string resulthit = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Loading the stored entity keeps fields not copied below, namely IsTemp,
                    // IsChecked, IsValid, DelFlag, OrderNo and the creation stamp, at their saved
                    // values.
                    data = _IPartyJoin27Bll.LoadFromId(Guid.Parse(KeyValue));
                }
			    else{
                    // The key for a new record is generated here and never taken from the posted
                    // form.
                    data.PartyJoin27OID = Guid.NewGuid();
             	}
                            // Only these posted fields reach the entity; the flags and OrderNo on
                            // formT are ignored.
                            data.Title= formT.Title;
                            data.CheckMark= formT.CheckMark;	//通过标记
                            data.UserID= formT.UserID;	//申请人标识
                            data.UserName= formT.UserName;
                            data.PartyJoin27Content= formT.PartyJoin27Content;
                            data.IsFinished= formT.IsFinished;	//是否已办结1已办结0未办结
                            data.FinishTime= formT.FinishTime;
                            // IDN always comes from the logged-in user on both insert and update,
                            // never from the form.
                            data.IDN= CurrentLoginUser.IDN;
                            // Creation stamps are set only on insert and edit stamps only on
                            // update, so a new record keeps its default EditDate and EditUserId.
                            if (string.IsNullOrEmpty(KeyValue))
                            {
                                data.Sys_CreateTime= DateTime.Now;
                                data.Sys_Creater= CurrentUserId;
                            }
                            else
                            {
                                data.EditDate= DateTime.Now;
                                data.EditUserId= CurrentUserId;
                            }

                            data.Backup1= formT.Backup1;	//备用字段1
                            data.Backup2= formT.Backup2;	//备用字段2
                            data.Backup3= formT.Backup3;	//备用字段3
                            data.Backup4= formT.Backup4;	//备用字段4
                            data.Backup5= formT.Backup5;	//备用字段5
                // One call serves both paths. Any exception from Guid.Parse, the load or the save
                // falls into the catch and is reported with Code -1.
                _IPartyJoin27Bll.SaveOrUpdate(data);

                // Success is true with Code "1"; the response body is whatever
                // JsonMessage.ToString returns.
                var jsonData = new JsonMessage();
                jsonData.Success = true;
                jsonData.Code = "1";
                jsonData.Message = resulthit;
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                // The exception message is sent to the client after the Chinese prefix, with
                // Success false.
                var jsonData = new JsonMessage();
                jsonData.Success = false;
                jsonData.Code = "-1";
                jsonData.Message = "操作失败：" + ex.Message;
                return Content(jsonData.ToString());
            }
        }

        /// <summary>
        /// 删除一条信息
        /// </summary>
        /// <param name="KeyValue">主键</param> 
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
			    bool hasrefer=true;
                string resulthit = "删除失败。";
                // KeyValues is split on commas, for example "a,b" gives two ids. A null KeyValues,
                // or an id that fails Guid.Parse, throws into the catch; ids earlier in the list
                // have already been passed to Delete by then.
                string[] ids = KeyValues.Split(',');

                foreach (string id in ids)
                {
                    resulthit = "有被引用的地方，不能删除。";
                }
                if (hasrefer)
                {
                    foreach (string id in ids)
                    {
                        // Each id is deleted in its own call, in the order given.
                        _IPartyJoin27Bll.Delete(Guid.Parse(id));                      
                    }
                    resulthit = "删除成功。";
                }

                // Success is reported only when the loop completes without an exception.
                var jsonData = new JsonMessage();
                jsonData.Success = true;
                jsonData.Code = "1";
                jsonData.Message = resulthit;
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage();
                jsonData.Success = false;
                jsonData.Code = "-1";
                jsonData.Message = "操作失败：" + ex.Message;
                return Content(jsonData.ToString());
            }
        }


        /// <summary>
        /// 检测，字段值是否重复存在
        /// </summary>
        /// <param name=“fieldName”>表对应的字段名</param>
        /// <param name=“recValue”>表对应的字段值</param>
        /// <returns>检测结果，0为没有重复，1为重复</returns>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {
            // Code carries the result: "0" when no match is found and "1" when the value exists.
            // Success and Message stay at their JsonMessage defaults.
            string isChecked = "0";

            // The field name and value are forwarded to the generic check exactly as received from
            // the request.
            if (_IPartyJoin27Bll.CheckFieldValueExist<PartyJoin27>(fieldName, recValue))
            {
                isChecked = "1";
            }

            var statusData = new JsonMessage();
            statusData.Code = isChecked;
            return Content(statusData.ToString());
        }

        /// <summary>
        /// 检测，在指定范围内字段值是否重复存在
        /// </summary>
        /// <param name=“fieldName”>表对应的字段名</param>
        /// <param name=“recValue”>表对应的字段值</param>
        /// <param name=“ScropFieldName”>限制范围表对应的字段名</param>
        /// <param name=“ScropFieldVal”>限制范围对应的字段名</param> 
        /// <returns>检测结果，0为没有重复，1为重复</returns>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            // Uses the same "0"/"1" Code convention as IsFieldValueExist.
            string isChecked = "0";

            // The same check, with the scope field, its value and filterWhere also forwarded as
            // received.
            if (_IPartyJoin27Bll.CheckFieldValueExistInScrop<PartyJoin27>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
            {
                isChecked = "1";
            }

            var statusData = new JsonMessage();
            statusData.Code = isChecked;
            return Content(statusData.ToString());
        } 

    }
}
