/*
 * Handles the approval opinions that workflow steps record, returning each result as JSON through
 * Content. Reads filter by process instance or work item by passing three parallel arrays
 * (property names, values, operators) to FindListByPropertyHql, or search by keywords with
 * FindListByForeignKeys, then project the entities into anonymous objects and serialize them.
 * SaveOpinion and SubmitForm first load an existing record, or start a fresh one with a new Guid,
 * and then hand it to SaveOrUpdate. The write, delete and GetSavedOpinion actions catch exceptions
 * and reply with a JsonMessage whose Code is "-1". SubmitUploadify stores a posted file under a
 * dated upload folder and describes it in JSON.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.IO;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// 描 述：流程意见
    /// </summary>
    public class TEntityWorkItemOpinionController : PublicController
    {
        /// <summary>
        /// Opinion business service, set from outside as a public property because the class never
        /// assigns it; every action except SubmitUploadify reads or writes through it.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }

        /// <summary>
        /// Workflow service, used only by ListSignedIdeasForGrid to turn a business entity id into
        /// a process instance id.
        /// </summary>
        public IWorkFlow _IWorkFlow {get;set;}

       

        #region 获取数据

        /// <summary>
        /// 已完成流程节点审批意见
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="procInstId"></param>
        /// <returns></returns>
        public ActionResult ListSignedIdeasForGrid(JqGridParam jqgridparam, string procInstId,string entityId)
        {
            //当前时间：用于诊断加载数据使用时间
            Stopwatch watch = CommonHelper.TimerStart();
            //procInstId是空，根据业务数据数据ID获取
            if (string.IsNullOrWhiteSpace(procInstId))
            {
                // A blank or whitespace procInstId is replaced by the instance found for entityId,
                // so callers may send either one; the filter below always uses the resolved value.
                procInstId = _IWorkFlow.getPorcInstIdByEntityId(entityId);
            }

            // The three arrays are parallel, so index i of names, values and operators forms one
            // condition, and their lengths must match. Here they hold a single condition,
            // proceIntId = procInstId.
            string[] _filterin_PropertyName =
           { 
                TEntityWorkItemOpinion.PropertyNameproceIntId
           };

            string[] _filterin_PropertyValue =
            {
               procInstId
            };
            string[] _filterin_LinkOpera =
            {
             " = "
            };

            // jqgridparam is passed by ref so the query can write total, page and records back;
            // the paging envelope below reads those updated values.
            IList<TEntityWorkItemOpinion> list = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparam, _filterin_PropertyName, _filterin_PropertyValue, _filterin_LinkOpera);

            // costtime is taken before rows is built, and the Select is lazy, so the time covers
            // the query but not the projection. IsAgree becomes 同意 only when the stored value is
            // 1; null, 0 or any other number gives 不同意. ImageUrl puts the signer's DomainName into
            // the SignData route so the client can load that user's signature image.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = list.Select(entity => new
                {
                    //签署意见
                    WorkItemId = entity.WorkItemId,
                    TEntityWorkItemOpinionOID = entity.TEntityWorkItemOpinionOID,
                    Opinion = entity.Opinion,
                    DomainName = entity.DomainName,
                    IsSign = entity.IsSign,
                    IsAgree = ((null != entity.IsAgree && entity.IsAgree == 1) ? true : false) ? "同意" : "不同意",
                    OpePersonName = entity.OpePersonName,
                    CreateTime = (null == entity.CreateTime ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss",
                         System.Globalization.DateTimeFormatInfo.InvariantInfo)),
                    ImageUrl = "/SysModule/SignData/GetSignImage?userDomain=" + entity.DomainName,
                })
            };
            // Serialization enumerates the deferred Select, so each row is projected here.
            string JSON = jsondata.ToJson();
            return Content(JSON);
        }
        /// <summary>
        /// 根据具体的环节否存储
        /// </summary>
        /// <param name="jqGridParam"></param>
        ///<param name="WorkItemId"></param>
        /// <returns></returns>
        public ActionResult IsSavedIdeas(JqGridParam jqGridParam, string WorkItemId)
        {
            //filter
            string[] _filterin_PropertyName =
           { 
               TEntityWorkItemOpinion.PropertyNameWorkItemId
           };

            // Single condition WorkItemId = WorkItemId; no entity or process filter is added, so
            // any opinion stored for that work item counts.
            string[] _filterin_PropertyValue =
            {
                WorkItemId
            };
            string[] _filterin_LinkOpera =
            {
             " = "
            };
            IList<TEntityWorkItemOpinion> list = new List<TEntityWorkItemOpinion>();
            // The list created on the line above is discarded and replaced by the query result.
            list = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqGridParam, _filterin_PropertyName, _filterin_PropertyValue, _filterin_LinkOpera);
            // One or more matching rows means the step already has a saved opinion, so the reply
            // is an object holding only the isSaved flag.
            bool isSaved = false;
            if (list.Count > 0)
            {
                isSaved = true;
            }
            var jsondata = new
            {
                isSaved = isSaved
            };

            string json = jsondata.ToJson();
            return Content(json);
        }

        #endregion

        #region 获取表单json数据
        /// <summary>
        /// 根据datagrig获取条件显示字典
        /// </summary>
        /// <returns>返回字典值</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string tEntityWorkItemOpinionOID)
        {
            //当前时间：用于诊断加载数据使用时间
            Stopwatch watch = CommonHelper.TimerStart();
            // Only keywords narrows the search; paging comes from jqgridparam, which the service
            // updates by ref.
            IList<TEntityWorkItemOpinion> list = _ITEntityWorkItemOpinionBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each user id equal to default(Guid) means no user and becomes an empty string. Any
            // other id costs one FindEntityByGet lookup, so a page of 20 rows can make up to 40
            // lookups. A null date becomes an empty string; any other date is written as
            // yyyy-MM-dd HH:mm:ss with the invariant culture.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows =
                list.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                    EditUserName = entity.EditUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                    TEntityWorkItemOpinionOID = entity.TEntityWorkItemOpinionOID,
                    Title = entity.Title,
                    OpinionType = entity.OpinionType,
                    Opinion = entity.Opinion,
                    IsAgree = entity.IsAgree,
                    Entity = entity.Entity,
                    EntityType = entity.EntityType,
                    Activity = entity.Activity,
                    EntityWorkItemStatusCode = entity.EntityWorkItemStatusCode,
                    Role = entity.Role,
                    RoleName = entity.RoleName,
                    OpePerson = entity.OpePerson,
                    OpePersonName = entity.OpePersonName,
                    StartTime = entity.StartTime == null ? "" : ((DateTime)entity.StartTime).ToString("yyyy-MM-dd HH:mm:ss",
                    System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    EndTime = entity.EndTime == null ? "" : ((DateTime)entity.EndTime).ToString("yyyy-MM-dd HH:mm:ss",
                    System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Version = entity.Version,
                    IsValid = entity.IsValid,
                    WorkItemId = entity.WorkItemId,
                    proceIntId = entity.proceIntId,
                    EntityWorkItemId = entity.EntityWorkItemId,
                    TEntityWorkItemOpinio_Flag = entity.TEntityWorkItemOpinio_Flag,
                    TEntityWorkItemOpinio_Active = entity.TEntityWorkItemOpinio_Active,
                    EditUserId = entity.EditUserId,
                    EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    CreateUserId = entity.CreateUserId,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,
                    DelFlag = entity.DelFlag,
                    IsFlowEnd = entity.IsFlowEnd
                })
            };

            // Serializing runs the deferred projection, so the user lookups happen during this
            // call.
            string JSON = jsondata.ToJson();
            return Content(JSON);
        }


        /// <summary>
        /// 根据下拉列表ajax获取数据
        /// </summary>
        /// <returns>返回字典值</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityWorkItemOpinionOID)
        {
            IList<TEntityWorkItemOpinion> list = new List<TEntityWorkItemOpinion>();
            // A non-empty id returns just that record, for example to preselect the current value;
            // otherwise the dropdown gets the keyword search.
            if (TEntityWorkItemOpinionOID != null && TEntityWorkItemOpinionOID != "")
                list = _ITEntityWorkItemOpinionBll.FindListById(TEntityWorkItemOpinionOID);
            else
                list = _ITEntityWorkItemOpinionBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // id and text are the pair select2 reads, while value and name repeat the same data
            // for dropdowns that expect those keys.
            var jsondata = list.Select(entity => new
            {
                id = entity.TEntityWorkItemOpinionOID,
                text = entity.Title,//注意：text为select2需要使用的
                value = entity.TEntityWorkItemOpinionOID,
                name = entity.Title
            });
            // Unlike the grid actions, the reply is a bare array with no paging envelope.
            return Content(JsonHelper.ToJson(jsondata));
        }


        /// <summary>
        /// 显示编辑窗体显示需要的实体json数据
        /// </summary>
        /// <param name="KeyValue">传入的参数KeyValue:主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a null or malformed KeyValue, and this action has no try/catch,
            // so such an error leaves the action as an exception and no JSON is returned.
            TEntityWorkItemOpinion entity = _ITEntityWorkItemOpinionBll.LoadFromId(Guid.Parse(KeyValue));
            // Same field set and date formatting as a ListJsonForGrid row, so the edit form can
            // share that shape.
            var jsondata = new
            {
                CreateUserName = entity.CreateUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                EditUserName = entity.EditUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                TEntityWorkItemOpinionOID = entity.TEntityWorkItemOpinionOID,
                Title = entity.Title,
                OpinionType = entity.OpinionType,
                Opinion = entity.Opinion,
                IsAgree = entity.IsAgree,
                Entity = entity.Entity,
                EntityType = entity.EntityType,
                Activity = entity.Activity,
                EntityWorkItemStatusCode = entity.EntityWorkItemStatusCode,
                Role = entity.Role,
                RoleName = entity.RoleName,
                OpePerson = entity.OpePerson,
                OpePersonName = entity.OpePersonName,
                StartTime = entity.StartTime == null ? "" : ((DateTime)entity.StartTime).ToString("yyyy-MM-dd HH:mm:ss",
                System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EndTime = entity.EndTime == null ? "" : ((DateTime)entity.EndTime).ToString("yyyy-MM-dd HH:mm:ss",
                System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Version = entity.Version,
                IsValid = entity.IsValid,
                WorkItemId = entity.WorkItemId,
                proceIntId = entity.proceIntId,
                EntityWorkItemId = entity.EntityWorkItemId,
                TEntityWorkItemOpinio_Flag = entity.TEntityWorkItemOpinio_Flag,
                TEntityWorkItemOpinio_Active = entity.TEntityWorkItemOpinio_Active,
                EditUserId = entity.EditUserId,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd
            };
            string JSON = jsondata.ToJson();
            return Content(JSON);
        }
        #endregion

        #region 已保存的意见
        /// <summary>
        /// Returns the IsAgree and Opinion already stored for a work item, so the opinion form can
        /// be refilled.
        /// </summary>
        public ActionResult GetSavedOpinion(string workitemid)
        {
            try
            {
                TEntityWorkItemOpinion entity = new TEntityWorkItemOpinion();
                // A fresh JqGridParam carries default paging, which is enough here because only
                // the first row is read.
                JqGridParam jqGridParam = new JqGridParam();

                //filter
                string[] _filterin_PropertyName =
               { 
                   TEntityWorkItemOpinion.PropertyNameWorkItemId
               };

                string[] _filterin_PropertyValue =
                {
                    workitemid
                };
                string[] _filterin_LinkOpera =
                {
                 "="
                };

                IList<TEntityWorkItemOpinion> list = new List<TEntityWorkItemOpinion>();
                list = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqGridParam, _filterin_PropertyName, _filterin_PropertyValue, _filterin_LinkOpera);

                // When several rows match the work item, only the first one returned is used.
                if (list != null && list.Count > 0)
                {
                    var data = new
                    {
                        IsAgree = list[0].IsAgree,
                        Opinion = list[0].Opinion
                    };
                    string json = JsonHelper.ToJson(data);
                    return Content(json);
                }
                else
                {
                    // With no saved opinion, IsAgree is the string "-1", while a found record
                    // returns its stored value, so the client has to accept both forms.
                    var data = new
                    {
                        IsAgree = "-1",
                        Opinion = ""
                    };
                    string json = JsonHelper.ToJson(data);
                    return Content(json);
                }
            }
            catch (Exception ex)
            {
                // Any failure becomes a JsonMessage with Success false, Code "-1" and the
                // exception text after 操作失败：.
                JsonMessage message = new JsonMessage();
                message.Success = false;
                message.Code = "-1";
                message.Message = "操作失败：" + ex.Message;
                return Content(message.ToString());
            }
        }
        #endregion

        #region 提交数据
        /// <summary>
        /// 保存/编辑页面form表单数据
        /// </summary>
        /// <returns></returns>
        public ActionResult SaveOpinion(string entityId, string entityTypeId, string IsAgree, string Opinion, string NeedSign,
            string workitemid, string proceIntId, string ActDefId)
        {
            // Keeps one opinion per work item: it looks one up by workitemid and then either
            // updates it or builds a new record.
            try
            {
                TEntityWorkItemOpinion entity = new TEntityWorkItemOpinion();
                JqGridParam jqGridParam = new JqGridParam();

                //filter
                string[] _filterin_PropertyName =
               { 
                   TEntityWorkItemOpinion.PropertyNameWorkItemId
               };

                string[] _filterin_PropertyValue =
                {
                    workitemid
                };
                string[] _filterin_LinkOpera =
                {
                 "="
                };

                IList<TEntityWorkItemOpinion> list = new List<TEntityWorkItemOpinion>();
                // Same WorkItemId lookup as GetSavedOpinion, so a form loaded from there saves
                // back onto the same row.
                list = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqGridParam, _filterin_PropertyName, _filterin_PropertyValue, _filterin_LinkOpera);
                if (list != null && list.Count > 0)
                {
                    // On update only Opinion and IsAgree change; IsSign, DomainName, the ids and
                    // the creation fields keep their first-save values.
                    entity = list[0];
                    entity.Opinion = Opinion;
                    // An empty IsAgree is stored as 0, which ListSignedIdeasForGrid shows as 不同意.
                    // A non-numeric value makes int.Parse throw, and the catch below reports it.
                    entity.IsAgree = string.IsNullOrEmpty(IsAgree) ? 0 : int.Parse(IsAgree);
                }
                else//新增加
                {
                    // A new record gets a fresh Guid key before SaveOrUpdate, so that call sees a
                    // populated id in both branches.
                    entity.TEntityWorkItemOpinionOID = Guid.NewGuid();
                    entity.OpinionType = 1;//1为流转意见,
                    entity.Opinion = Opinion;
                    entity.IsSign = string.IsNullOrEmpty(NeedSign) ? 0 : int.Parse(NeedSign);
                    // The signer's domain comes from the logged-in user rather than the request;
                    // ListSignedIdeasForGrid later builds the signature image URL from it.
                    entity.DomainName = CurrentLoginUser.DomainName;
                    // Convert.ToInt32 returns 0 for a null string but throws for an empty or
                    // non-numeric one, so proceIntId must be numeric or absent.
                    entity.proceIntId = Convert.ToInt32(proceIntId);
                    entity.IsAgree = string.IsNullOrEmpty(IsAgree) ? 0 : int.Parse(IsAgree);
                    // A blank entityId or entityTypeId is stored as Guid.Empty; a non-blank value
                    // that is not a Guid throws and is reported by the catch.
                    entity.Entity = string.IsNullOrEmpty(entityId) ? Guid.Empty : Guid.Parse(entityId);
                    entity.EntityType = string.IsNullOrEmpty(entityTypeId) ? Guid.Empty : Guid.Parse(entityTypeId);
                    entity.OpePerson = CurrentUserId;
                    entity.OpePersonName = CurrentLoginUser.UserName;
                    entity.IsValid = true;
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;
                    entity.TEntityWorkItemOpinio_Flag = true;
                    entity.TEntityWorkItemOpinio_Active = true;
                    entity.IsTemp = false;
                    entity.IsChecked = true;
                    entity.DelFlag = false;
                    entity.ActDefId = ActDefId;

                    // A blank workitemid gives WorkItemId 0, while the lookup above searched with
                    // the raw string.
                    entity.WorkItemId = string.IsNullOrEmpty(workitemid) ? 0 : int.Parse(workitemid);

                }
                // One call covers both branches: the loaded entity is updated and the new one is
                // inserted.
                _ITEntityWorkItemOpinionBll.SaveOrUpdate(entity);
                // On success the reply is Code "1" with the message 意见保存成功.
                JsonMessage message = new JsonMessage();
                message.Success = true;
                message.Code = "1";
                message.Message = "意见保存成功";
                return Content(message.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage message = new JsonMessage();
                message.Success = false;
                message.Code = "-1";
                message.Message = "操作失败：" + ex.Message;
                return Content(message.ToString());
            }
        }

        /// <summary>
        /// Saves the generic edit form. A non-empty KeyValue loads and overwrites that record, and
        /// an empty one creates a record with a new Guid.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TEntityWorkItemOpinion formT)
        {
            try
            {
                TEntityWorkItemOpinion entity = new TEntityWorkItemOpinion();
                string Message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Guid.Parse throws for a malformed key, and the catch turns that into a Code
                    // "-1" reply.
                    entity = _ITEntityWorkItemOpinionBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.TEntityWorkItemOpinionOID = Guid.NewGuid();
                }
                // Only the business fields are copied from the posted form. Creation, edit,
                // DelFlag, IsTemp, IsChecked and IsFlowEnd fields are not copied, so they keep the
                // loaded values, or type defaults on a new record.
                entity.Title = formT.Title;
                entity.OpinionType = formT.OpinionType;
                entity.Opinion = formT.Opinion;
                entity.IsAgree = formT.IsAgree;
                entity.Entity = formT.Entity;
                entity.EntityType = formT.EntityType;
                entity.Activity = formT.Activity;
                entity.EntityWorkItemStatusCode = formT.EntityWorkItemStatusCode;
                entity.Role = formT.Role;
                entity.RoleName = formT.RoleName;
                entity.OpePerson = formT.OpePerson;
                entity.OpePersonName = formT.OpePersonName;
                entity.StartTime = formT.StartTime;
                entity.EndTime = formT.EndTime;
                entity.Version = formT.Version;
                entity.IsValid = formT.IsValid;
                entity.WorkItemId = formT.WorkItemId;
                entity.proceIntId = formT.proceIntId;
                entity.EntityWorkItemId = formT.EntityWorkItemId;
                entity.TEntityWorkItemOpinio_Flag = formT.TEntityWorkItemOpinio_Flag;
                entity.TEntityWorkItemOpinio_Active = formT.TEntityWorkItemOpinio_Active;
                // Persists the entity whether it was loaded or newly created.
                _ITEntityWorkItemOpinionBll.SaveOrUpdate(entity);
                JsonMessage message = new JsonMessage();
                message.Success = true;
                message.Code = "1";
                message.Message = Message;
                return Content(message.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage message = new JsonMessage();
                message.Success = false;
                message.Code = "-1";
                message.Message = "操作失败：" + ex.Message;
                return Content(message.ToString());
            }

        }
        #endregion

        #region 删除数据
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">需要删除的主键值，多个以逗号分割</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Deletes records by primary key, given as one comma-separated string.
            try
            {
                bool IsOk = true;
                string Message = "删除失败。";
                // Splitting "a,b" gives two ids. A null KeyValues throws here and is reported by
                // the catch.
                string[] Ids = KeyValues.Split(',');
                foreach (string id in Ids)
                {
                    Message = "有被引用的地方，不能删除。";
                }
                if (IsOk)
                {
                    // Ids are parsed and deleted one at a time, so if a later id fails to parse,
                    // Delete has already been called for the ids before it.
                    foreach (string id in Ids)
                    {
                        _ITEntityWorkItemOpinionBll.Delete(Guid.Parse(id));

                    }
                    Message = "删除成功。";
                }

                // The reply reports Success true with whatever text Message holds at this point.
                JsonMessage message = new JsonMessage();
                message.Success = true;
                message.Code = "1";
                message.Message = Message;
                return Content(message.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage message = new JsonMessage();
                message.Success = false;
                message.Code = "-1";
                message.Message = "操作失败：" + ex.Message;
                return Content(message.ToString());
            }


        }

        #endregion

        /// <summary>
        /// Uploadify上传图片
        /// </summary>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            // Stores a file posted by the Uploadify widget and returns its stored path and size as
            // JSON.
            try
            {
                System.Threading.Thread.Sleep(1000);
                string Message = "";
                // A missing file, empty file name or zero-length body ends the request with 404
                // before anything is written.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                // A new Guid string names the stored file, so two uploads with the same original
                // name never share a path.
                string fid = CommonHelper.GetGuid;
                long filesize = Filedata.ContentLength;//文件大小
                string fileEx = Path.GetExtension(Filedata.FileName);//后缀名
                // Extensions that CommonHelper.IsServerScript flags are refused with a plain-text
                // message before any path is built.
                if (CommonHelper.IsServerScript(fileEx))
                {
                    return Content("不允许上传该类型的文件");
                }
                // Uploads are grouped in a folder named after the current date in yyyyMMdd form.
                string dir = DateTime.Now.ToString("yyyyMMdd");
                string user = "userid";
                // The pattern gives ~/Upload/File/userid/<yyyyMMdd>/<fid><ext>; for example, a
                // .png file ends up as <fid>.png inside that day's folder.
                string virtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", user, dir, fid, fileEx);
                string path = Server.MapPath(virtualPath);//文件路径
                string ServerPath = Path.GetDirectoryName(path);
                // CreateDirectory also creates any missing parent folders and does nothing when
                // the folder already exists, so SaveAs can assume the directory is there.
                Directory.CreateDirectory(ServerPath); //根据Path创建相应的文件目录.没有此步,后面保存文件时提示找不到目录
                // A file already at this path is left as it is and not overwritten.
                if (!System.IO.File.Exists(path))
                {
                    Filedata.SaveAs(path);
                }
                // FilePath is the virtual path beginning with ~, not the physical path from
                // MapPath, so the client can store it and resolve it later.
                var data = new
                {
                    id = fid,
                    FolderId = FolderId,
                    FileName = Filedata.FileName,
                    FilePath = virtualPath,
                    FileSize = filesize.ToString(),
                    FileType = fileEx,
                    Memo = "",
                    CreateUserName = "",
                    CreateDate = ""
                };
                var result = new
                {
                    Message = Message,
                    data = data
                };
                return Content(JsonHelper.ToJson(result));
            }
            catch (Exception ex)
            {
                // Unlike the other actions, an error here returns only the raw exception message
                // instead of a JsonMessage.
                return Content(ex.Message);
            }
        }

    }
}
