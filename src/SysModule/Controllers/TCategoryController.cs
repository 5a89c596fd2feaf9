/*
 * Serves a category entity to a jqGrid-style page as JSON: a paged grid list, dropdown lists, one
 * record for an edit form, create or update with a per-field change log, deletion by a
 * comma-separated key list, a file upload, and two tree views. Each action asks the business
 * objects held in _ITCategoryBll and _ITIDNBll for entities, projects them into anonymous objects,
 * serializes them with JsonHelper.ToJson and returns the text through Content. The tree-grid view
 * is built by the recursive TreeGridJson, which writes its rows depth-first and numbers them with
 * the lft and rgt counters stored on the controller instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using ZalraRen.Utility;
using ZalraRen.Data;
using System.Text;
using ZalraRen.Service;
using System.Diagnostics;
using System.IO;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class TCategoryController : PublicController
    {
        /// <summary>
        /// The business objects are public settable properties that no action assigns, and every
        /// action uses them without a null check, so they must be set before any action runs.
        /// </summary>
        public ITCategoryBll _ITCategoryBll { get; set; }
        /// <summary>
        /// Supplies the organization entity that a category references through entity.IDN by its
        /// integer key TIDNOID.
        /// </summary>
        public ITIDNBll _ITIDNBll { get; set; }

        /// <summary>
        /// 分类列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件传递的基本参数</param>
        /// <param name="keywords">查询关键词</param>
        /// <param name="IDN">外键，关联Ｉ_Ｄ_Ｎ</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string IDN, string tCategoryOID )
        {
            // Members of the anonymous object below are evaluated in order, so costtime covers the
            // sort-key rewrite and the query but not the row projection with its user lookups.
            Stopwatch stopwatch = CommonHelper.TimerStart();
            #region 特殊查询条件

            // The grid column IDNName has no stored field of its own, so sorting on it is sent to
            // the related organization's OrganizeName; the Trim means " IDNName " also matches.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "IDNName")
            {
                jqgridparam.sidx = "IDN.OrganizeName";
            }

            #endregion

            // jqgridparam goes by ref so the query can fill in total, page and records, which the
            // JSON below then reads back.
            IList<TCategory> ListData = _ITCategoryBll.FindListByForeignKeys(ref jqgridparam, keywords, IDN);
            // Shapes the reply the grid reads, with paging figures and a rows array; in each row a
            // missing organization gives iDN_IDN 0 and an empty iDN_Name.
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = ( 
                    from entity in ListData 
                    select new {
// These two fields carry user names looked up from CreateUserId and EditUserId, with "" for
// Guid.Empty; each non-empty id costs one FindEntityByGet call, so a page of 20 rows can make up
// to 40 lookups.
FK_Category_ProfCategoryOID = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet( entity.CreateUserId ).UserName : "", 
FK_Category_PeopleStatus = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet( entity.EditUserId ).UserName : "", 
tCategoryOID = entity.TCategoryOID, //分类标识
categoryName = entity.CategoryName, //分类名称
cascadeId = entity.CascadeId, //级联ID
orderNo = entity.OrderNo, //展示顺序
subjectCode = entity.SubjectCode, //业务编
subjectName = entity.SubjectName, //业务名称
parentId = entity.ParentId, //父节点标识
tCategory_Flag = entity.TCategory_Flag, //Flag
tCategory_ActiveFlag = entity.TCategory_ActiveFlag, //激活状态
sys_CreaterId = entity.Sys_CreaterId, //创建人
sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), //创建日期
tCategoryDesc = entity.TCategoryDesc, //描述
companyID = entity.CompanyID, //所属机构
editDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), //编辑日期
createTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), //创建日期
createUserId = entity.CreateUserId, //创建人员
editUserId = entity.EditUserId, //编辑人员
editContent = entity.EditContent, //编辑内容
isTemp = entity.IsTemp, //是否暂存
isChecked = entity.IsChecked, //审核状态
isValid = entity.IsValid, //是否有效
delFlag = entity.DelFlag, //删除标识
isFlowEnd = entity.IsFlowEnd, //流程是否结束
enable = entity.Enable, //状态
iDN_IDN =  entity.IDN != null ? entity.IDN.TIDNOID : 0, 
iDN_Name =  entity.IDN != null ? entity.IDN.OrganizeName : "", 


                    }).ToArray( )      
            };
            // The nullable dates above are written with the invariant culture as "yyyy-MM-dd
            // HH:mm:ss", so the text does not change with the server's culture.
            return Content(JsonHelper.ToJson(json));
        }


         /// <summary>
        /// 分类下拉列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件传递的基本参数</param>
        /// <param name="keywords">查询关键词</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string IDN,string TCategoryOID)
        {
            // A non-empty TCategoryOID loads matching rows by key, and Guid.Parse throws on
            // malformed text because this action has no catch; otherwise the same keyword and
            // organization search as the grid is used.
            IList<TCategory> ListData = new List<TCategory>();
            if (TCategoryOID != null && TCategoryOID != "")
                ListData = _ITCategoryBll.FindListById(Guid.Parse(TCategoryOID));
            else
                ListData = _ITCategoryBll.FindListByForeignKeys(ref jqgridparam, keywords, IDN);
            var json = ( 
                 from entity in ListData 
                    select new {
                        // Key and name are each sent twice, as id/value and text/name, so widgets
                        // that expect either naming can bind to the same array.
                        id= entity.TCategoryOID,
                        text=entity.CategoryName,
                        value= entity.TCategoryOID,
                        name = entity.CategoryName,
                    }).ToArray( );      
            return Content(JsonHelper.ToJson(json));
        }
        
        #region 增、删、改


        /// <summary>
        /// 修改实体前取得实体的JSON对象
        /// </summary>
        /// <param name="KeyValue">实体标识，多个用逗号[,]分开</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // KeyValue must hold exactly one Guid, because a comma-separated list makes Guid.Parse
            // throw; the reply uses the same field names as a grid row, so the form can be filled
            // from either.
            TCategory entity = _ITCategoryBll.LoadFromId(Guid.Parse(KeyValue));
            var json = new
            {
                FK_Category_ProfCategoryOID = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet( entity.CreateUserId ).UserName : "", 
                FK_Category_PeopleStatus = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet( entity.EditUserId ).UserName : "", 
                tCategoryOID = entity.TCategoryOID, //分类标识
                categoryName = entity.CategoryName, //分类名称
                cascadeId = entity.CascadeId, //级联ID
                orderNo = entity.OrderNo, //展示顺序
                subjectCode = entity.SubjectCode, //业务编
                subjectName = entity.SubjectName, //业务名称
                parentId = entity.ParentId, //父节点标识
                tCategory_Flag = entity.TCategory_Flag, //Flag
                tCategory_ActiveFlag = entity.TCategory_ActiveFlag, //激活状态
                sys_CreaterId = entity.Sys_CreaterId, //创建人
                sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), //创建日期
                tCategoryDesc = entity.TCategoryDesc, //描述
                companyID = entity.CompanyID, //所属机构
                editDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), //编辑日期
                createTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), //创建日期
                createUserId = entity.CreateUserId, //创建人员
                editUserId = entity.EditUserId, //编辑人员
                editContent = entity.EditContent, //编辑内容
                isTemp = entity.IsTemp, //是否暂存
                isChecked = entity.IsChecked, //审核状态
                isValid = entity.IsValid, //是否有效
                delFlag = entity.DelFlag, //删除标识
                isFlowEnd = entity.IsFlowEnd, //流程是否结束
                enable = entity.Enable, //状态
                iDN_IDN =  entity.IDN != null ? entity.IDN.TIDNOID : 0, 
                iDN_Name =  entity.IDN != null ? entity.IDN.OrganizeName : "", 
            };
            string res = JsonHelper.ToJson(json);
            return Content(res);
        }

        /// <summary>
        /// 提交实体表单
        /// </summary>
        /// <param name="KeyValue">实体标识，多个用逗号[,]分开</param>
        /// <param name="formT">实体对象</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TCategory formT, string IDN)
        {
            // Any exception, from key parsing, loading, organization lookup or saving, becomes a
            // JSON message with Code "-1" and the exception's text.
            try
            {
             TCategory entity = new TCategory();
             // An empty KeyValue means insert and a non-empty one means update; the same test
             // later decides whether changes are logged.
             string msg = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _ITCategoryBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A new row gets a fresh key here, but the next lines still let a non-empty
                // formT.TCategoryOID replace it.
                entity.TCategoryOID=Guid.NewGuid( ); 
            }
            // For every copied field the change log is appended before the assignment, because the
            // old value is gone once it is overwritten; only updates whose value really changes
            // are logged, e.g. renaming "A" to "B" appends user name, current time,
            // "CategoryName:A=>B<br/>".
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.TCategoryOID ==formT.TCategoryOID) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"TCategoryOID:"+entity.TCategoryOID+"=>"+formT.TCategoryOID+"<br/>":"";
            // Only the key is copied on a condition, so an empty Guid from the form keeps the
            // loaded or newly made key; the other fields are overwritten even when the form sends
            // null.
            if (formT.TCategoryOID != Guid.Empty) entity.TCategoryOID =formT.TCategoryOID;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.CategoryName ==formT.CategoryName) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"CategoryName:"+entity.CategoryName+"=>"+formT.CategoryName+"<br/>":"";
            entity.CategoryName =formT.CategoryName;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.CascadeId ==formT.CascadeId) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"CascadeId:"+entity.CascadeId+"=>"+formT.CascadeId+"<br/>":"";
            entity.CascadeId =formT.CascadeId;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.SubjectCode ==formT.SubjectCode) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"SubjectCode:"+entity.SubjectCode+"=>"+formT.SubjectCode+"<br/>":"";
            entity.SubjectCode =formT.SubjectCode;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.SubjectName ==formT.SubjectName) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"SubjectName:"+entity.SubjectName+"=>"+formT.SubjectName+"<br/>":"";
            entity.SubjectName =formT.SubjectName;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.ParentId ==formT.ParentId) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"ParentId:"+entity.ParentId+"=>"+formT.ParentId+"<br/>":"";
            entity.ParentId =formT.ParentId;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.TCategory_Flag ==formT.TCategory_Flag) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"TCategory_Flag:"+entity.TCategory_Flag+"=>"+formT.TCategory_Flag+"<br/>":"";
            entity.TCategory_Flag =formT.TCategory_Flag;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.TCategory_ActiveFlag ==formT.TCategory_ActiveFlag) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"TCategory_ActiveFlag:"+entity.TCategory_ActiveFlag+"=>"+formT.TCategory_ActiveFlag+"<br/>":"";
            entity.TCategory_ActiveFlag =formT.TCategory_ActiveFlag;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.Sys_CreaterId ==formT.Sys_CreaterId) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"Sys_CreaterId:"+entity.Sys_CreaterId+"=>"+formT.Sys_CreaterId+"<br/>":"";
            entity.Sys_CreaterId =formT.Sys_CreaterId;
            // Sys_CreateTime is compared as a nullable value, so null on both sides counts as
            // equal and logs nothing.
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.Sys_CreateTime ==formT.Sys_CreateTime) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"Sys_CreateTime:"+entity.Sys_CreateTime+"=>"+formT.Sys_CreateTime+"<br/>":"";
            entity.Sys_CreateTime =formT.Sys_CreateTime;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.TCategoryDesc ==formT.TCategoryDesc) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"TCategoryDesc:"+entity.TCategoryDesc+"=>"+formT.TCategoryDesc+"<br/>":"";
            entity.TCategoryDesc =formT.TCategoryDesc;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.CompanyID ==formT.CompanyID) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"CompanyID:"+entity.CompanyID+"=>"+formT.CompanyID+"<br/>":"";
            entity.CompanyID =formT.CompanyID;
            entity.EditContent += !(string.IsNullOrEmpty(KeyValue) || entity.Enable ==formT.Enable) ? CurrentLoginUser.UserName+DateTime.Now.ToString()+"Enable:"+entity.Enable+"=>"+formT.Enable+"<br/>":"";
            // Fields not copied here, such as OrderNo, CreateTime, CreateUserId, EditUserId,
            // IsValid and DelFlag, keep their loaded values on update and their defaults on
            // insert.
            entity.Enable =formT.Enable;
                       //实体为外键
            if ( !IDN.IsNullOrEmpty( )) {
              // The organization key arrives as text and int.Parse throws on non-numeric input,
              // which the catch reports; an empty value clears the link.
              entity.IDN = _ITIDNBll.LoadFromId(int.Parse(IDN)); 
            }
            else
                entity.IDN = null;
            
            // One call persists both paths, the newly built entity on insert and the loaded one on
            // update.
            _ITCategoryBll.SaveOrUpdate(entity);
                JsonMessage jm = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = msg
                };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(jm.ToString());
            }
        }
        
            /// <summary>
        /// 根据KeyValues批删实体对象
        /// </summary>
        /// <param name="KeyValues">实体标识，多个用逗号[,]分开</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool Flag = true;
                string msg = "删除失败。";
                // An empty KeyValues splits into one empty string that Guid.Parse rejects, and a
                // null one throws on Split; both end in the catch.
                string[] id = KeyValues.Split(',');
                foreach (string i in id) {
                    msg = "有被引用的地方，不能删除。";
                }
                if (Flag)
                {
                    // Keys are deleted one at a time, so if a later key fails to parse or delete,
                    // the keys before it have already been passed to Delete when the failure
                    // message is returned.
                    foreach (string i in id)
                    {
                        _ITCategoryBll.Delete(Guid.Parse( i));
                    }
                    // This message is reached only after every key in the list has been deleted.
                    msg = "删除成功。";
                }
                JsonMessage jm = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = msg
                };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(jm.ToString());
            }
        }
        
         #endregion


        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="FolderId">文件所在文件夹</param>
        /// <param name="Filedata">文件</param>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                System.Threading.Thread.Sleep(1000);
                string _ErrorMessage = "";
                // A missing file, an empty name or zero length gets a 404 rather than a JSON
                // message.
                if (Filedata == null) { return HttpNotFound(); }
                if (string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0) { return HttpNotFound(); }

                // The stored file is named after a fresh GUID, so of the uploaded name only its
                // extension reaches the disk path.
                string FileId = CommonHelper.GetGuid;
                long _FileSize = Filedata.ContentLength;
                string _FileExtension = Path.GetExtension(Filedata.FileName);
                // Extensions that IsServerScript flags are turned away with a 404 before anything
                // is written.
                if (CommonHelper.IsServerScript(_FileExtension)) { return HttpNotFound(); }
                string _CreateDate = DateTime.Now.ToString("yyyyMMdd");
                string _PatientID = "userid";
                // The path has the form ~/Upload/File/userid/<yyyyMMdd>/<FileId><ext>, e.g. a
                // ".pdf" upload lands at ~/Upload/File/userid/<today>/<guid>.pdf.
                string _RelativePath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", _PatientID, _CreateDate, FileId, _FileExtension);
                string _FilePath = Server.MapPath(_RelativePath);
                string _DirectoryName = System.IO.Path.GetDirectoryName(_FilePath);
                // CreateDirectory makes every missing folder on the path and does nothing when
                // they already exist.
                Directory.CreateDirectory(_DirectoryName);

                // An existing file at the path is never overwritten; since the name is a new GUID,
                // a clash is not expected.
                if (!System.IO.File.Exists(_FilePath))
                {
                    Filedata.SaveAs(_FilePath);
                }

                // The reply echoes FolderId, the original name, the relative path and the size as
                // a string; Thumbnail, CreateUserId and CreateDate are sent empty, and message
                // stays empty on success.
                var dataJson = new { FileId = FileId, Folder = FolderId, Name = Filedata.FileName, RelativePath = _RelativePath, Size = _FileSize.ToString(), Extension = _FileExtension, Thumbnail = "", CreateUserId = "", CreateDate = "" };
                var json = new { message = _ErrorMessage, data = dataJson };
                return Content(JsonHelper.ToJson(json));

            }
            catch (Exception ex)
            {
                // On failure only the bare exception text is returned, not the message/data shape
                // the success path uses.
                return Content(ex.Message);
            }
        }


             /// <summary>
        /// 机构下拉列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件传递的基本参数</param>
        /// <param name="keywords">查询关键词</param>
        /// <returns></returns>
        public ActionResult IDNListJsonForDdl(JqGridParam jqgridparam, string keywords,string TIDNOID)
        {
            IList<TIDN> ListData = new List<TIDN>();
            // TIDNOID is an integer key, unlike the Guid keys of categories, and int.Parse throws
            // on non-numeric text; without it the search uses keywords and the paging parameters.
            if (TIDNOID != null && TIDNOID != "")
                ListData = _ITIDNBll.FindListById(int.Parse(TIDNOID));
            else
                 ListData = _ITIDNBll.FindListByKeyWords(ref jqgridparam, keywords);
            var json = ( 
                 from entity in ListData 
                    select new {
                        // Uses the same four-key item shape as the category dropdown, so one
                        // client helper can read both.
                        id= entity.TIDNOID,
                        text=entity.OrganizeName,
                        value= entity.TIDNOID,
                        name = entity.OrganizeName,
                    }).ToArray( );      
            return Content(JsonHelper.ToJson(json));
        }

        public ActionResult TreeJson()
        {
            // Passes null for all three filter arguments and sorts by OrderNo ascending, so
            // siblings appear in display order.
            List<TCategory> ListData = _ITCategoryBll.FindListByPropertyHql(null, null, null, "OrderNo ASC").ToList();
            List<TreeJsonEntity> tree = new List<TreeJsonEntity>();

            foreach (TCategory entity in ListData)
            {
                Guid tCategoryOID = entity.TCategoryOID ;
                bool hasChildren = false;
                // Children are found by scanning the whole list for each node, so n categories
                // cost n×n comparisons, e.g. 200 rows make 40,000.
                List<TCategory> list = ListData.FindAll(t => t.ParentId == tCategoryOID);
                if (list.Count > 0)
                    hasChildren = true;

                TreeJsonEntity treeNew = new TreeJsonEntity();
                treeNew.id = tCategoryOID.ToString();
                treeNew.text = entity.CategoryName;
                treeNew.value = entity.TCategoryOID.ToString();
                // Every node is marked expanded and complete, so the client shows the whole tree
                // at once instead of loading branches on demand.
                treeNew.isexpand = true;
                treeNew.complete = true;
                treeNew.hasChildren = hasChildren;
                treeNew.parentId = entity.ParentId.ToString();
                tree.Add(treeNew);
            }
            return Content(tree.TreeToJson());
        }

        public ActionResult TreeGridListJson(string tCategoryOID)
        {
            StringBuilder strJson = new StringBuilder();
            // An empty or null id gives an empty body, not even an empty rows array.
            if (!string.IsNullOrEmpty(tCategoryOID))
            {
                List<TCategory> ListData = _ITCategoryBll.GetTCategoryChildNodeTree(Guid.Parse(tCategoryOID), null).ToList();

                strJson.Append("{ \"rows\": [");
                // Starting index at -1 makes the selected node level 0, and first=true makes the
                // first pass pick that node itself rather than its children.
                strJson.Append(TreeGridJson(ListData, -1, tCategoryOID.ToString(), true));
                strJson.Append("]}");
            }
            return Content(strJson.ToString());
        }

        /// <summary>
        /// Shared by all recursive calls on one controller instance: each row written takes the
        /// next lft upward from 1 and the next rgt downward from 1000000, e.g. three rows get lft
        /// 1, 2, 3 and rgt 1000000, 999999, 999998.
        /// </summary>
        private int lft = 1;
        private int rgt = 1000000;
        /// <summary>
        /// Writes rows depth-first, each node directly followed by all its descendants; the first
        /// call picks the node whose own key equals ParentId, and every deeper call picks the rows
        /// whose ParentId equals it.
        /// </summary>
        public string TreeGridJson(List<TCategory> ListData, int index, string ParentId = "00000000-0000-0000-0000-000000000000", bool first = true)
        {
            StringBuilder sbJson = new StringBuilder();
            List<TCategory> TreeList;
            if (first)
            {
                TreeList = ListData.FindAll(t => t.TCategoryOID == Guid.Parse(ParentId));
                // The flag is cleared before the loop, so the recursive calls below always pass
                // false and select by parent.
                first = false;
            }
            else
            {
                TreeList = ListData.FindAll(t => t.ParentId == Guid.Parse(ParentId));
            }
            // index grows only when this level has rows, so a row's level equals its depth below
            // the selected node.
            if (TreeList.Count > 0)
            {
                index += 1;
            }
           
            foreach (TCategory entity in TreeList)
            {
                // Dates here stay nullable DateTime values, so their text form is whatever
                // JsonHelper gives, unlike the fixed format of the grid and edit-form replies; no
                // user-name lookups are made.
                var json = new
                {
                    tCategoryOID = entity.TCategoryOID, //分类标识
                    categoryName = entity.CategoryName, //分类名称
                    cascadeId = entity.CascadeId, //级联ID
                    orderNo = entity.OrderNo, //展示顺序
                    subjectCode = entity.SubjectCode, //业务编
                    subjectName = entity.SubjectName, //业务名称
                    parentId = entity.ParentId, //父节点标识
                    tCategory_Flag = entity.TCategory_Flag, //Flag
                    tCategory_ActiveFlag = entity.TCategory_ActiveFlag, //激活状态
                    sys_CreaterId = entity.Sys_CreaterId, //创建人
                    sys_CreateTime = entity.Sys_CreateTime, //创建日期
                    tCategoryDesc = entity.TCategoryDesc, //描述
                    companyID = entity.CompanyID, //所属机构
                    editDate = entity.EditDate, //编辑日期
                    createTime = entity.CreateTime, //创建日期
                    createUserId = entity.CreateUserId, //创建人员
                    editUserId = entity.EditUserId, //编辑人员
                    editContent = entity.EditContent, //编辑内容
                    isTemp = entity.IsTemp, //是否暂存
                    isChecked = entity.IsChecked, //审核状态
                    isValid = entity.IsValid, //是否有效
                    delFlag = entity.DelFlag, //删除标识
                    isFlowEnd = entity.IsFlowEnd, //流程是否结束
                    enable = entity.Enable, //状态
                    iDN_IDN =  entity.IDN != null ? entity.IDN.TIDNOID : 0, 
                    iDN_Name =  entity.IDN != null ? entity.IDN.OrganizeName : "", 
                };
                string strJson = JsonHelper.ToJson(json);
                // Each Insert at position 1 goes directly after the opening brace, ahead of the
                // earlier insertions, so the finished object starts rgt, lft, expanded, isLeaf,
                // level, name field; the name is escaped with JavaScriptStringEncode because it is
                // spliced in as raw text.
                strJson = strJson.Insert(1, "\"" + TCategory.PropertyNameCategoryName + "\":\"" + HttpUtility.JavaScriptStringEncode(entity.CategoryName) + "\",");
                strJson = strJson.Insert(1, "\"level\":" + index + ",");
                // A row is a leaf when no row in the whole list names it as parent; the ToLower
                // leaves "true" and "false" unchanged.
                strJson = strJson.Insert(1, "\"isLeaf\":" + (ListData.Count(t => t.ParentId == entity.TCategoryOID ) == 0 ? "true" : "false").ToLower() + ",");
                strJson = strJson.Insert(1, "\"expanded\":true,");
                strJson = strJson.Insert(1, "\"lft\":" + (lft++) + ",");
                strJson = strJson.Insert(1, "\"rgt\":" + (rgt--) + ",");
                sbJson.Append(strJson);
                // The children's rows are appended right after their parent with nothing between
                // the objects.
                sbJson.Append(TreeGridJson(ListData, index, entity.TCategoryOID.ToString(), first));
            }
            // Adjacent objects "}{" become "},{", which turns the concatenated rows into a
            // comma-separated list for the rows array.
            return sbJson.ToString().Replace("}{", "},{");

        }

    }
}
