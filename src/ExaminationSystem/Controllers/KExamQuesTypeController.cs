/*
 * Serves JSON for maintaining a parent-child hierarchy of exam question types: grid and drop-down
 * listings, loading one record, create or edit, delete, file upload, and two tree outputs. All
 * data goes through the _IKExamQuesTypeBll property, and each action projects entities into
 * anonymous objects or a JsonMessage and returns the serialized text as plain content.
 * TreeGridListJson wraps the recursive TreeGridJson, which walks ParentId links depth-first and
 * stamps rows using the lft and rgt fields as counters shared across the whole recursion.
 * SubmitForm and Delete catch exceptions and report them as a failed JsonMessage instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    public class KExamQuesTypeController : PublicController
    {
        /// <summary>
        /// Row counters for TreeGridJson: each emitted row takes the current lft (counting up from
        /// 1) and rgt (counting down from 1000000), and no method resets them, so a second tree
        /// build on the same instance continues from where the first stopped.
        /// </summary>
        private int lft = 1;
        private int rgt = 1000000;
        /// <summary>
        /// Never assigned in this class, so it must be set before any action runs; every action
        /// calls through it and would throw NullReferenceException if it were null.
        /// </summary>
        public IKExamQuesTypeBll _IKExamQuesTypeBll { get; set; }

        /// <summary>
        /// Guid.Parse throws on a null or malformed quesTypeId, and nothing here catches it. The
        /// paging values are not given to the query; total, page and records are echoed back from
        /// the incoming jqgridparam unchanged.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string quesTypeId)
        {
            var startTime = CommonHelper.TimerStart();
            var kExamQuesTypeList = _IKExamQuesTypeBll.GetKExamQuesTypeChildNodeTree(Guid.Parse(quesTypeId), keywords).ToList();
            // One-to-one copy of every entity field. A column the grid needs must be added here,
            // because only these members reach the JSON.
            var list = from entity in kExamQuesTypeList
                       select
                           new
                           {
                               QuesTypeId = @entity.QuesTypeId,
                               QuesTypeName = @entity.QuesTypeName,
                               ClassesName = @entity.ClassesName,
                               ClassEName = @entity.ClassEName,
                               intro = @entity.intro,
                               ParentId = @entity.ParentId,
                               OrderNo = @entity.OrderNo,
                               Enable = @entity.Enable,
                               Root = @entity.Root,
                               Depth = @entity.Depth,
                               ParentIdPath = @entity.ParentIdPath,
                               Child = @entity.Child,
                               PrevId = @entity.PrevId,
                               NextId = @entity.NextId,
                               ClassDir = @entity.ClassDir,
                               InputerName = @entity.InputerName,
                               AddDate = @entity.AddDate,
                               isShowInTop = @entity.isShowInTop,
                               ClassBasicInfo = @entity.ClassBasicInfo,
                               ClassDefineContent = @entity.ClassDefineContent,
                               AdminPurview = @entity.AdminPurview,
                               TotalNum = @entity.TotalNum,
                               CreateDate = @entity.CreateDate,
                               CreateUserId = @entity.CreateUserId,
                               EditDate = @entity.EditDate,
                               IsTemp = @entity.IsTemp,
                               IsChecked = @entity.IsChecked,
                               IsValid = @entity.IsValid,
                               DelFlag = @entity.DelFlag,
                               IsFlowEnd = @entity.IsFlowEnd,
                           };
            // costtime is the time elapsed since the TimerStart call at the top, so it covers both
            // the query and the projection.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(startTime),
                rows = list
            };
            return Content(jsonData.ToJson());
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords)
        {
            // jqgridparam is passed by ref, so the BLL can write paging results back into it,
            // although only the list is returned to the client.
            IList<ZalraRen.Data.KExamQuesType> kExamQuesTypeList = _IKExamQuesTypeBll.FindListByKeyWords(ref jqgridparam, keywords);
            var list = from entity in kExamQuesTypeList
                       select
                           new KeyValuePair<Guid, string>(entity.QuesTypeId, entity.QuesTypeName);
            return Content(list.ToJson());
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            KExamQuesType kExamQuesTypeInfo = _IKExamQuesTypeBll.LoadFromId(System.Guid.Parse(KeyValue));
            // ParentName in the reply comes from a second lookup: the parent record is loaded by
            // ParentId and only its QuesTypeName is kept.
            var parent = _IKExamQuesTypeBll.FindEntityByGet(kExamQuesTypeInfo.ParentId).QuesTypeName;
            var jsonData = new
            {
                QuesTypeId = kExamQuesTypeInfo.QuesTypeId,
                QuesTypeName = kExamQuesTypeInfo.QuesTypeName,
                ClassesName = kExamQuesTypeInfo.ClassesName,
                ClassEName = kExamQuesTypeInfo.ClassEName,
                intro = kExamQuesTypeInfo.intro,
                ParentId = kExamQuesTypeInfo.ParentId,
                OrderNo = kExamQuesTypeInfo.OrderNo,
                Enable = kExamQuesTypeInfo.Enable,
                Root = kExamQuesTypeInfo.Root,
                Depth = kExamQuesTypeInfo.Depth,
                ParentIdPath = kExamQuesTypeInfo.ParentIdPath,
                Child = kExamQuesTypeInfo.Child,
                PrevId = kExamQuesTypeInfo.PrevId,
                NextId = kExamQuesTypeInfo.NextId,
                ClassDir = kExamQuesTypeInfo.ClassDir,
                InputerName = kExamQuesTypeInfo.InputerName,
                AddDate = kExamQuesTypeInfo.AddDate,
                isShowInTop = kExamQuesTypeInfo.isShowInTop,
                ClassBasicInfo = kExamQuesTypeInfo.ClassBasicInfo,
                ClassDefineContent = kExamQuesTypeInfo.ClassDefineContent,
                AdminPurview = kExamQuesTypeInfo.AdminPurview,
                TotalNum = kExamQuesTypeInfo.TotalNum,
                CreateDate = kExamQuesTypeInfo.CreateDate,
                CreateUserId = kExamQuesTypeInfo.CreateUserId,
                EditDate = kExamQuesTypeInfo.EditDate,
                IsTemp = kExamQuesTypeInfo.IsTemp,
                IsChecked = kExamQuesTypeInfo.IsChecked,
                IsValid = kExamQuesTypeInfo.IsValid,
                DelFlag = kExamQuesTypeInfo.DelFlag,
                IsFlowEnd = kExamQuesTypeInfo.IsFlowEnd,
                ParentName = parent
            };
            string strJson = jsonData.ToJson();
            return Content(strJson);
        }

        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, KExamQuesType formT)
        {
            try
            {
                KExamQuesType kExamQuesTypeInfo = new KExamQuesType();
                // The same KeyValue test decides both the branch below and the reply text: an
                // empty key reports an add, and any other key reports an edit.
                string type = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                DateTime dTime = System.DateTime.Now;
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // An edit overwrites only name, intro, parent, order, enable and EditDate on
                    // the stored record. Any other field posted in formT is ignored, and
                    // CreateDate and the flags keep their stored values.
                    kExamQuesTypeInfo = _IKExamQuesTypeBll.LoadFromId(System.Guid.Parse(KeyValue));
                    kExamQuesTypeInfo.QuesTypeName = formT.QuesTypeName;
                    kExamQuesTypeInfo.intro = formT.intro;
                    kExamQuesTypeInfo.ParentId = formT.ParentId;
                    kExamQuesTypeInfo.OrderNo = formT.OrderNo;
                    kExamQuesTypeInfo.Enable = formT.Enable;
                    kExamQuesTypeInfo.EditDate = dTime;
                }
                else
                {
                    // A new record gets a fresh Guid and CreateDate, and these five flags are
                    // fixed here rather than taken from the form.
                    kExamQuesTypeInfo.QuesTypeId = System.Guid.NewGuid();
                    kExamQuesTypeInfo.QuesTypeName = formT.QuesTypeName;
                    kExamQuesTypeInfo.intro = formT.intro;
                    kExamQuesTypeInfo.ParentId = formT.ParentId;
                    kExamQuesTypeInfo.OrderNo = formT.OrderNo;
                    kExamQuesTypeInfo.Enable = formT.Enable;
                    kExamQuesTypeInfo.CreateDate = dTime;
                    kExamQuesTypeInfo.IsTemp = false;
                    kExamQuesTypeInfo.IsChecked = true;
                    kExamQuesTypeInfo.IsValid = true;
                    kExamQuesTypeInfo.DelFlag = false;
                    kExamQuesTypeInfo.IsFlowEnd = false;
                }
                _IKExamQuesTypeBll.SaveOrUpdate(kExamQuesTypeInfo);
                var jsonData = new JsonMessage { Success = true, Code = "1", Message = type };
                return Content(jsonData.ToString());

            }
            catch (System.Exception ex)
            {
                // Any exception in this action, including a Guid.Parse failure on a malformed
                // KeyValue, becomes a reply with Success false, Code "-1" and the exception text
                // appended.
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool b = true;
                string typeShow = "删除失败。";
                // Split throws on a null KeyValues, and the catch below turns that into a failed
                // reply.
                string[] strArry = KeyValues.Split(',');
                foreach (string s in strArry)
                {
                    typeShow = "有被引用的地方，不能删除。";
                }
                // b is never set to false, so the whole comma-separated KeyValues string goes to
                // the BLL's Delete in one call. If that call returns, the message set in the loop
                // is replaced by the success text.
                if (b)
                {
                    _IKExamQuesTypeBll.Delete(KeyValues);
                    typeShow = "删除成功。";
                }
                var jsonData = new JsonMessage { Success = true, Code = "1", Message = typeShow };

                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Each upload waits one second before any of the checks below.
                System.Threading.Thread.Sleep(1000);
                string errorMsg = "";
                // A missing, unnamed or zero-length upload gets an HTTP 404 result rather than a
                // JSON error.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                string GuidId = CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength;
                var fileExtension = Path.GetExtension(Filedata.FileName);
                // Extensions flagged by CommonHelper.IsServerScript are refused with a JSON
                // ErrorMsg and a null FileInfo, before any directory or file is created.
                if (CommonHelper.IsServerScript(fileExtension))
                {
                    return Content(new { ErrorMsg = "不允许上传该类型的文件。", FileInfo = (object)null }.ToJson());
                }
                var day = DateTime.Now.ToString("yyyyMMdd");
                var uid = "userid";
                // Builds the app-relative path ~/Upload/File/userid/<day as
                // yyyyMMdd>/<GuidId><extension>. For example, "a.pdf" ends up at
                // ~/Upload/File/userid/<day>/<GuidId>.pdf, so the stored name never reuses the
                // client's file name.
                var filePath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", uid, day, GuidId, fileExtension);
                var serverFile = Server.MapPath(filePath);
                var dir = Path.GetDirectoryName(serverFile);
                // CreateDirectory makes every missing folder on the path and does nothing if the
                // folder already exists.
                Directory.CreateDirectory(dir);
                // SaveAs runs only when nothing exists at that path; the reply below is built in
                // either case.
                if (!System.IO.File.Exists(serverFile))
                {
                    Filedata.SaveAs(serverFile);
                }
                var fileInfo = new
                {
                    FileId = GuidId,
                    FolderId = FolderId,
                    FileName = Filedata.FileName,
                    FilePath = filePath,
                    FileSize = fileSize.ToString(),
                    FileExtensions = fileExtension,
                    UserName = "",
                    CreateUserName = "",
                    LastEditUserName = "",
                };
                var jsonData = new
                {
                    ErrorMsg = errorMsg,
                    FileInfo = fileInfo
                };
                return Content(jsonData.ToJson());
            }
            catch (Exception ex)
            {
                // On failure the client gets the raw exception message as plain text, not the
                // ErrorMsg/FileInfo JSON shape.
                return Content(ex.Message);
            }
        }

        /// <summary>
        /// 获取树形
        /// </summary>
        /// <returns></returns>
        public ActionResult TreeJson()
        {
            // Loads the type list sorted by OrderNo ascending, so the nodes are passed on in that
            // order.
            var data = _IKExamQuesTypeBll.FindListByPropertyHql(null, null, null, "OrderNo ASC").ToList();
            List<TreeJsonEntity> treeList = new List<TreeJsonEntity>();

            foreach (KExamQuesType item in data)
            {
                Guid Id = item.QuesTypeId;
                bool hasChildren = false;

                // hasChildren is found by scanning the whole list for each item, which makes the
                // loop quadratic. For example, with A, B (parent A) and C (parent A), only A gets
                // hasChildren true.
                var list = data.FindAll(delegate(KExamQuesType t) { return t.ParentId == Id; });
                if (list.Count > 0)
                {
                    hasChildren = true;
                }
                TreeJsonEntity dataEntity = new TreeJsonEntity();
                dataEntity.id = Id.ToString();
                dataEntity.text = item.QuesTypeName;
                dataEntity.value = item.ClassesName;
                dataEntity.isexpand = true;
                dataEntity.complete = true;
                dataEntity.hasChildren = hasChildren;
                dataEntity.parentId = item.ParentId.ToString();
                treeList.Add(dataEntity);
            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(treeList));
        }
        public ActionResult TreeGridListJson(string quesTypeId)
        {
            //添加区分，如果id为空，则不显示
            StringBuilder rows = new StringBuilder();
            // With a null or empty quesTypeId the reply is an empty string, not an empty rows
            // object.
            if (!string.IsNullOrEmpty(quesTypeId))
            {
                var menuData = _IKExamQuesTypeBll.GetKExamQuesTypeChildNodeTree(Guid.Parse(quesTypeId), null).ToList();
                rows.Append("{ \"rows\": [");
                // Starts at index -1 with first set, so the root node itself is matched and comes
                // out at level 0.
                rows.Append(TreeGridJson(menuData, -1, quesTypeId.ToString(), true));
                rows.Append("]}");

            }

            return Content(rows.ToString());
        }
        /// <summary>
        /// Recursive depth-first builder. With first set, it matches the node whose own id equals
        /// ParentId, the root; after that it matches children by ParentId. index rises once per
        /// level that has matches. For root R with children A and B, and C under A, the rows come
        /// out in the order R (level 0, lft 1, rgt 1000000), A (1, 2, 999999), C (2, 3, 999998), B
        /// (1, 4, 999997).
        /// </summary>
        public string TreeGridJson(List<KExamQuesType> ListData, int index, string ParentId = "00000000-0000-0000-0000-000000000000", bool first = true)
        {

            StringBuilder sbJson = new StringBuilder();

            List<ZalraRen.Data.KExamQuesType> sListData;
            if (first)
            {
                sListData = ListData.FindAll(delegate(KExamQuesType t) { return t.QuesTypeId == Guid.Parse(ParentId); });
                // Clearing first before the loop makes every recursive call below match by
                // ParentId instead of by id.
                first = false;
            }
            else
            {
                sListData = ListData.FindAll(delegate(KExamQuesType t) { return t.ParentId == Guid.Parse(ParentId); });
            }
            if (sListData.Count > 0)
            {
                index += 1;
            }

            foreach (var entity in sListData)
            {
                var treeModel = new
                {
                    QuesTypeId = entity.QuesTypeId,
                    ParentId = entity.ParentId,
                    ClassesName = entity.ClassesName,
                    QuesTypeName = entity.QuesTypeName,
                    Enable = entity.Enable,
                    Description = entity.intro,
                    OrderNo = entity.OrderNo
                };
                string strJson = treeModel.ToJson();

                // Each Insert goes just after the opening brace, so the later inserts land first.
                // The final field order is rgt, lft, expanded, isLeaf, level, QuesTypeDetailName,
                // then the model's own fields.
                strJson = strJson.Insert(1, "\"QuesTypeDetailName\":\"" + HttpUtility.JavaScriptStringEncode(entity.QuesTypeName) + "\",");
                strJson = strJson.Insert(1, "\"level\":" + index + ",");
                // A row is a leaf when no item in the full ListData names it as a parent. This is
                // checked against the whole list, not only the current level.
                strJson = strJson.Insert(1, "\"isLeaf\":" + ((ListData.Count(t => t.ParentId == entity.QuesTypeId) == 0) ? "true" : "false") + ",");
                strJson = strJson.Insert(1, "\"expanded\":true,");
                strJson = strJson.Insert(1, "\"lft\":" + lft + ",");
                lft++;
                strJson = strJson.Insert(1, "\"rgt\":" + rgt + ",");
                rgt--;

                sbJson.Append(strJson);
                // The subtree's rows are appended directly after their parent row, which gives a
                // pre-order listing that the tree grid reads with the level values.
                sbJson.Append(TreeGridJson(ListData, index, entity.QuesTypeId.ToString(), first));
            }
            // Rows are concatenated with no separator, so each boundary between them reads "}{".
            // The Replace inserts the commas the caller's surrounding "[...]" needs, and it runs
            // again at every recursion level.
            return sbJson.ToString().Replace("}{", "},{");
        }


    }
}
