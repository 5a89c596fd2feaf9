/*
 * Serves JSON for managing exam question classes, which form a tree linked by ParentId. All data
 * access goes through the injected _IKExamQuesClassBll, and every action hand-builds its response
 * with JsonHelper or a StringBuilder. There are list actions for a grid and a dropdown, an action
 * to load one record, a save action and a delete action. TreeJson returns a flat node list, while
 * TreeGridListJson recursively walks the subtree under one node and numbers the rows. A separate
 * action stores uploaded files under ~/Upload/File.
 */
using Newtonsoft.Json;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    /// <summary>
    /// Extends PublicController; the BLL property is set from outside the class before any action
    /// runs.
    /// </summary>
    public class KExamQuesClassController : PublicController
    {
        /// <summary>
        /// 题目分类
        /// </summary>
        public IKExamQuesClassBll _IKExamQuesClassBll { get; set; }
        /// <summary>
        /// 获取列表
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam,string keywords,string quesClassId)
        {
            //开始计时器
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();
            // Int32.Parse throws on an empty or non-numeric quesClassId, and this action has no
            // catch. The BLL call gets the class subtree for that id, filtered by keywords.
            List<KExamQuesClass> ListJqData = _IKExamQuesClassBll.GetKExamQuesClassChildNodeTree(Int32.Parse( quesClassId),keywords).ToList();
            // Projects to an anonymous type so that only these columns reach the grid.
            var query = ListJqData.Select(entity => new{        entity.QuesClassId,QuesClassName=entity.QuesClassName,QuesClassCode=entity.QuesClassCode,entity.ParentId,entity.Enable,entity.OrderNo,entity.CreateTime,entity.CreateUserId,entity.EditDate,entity.EditContent,entity.IsTemp,entity.IsChecked,entity.IsValid,entity.DelFlag,entity.IsFlowEnd});
            // total, page and records are echoed from the incoming jqGrid parameters rather than
            // computed here; costtime is the elapsed time since TimerStart.
            var JsonData = new
             {
                 total = jqgridparam.total,
                 page = jqgridparam.page,
                 records = jqgridparam.records,
                 costtime = CommonHelper.TimerEnd(watch),
                 rows = query
             };
             return Content(JsonHelper.ToJson(JsonData));
        }
       

        /// <summary>
        /// 获取搜索下拉菜单列表
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam,string keywords)
        {
            // jqgridparam is passed by reference, so the BLL may write paging values back into it.
            var ListJqData = _IKExamQuesClassBll.FindListByKeyWords(ref jqgridparam, keywords);
             // Only id and text are emitted, the pair shape a select dropdown consumes.
             var query = ListJqData.Select(entity => new{ id=entity.QuesClassId,text=entity.QuesClassName});
             return Content(JsonHelper.ToJson(query));
        }
        /// <summary>
        /// 获取实体对象
        /// </summary>
        /// <param name="KeyValue">查询的主键ID</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
             // KeyValue must parse as an integer; [ValidateInput(false)] turns off ASP.NET request
             // validation for this action.
             KExamQuesClass entity = _IKExamQuesClassBll.LoadFromId(Int32.Parse(KeyValue));
             var JsonData =new{        entity.QuesClassId,entity.QuesClassName,entity.QuesClassCode,entity.ParentId,entity.Enable,entity.OrderNo,entity.CreateTime,entity.CreateUserId,entity.EditDate,entity.EditContent,entity.IsTemp,entity.IsChecked,entity.IsValid,entity.DelFlag,entity.IsFlowEnd};
             string strJson = JsonHelper.ToJson(JsonData);
             return Content(strJson);
        }
        /// <summary>
        ///提交表单（添加、修改）
        /// </summary>
        /// <param name="KeyValue">查询的主键ID</param>
        /// <param name="formT">表单实体对象</param>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, KExamQuesClass formT)
    	{
            // Any exception, including a parse failure, becomes a JSON message with Success false
            // and Code "-1".
            try
            { 
                //获取 实体对象 
                KExamQuesClass entity = new KExamQuesClass();
                //定义操作结果成功消息
                string rValueMess = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // With a key, the stored entity is loaded and overwritten; without one, the fresh
                // object above is saved as a new record.
                if (!string.IsNullOrEmpty(KeyValue))
                { 
			        entity =_IKExamQuesClassBll.LoadFromId(Int32.Parse(KeyValue));
		        }
                 // Every field except QuesClassId is copied from the posted form, so an edit keeps
                 // the loaded id.
                 entity.QuesClassName=formT.QuesClassName;
                 entity.QuesClassCode=formT.QuesClassCode;
                 entity.ParentId=formT.ParentId;
                 entity.Enable=formT.Enable;
                 entity.OrderNo=formT.OrderNo;
                 entity.CreateTime=formT.CreateTime;
                 entity.CreateUserId=formT.CreateUserId;
                 entity.EditDate=formT.EditDate;
                 entity.EditContent=formT.EditContent;
                 entity.IsTemp=formT.IsTemp;
                 entity.IsChecked=formT.IsChecked;
                 entity.IsValid=formT.IsValid;
                 entity.DelFlag=formT.DelFlag;
                 entity.IsFlowEnd=formT.IsFlowEnd;              
                  // SaveOrUpdate covers both inserting and updating, so this one call handles both
                  // branches.
                  _IKExamQuesClassBll.SaveOrUpdate(entity);
                 JsonMessage JsonMess = new JsonMessage() { Success = true, Code = "1", Message = rValueMess };
                 return Content(JsonMess.ToString());
            }
            catch (Exception ex)
            { 
                JsonMessage JsonMess = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonMess.ToString());
            }
        }
        /// <summary>
        /// 删除方法
        /// </summary>
        /// <param name="KeyValues">主键数组</param>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // If KeyValues is null, Split throws and the catch returns the failure message.
            try
            { 
                bool rResult = true; //定义业务逻辑是否成功失败。
                string  rValueMess = "删除失败。";//定义操作结果
                // Splitting on commas means an empty string still yields one empty element, so the
                // loop runs once.
                string[] KeyArr = KeyValues.Split(',');
                foreach (string _Id  in KeyArr)
                {  
                    rValueMess = "有被引用的地方，不能删除。";
                }

                //通过业务逻辑删除方法。
                if (rResult == true)
                {
                    // The whole comma-separated string goes to the BLL, not the split ids. Because
                    // rResult stays true, this branch always runs and replaces the message set in
                    // the loop.
                    _IKExamQuesClassBll.Delete(KeyValues);
                    rValueMess = "删除成功。";
                }

                JsonMessage JsonMess = new JsonMessage() { Success = true, Code = "1", Message = rValueMess };
                return Content(JsonMess.ToString());
            }
            catch (Exception ex)
            { 
                JsonMessage JsonMess = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonMess.ToString());
            }
        }


        /// <summary>
        /// uploadify组件上传文件
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            // Exceptions return their bare message as plain text, not the JsonMessage format used
            // elsewhere.
            try
            {
                //方便演示.
                System.Threading.Thread.Sleep(1000);
                string extension = "";
                // A missing file, an empty file name or zero-length content all end in
                // HttpNotFound.
                if (Filedata != null && !string.IsNullOrEmpty(Filedata.FileName) && Filedata.ContentLength > 0)
                {

                    // A GUID becomes the stored file name, so client names cannot collide on disk.
                    string NewFileName = CommonHelper.GetGuid;

                    long FileLength = Filedata.ContentLength;
                    //文件后缀
                    string fileExtension = System.IO.Path.GetExtension(Filedata.FileName);
                    // Extensions that CommonHelper flags as server scripts are refused before
                    // anything is written.
                    if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();
                    string folder = DateTime.Now.ToString("yyyyMMdd"); ;
                    string userid = "userid";
                    //文件位置.
                    string filePath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, folder, NewFileName, fileExtension);
                  
                    string filePathName = Server.MapPath(filePath);
                    string dir_path = System.IO.Path.GetDirectoryName(filePathName);
                    // CreateDirectory makes any missing folders and does nothing when they already
                    // exist.
                    System.IO.Directory.CreateDirectory(dir_path);
                    // An existing file is left in place, but the response still describes it.
                    if (!System.IO.File.Exists(filePathName))
                    {
                        Filedata.SaveAs(filePathName);
                        try
                        {
                        }
                        catch (Exception ex)
                        {
                            extension = ex.Message;
                        }
                    }
                    // extension stays the empty string unless set in the catch; FileOldName keeps
                    // the client's name for display.
                    var JsonData = new { extension = extension, fileinfo = new { FileId = NewFileName, FolderId = FolderId, FileOldName = Filedata.FileName, FilePath = filePath, FileLength = FileLength.ToString(), FileExtentionName = fileExtension, Uploader = "", DownloadTimes = "", UploadTime = "" } };
                    return Content(JsonHelper.ToJson(JsonData));
                }
                else
                {

                    return HttpNotFound();
                }
            }
            catch (Exception e)
            {
                return Content(e.Message);
            }
        }
        public ActionResult TreeJson()
        {

           // Loads every class sorted by OrderNo; the null arguments apply no filter.
           List<KExamQuesClass> kExamQuesClasses= _IKExamQuesClassBll.FindListByPropertyHql(null, null, null, "OrderNo ASC").ToList();

            //定义集合
            List<TreeJsonEntity> Json = new List<TreeJsonEntity>();
            foreach (KExamQuesClass item in kExamQuesClasses)
            {
                int quesClassId =item.QuesClassId;
                bool hasChildren = false;
                //判断是否存在子节点
                List<KExamQuesClass> listChildNode = kExamQuesClasses.FindAll(t => t.ParentId == quesClassId);
                if (listChildNode.Count > 0)
                {
                    hasChildren = true;
                }
                 
                //返回信息
                TreeJsonEntity tree = new TreeJsonEntity();
                tree.id = quesClassId.ToString();
                tree.text = item.QuesClassName;
                tree.value = item.QuesClassCode; 
                tree.isexpand = true;
                tree.complete = true;
                tree.hasChildren = hasChildren;
                // The list stays flat, and parentId is the only link that TreeToJson gets between
                // nodes.
                tree.parentId = item.ParentId.ToString();
                Json.Add(tree);
            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(Json));
        }

        /// <summary>
        /// 获得树形表格
        /// </summary>
        /// <param name="quesClassId">父ID</param>
        public ActionResult TreeGridListJson(string quesClassId)
        {
            StringBuilder builder = new StringBuilder();
            // An empty or missing id returns an empty body instead of a rows object.
            if (!string.IsNullOrEmpty(quesClassId))
            {
                var ChildNodeList = _IKExamQuesClassBll.GetKExamQuesClassChildNodeTree(Int32.Parse(quesClassId)).ToList();
                builder.Append("{ \"rows\": [");
                // Starting with index -1 makes the root's level 0, because TreeGridJson adds one
                // as soon as it finds nodes.
                builder.Append(TreeGridJson(ChildNodeList, -1, quesClassId));
                builder.Append("]}");

            }
            return Content(builder.ToString());
        }

        /// <summary>
        /// lft counts up and rgt counts down across every recursive call on this controller
        /// instance, so each emitted row gets the next pair of numbers.
        /// </summary>
        private int lft = 1;
        private int rgt = 1000000;
        /// <summary>
        /// 获取树形表格子节点JSON
        /// </summary>
        /// <param name="ListData"></param>
        /// <param name="ParentId"></param>
        public string TreeGridJson(List<KExamQuesClass> ListData, int index, string ParentId = "0", bool first = true)
        {
            StringBuilder sb = new StringBuilder();
            var EntityList = new List<KExamQuesClass>();
            // The first call selects the node whose own id is ParentId, that is the root. Deeper
            // calls select its children, and first is passed on as false.
            if (first)
            {
                EntityList = ListData.FindAll(t => t.QuesClassId == Int32.Parse(ParentId));
                first = false;
            }
            else
            {
                EntityList = ListData.FindAll(t => t.ParentId == Int32.Parse(ParentId));
            }
            if (EntityList.Count > 0)
            {
                // Increments once per call, so all siblings share a level. For example, root 5
                // gets level 0, and its child 7, found in the call with ParentId "5", gets level
                // 1.
                index += 1;
            }
            foreach (KExamQuesClass entity in EntityList)
            {
                var item = new
                {          
                            entity.QuesClassId,
                            entity.ParentId,                            
                            entity.QuesClassCode,
                            entity.QuesClassName,
                            entity.Enable,
                            entity.OrderNo
                };
                string strJson = JsonHelper.ToJson(item);
                // Each Insert at position 1 lands right after the opening brace, ahead of the
                // earlier inserts, so the extra keys come out in reverse order (rgt first). This
                // one adds the JavaScript-encoded name under the key from
                // PropertyNameQuesClassName.
                strJson = strJson.Insert(1, "\"" + KExamQuesClass.PropertyNameQuesClassName + "\":\"" + HttpUtility.JavaScriptStringEncode(entity.QuesClassName) + "\",");
                strJson = strJson.Insert(1, "\"level\":" + index + ",");
                // A node is a leaf when no item in the list names it as parent.
                strJson = strJson.Insert(1, "\"isLeaf\":" + (ListData.Count(t => t.ParentId == entity.QuesClassId) == 0).ToString().ToLower() + ",");
                strJson = strJson.Insert(1, "\"expanded\":true,");
                // Following the earlier example, root 5 gets lft 1 and rgt 1000000, and child 7
                // gets lft 2 and rgt 999999.
                strJson = strJson.Insert(1, "\"lft\":" + lft + ",");
                lft++;
                strJson = strJson.Insert(1, "\"rgt\":" + rgt + ",");
                rgt--;


                sb.Append(strJson);
                // Depth-first: each node's descendants follow it directly in the output.
                sb.Append(TreeGridJson(ListData, index, entity.QuesClassId.ToString(), first));
            }
            // Sibling objects are concatenated with no separator, and replacing "}{" with "},{"
            // makes them a comma-separated list for the rows array.
            return sb.ToString().Replace("}{", "},{");
        }
    }
}
