/*
 * Serves exam paper categories as JSON for a jqGrid list, a dropdown, a tree view and a tree grid,
 * and handles saving, deleting and uploading files. All data access goes through the
 * _IKExamPaperTypeBll property. Read actions project entities into anonymous objects, serialize
 * them with JsonHelper and return the raw text through Content. Write actions catch every
 * exception and answer with a JsonMessage whose Code is "1" on success or "-1" on failure. The
 * tree grid is built by a recursive method that shares the lft and rgt counter fields across its
 * calls on one controller instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Text;
using System.Linq;
using System.IO;
using System.Data;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    public class KExamPaperTypeController : PublicController
    {
        /// <summary>
        /// Assigned from outside through its public setter; every action dereferences it without a
        /// null check.
        /// </summary>
        public IKExamPaperTypeBll _IKExamPaperTypeBll { get; set; }

        #region 试卷分类
        /// <summary>
        /// Returns the subtree under paperTypeId filtered by keywords. int.Parse throws on a null
        /// or non-numeric id, and there is no catch here. total, page and records are echoed from
        /// jqgridparam unchanged, and the rows are not paged by this method.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string paperTypeId)
        {
            // Started before the query so costtime covers both the data load and the projection.
            Stopwatch stopwatch = CommonHelper.TimerStart();
            var temp = _IKExamPaperTypeBll.GetKExamPaperTypeChildNodeTree(int.Parse(paperTypeId), keywords).ToList();
            var queryData = temp.Select(entity => new
            {
                PaperTypeId = entity.PaperTypeId,
                PaperTypeName = entity.PaperTypeName,
                TypeName = entity.TypeName,
                OrderId = entity.OrderId,
                IsDefault = entity.IsDefault,
                TotalNum = entity.TotalNum,
                CreateTime = entity.CreateTime,
                CreateUserId = entity.CreateUserId,
                EditDate = entity.EditDate,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                OrderNo = entity.OrderNo,
                IsFlowEnd = entity.IsFlowEnd,
                ParentId = entity.ParentId,
                Enable = entity.Enable,
            }).ToArray();
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = queryData,

            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords)
        {
            // jqgridparam is passed by ref, so the business layer may update its paging values,
            // but only a bare array of id and name pairs is returned, with no paging envelope.
            var temp = _IKExamPaperTypeBll.FindListByKeyWords(ref jqgridparam, keywords);
            var queryData = temp.Select(entity => new
            {
                PaperTypeId = entity.PaperTypeId,
                PaperTypeName = entity.PaperTypeName,
            }).ToArray();
            return Content(JsonHelper.ToJson(queryData));
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // int.Parse throws on a null or non-numeric key, and with no try/catch the error
            // reaches the client as a failed request rather than a JsonMessage.
            KExamPaperType entity = _IKExamPaperTypeBll.LoadFromId(int.Parse(KeyValue));
            var JsonData = new
            {
                PaperTypeId = entity.PaperTypeId,
                PaperTypeName = entity.PaperTypeName,
                TypeName = entity.TypeName,
                OrderId = entity.OrderId,
                IsDefault = entity.IsDefault,
                TotalNum = entity.TotalNum,
                CreateTime = entity.CreateTime,
                CreateUserId = entity.CreateUserId,
                EditDate = entity.EditDate,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                OrderNo = entity.OrderNo,
                IsFlowEnd = entity.IsFlowEnd,
                ParentId = entity.ParentId,
                Enable = entity.Enable,
            };

            string str = JsonHelper.ToJson(JsonData);
            return Content(str);
        }

        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, KExamPaperType formT)
        {
            try
            {
                KExamPaperType entity = new KExamPaperType();
                // Only an exact "" picks the add message, while the next check also treats null as
                // add. So a null KeyValue saves a new entity but reports "编辑成功。".
                string strMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Loading the stored entity makes SaveOrUpdate update that row. Without a key,
                    // the fresh entity keeps its default id and is inserted.
                    entity = _IKExamPaperTypeBll.LoadFromId(int.Parse(KeyValue));
                }

                // Every field, including CreateTime and CreateUserId, is taken from the bound form
                // model, so whatever the binder produced replaces the stored values.
                entity.PaperTypeName = formT.PaperTypeName;
                entity.TypeName = formT.TypeName;
                entity.OrderId = formT.OrderId;
                entity.IsDefault = formT.IsDefault;
                entity.TotalNum = formT.TotalNum;
                entity.CreateTime = formT.CreateTime;
                entity.CreateUserId = formT.CreateUserId;
                entity.EditDate = formT.EditDate;
                entity.EditContent = formT.EditContent;
                entity.IsTemp = formT.IsTemp;
                entity.IsChecked = formT.IsChecked;
                entity.IsValid = formT.IsValid;
                entity.DelFlag = formT.DelFlag;
                entity.OrderNo = formT.OrderNo;
                entity.IsFlowEnd = formT.IsFlowEnd;
                entity.ParentId = formT.ParentId;
                entity.Enable = formT.Enable;

                _IKExamPaperTypeBll.SaveOrUpdate(entity);

                var result = new JsonMessage { Success = true, Code = "1", Message = strMessage };
                return Content(result.ToString());
            }
            catch (Exception e)
            {
                // The exception text is appended to the message, so business-layer errors are
                // shown to the caller.
                var result = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(result.ToString());
            }
        }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool IsOk = true;
                string strMessage = "删除失败。";

                if (IsOk)
                {
                    // The whole KeyValues string goes to the business layer unparsed; any
                    // exception it throws becomes a Code "-1" reply.
                    _IKExamPaperTypeBll.Delete(KeyValues);
                    strMessage = "删除成功。";
                }


                var result = new JsonMessage { Success = true, Code = "1", Message = strMessage };
                return Content(result.ToString());
            }
            catch (Exception e)
            {
                var result = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(result.ToString());
            }
        }

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Every upload, valid or not, is held for one second before any checks run.
                System.Threading.Thread.Sleep(1000);
                string strMsg = "";
                // A missing, unnamed or zero-length file gets a 404 instead of a JSON message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                string fileId = CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength; //文件大小  
                string fileExtension = Path.GetExtension(Filedata.FileName);
                // The extension is checked against CommonHelper.IsServerScript before anything is
                // written, so such files are never stored.
                if (CommonHelper.IsServerScript(fileExtension))
                {
                    return HttpNotFound();
                }
                string dateNow = DateTime.Now.ToString("yyyyMMdd");

                string uploadDate = dateNow;
                string userId = "userid";
                // With GUID g and extension ".pdf" the path becomes
                // ~/Upload/File/userid/<yyyyMMdd>/g.pdf. The user segment is the fixed literal, so
                // all uploads on one day share one folder.
                string fullFileName = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userId, uploadDate, fileId, fileExtension);
                string serverPath = Server.MapPath(fullFileName);
                string fileDirectory = Path.GetDirectoryName(serverPath);
                // Creates the whole directory chain, and does nothing if it already exists.
                Directory.CreateDirectory(fileDirectory);

                // If a file already sits at that path it is not overwritten, yet the response
                // still describes the new upload.
                if (!System.IO.File.Exists(serverPath))
                {
                    Filedata.SaveAs(serverPath);
                }

                var resultdata = new
                {
                    fileId = fileId,
                    folderId = FolderId,
                    filename = Filedata.FileName,
                    filepath = fullFileName,
                    filesize = fileSize.ToString(),
                    fileextensions = fileExtension,
                    uploaddate = "",
                    uploaderid = "",
                    uploader = "",
                };
                var result = new { Message = strMsg, Data = resultdata };

                return Content(JsonHelper.ToJson(result));
            }
            catch (System.Exception ex)
            {
                // Errors are returned as plain text, not in the Message/Data JSON shape, so the
                // client must handle both forms.
                return Content(ex.Message);
            }
        }
        #endregion

        #region 树形列表
        //列表界面
        public ActionResult ListTree()
        {
            return View();
        }

        //树形列表的数据源树
        public ActionResult TreeJson()
        {

            // Loads every category ordered by OrderNo. Children are then found by scanning this
            // same list for each node, giving n×n comparisons.
            List<KExamPaperType> listdata = _IKExamPaperTypeBll.FindListByPropertyHql(null, null, null, "OrderNo ASC").ToList();
            List<TreeJsonEntity> jsontreelist = new List<TreeJsonEntity>();
            foreach (KExamPaperType entity in listdata)
            {
                // Despite its name, this local holds the node's own PaperTypeId, which serves as
                // the tree id and as the value children match against.
                int parentId = entity.PaperTypeId;
                bool hasChildren = false;
                List<KExamPaperType> tlist = listdata.FindAll(t => t.ParentId == parentId);
                if (tlist.Count > 0)
                {
                    hasChildren = true;
                }
                var setting = new TreeJsonEntity();
                setting.id = parentId.ToString();
                setting.text = entity.PaperTypeName;
                setting.value = entity.TypeName;
                // Every node is sent fully expanded and marked complete. TreeToJson then nests the
                // nodes using the parentId strings.
                setting.isexpand = true;
                setting.complete = true;
                setting.hasChildren = hasChildren;
                setting.parentId = entity.ParentId.ToString();
                jsontreelist.Add(setting);
            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(jsontreelist)); 
        }

        //列表界面的数据源树
        public ActionResult TreeGridListJson(string paperTypeId)
        {
            StringBuilder sbJson = new StringBuilder();
            // A null or empty id returns an empty body rather than an empty rows object.
            if (!string.IsNullOrEmpty(paperTypeId))
            {
                List<KExamPaperType> treelist = _IKExamPaperTypeBll.GetKExamPaperTypeChildNodeTree(int.Parse(paperTypeId), null).ToList();
                sbJson.Append("{ \"rows\": [");
                // An index of -1 is raised to 0 for the root node, so level counts depth from the
                // requested node.
                sbJson.Append(TreeGridJson(treelist, -1, paperTypeId.ToString()));
                sbJson.Append("]}");
            } 
            return Content(sbJson.ToString());
        }

        /// <summary>
        /// lft rises by one and rgt falls by one for each node emitted in depth-first order. The
        /// first three nodes get lft 1, 2, 3 and rgt 1000000, 999999, 999998. These are running
        /// counters, not subtree bounds.
        /// </summary>
        private int lft = 1;
        private int rgt = 1000000;

        public string TreeGridJson(List<KExamPaperType> ListData, int index, string ParentId = "0", bool first = true)
        {
            StringBuilder sbJson = new StringBuilder();
            List<KExamPaperType> entitys = new List<KExamPaperType>();
            if (first)
            {
                // On the first call ParentId holds the root's own id, so the root itself is
                // emitted. Later calls receive first as false and match children by ParentId.
                entitys = ListData.FindAll(t => t.PaperTypeId == int.Parse(ParentId));
                first = false;
            }
            else
            {
                entitys = ListData.FindAll(t => t.ParentId == int.Parse(ParentId));
            }
            if (entitys.Count > 0)
            {
                // Raised once per call that finds nodes, so every sibling in one call shares the
                // same level.
                index++;
            }
            foreach (KExamPaperType entity in entitys)
            {
                var JsonData = new
                {
                    PaperTypeId = entity.PaperTypeId,
                    ParentId = entity.ParentId,
                    TypeName = entity.TypeName,
                    PaperTypeName = entity.PaperTypeName,
                    Enable = entity.Enable,
                    OrderNo = entity.OrderNo,
                };

                string str = JsonHelper.ToJson(JsonData);
                // Each Insert at position 1 goes right after the opening brace. The last insert
                // therefore appears first, and the extra keys read rgt, lft, expanded, isLeaf,
                // level, then the name, ahead of the serialized fields.
                str = str.Insert(1, "\"" + KExamPaperType.PropertyNamePaperTypeName + "\":\"" + HttpUtility.JavaScriptStringEncode(entity.PaperTypeName) + "\",");
                str = str.Insert(1, "\"level\":" + index + ",");
                // A node is a leaf when no entry in the full list has it as ParentId.
                str = str.Insert(1, "\"isLeaf\":" + (ListData.Count(t => t.ParentId == entity.PaperTypeId) == 0 ? true : false).ToString().ToLower() + ",");
                str = str.Insert(1, "\"expanded\":true,");
                str = str.Insert(1, "\"lft\":" + lft++ + ",");
                str = str.Insert(1, "\"rgt\":" + rgt-- + ",");
                sbJson.Append(str);

                // The subtree of each node is appended directly after that node's object, giving
                // the depth-first order the tree grid expects.
                sbJson.Append(TreeGridJson(ListData, index, entity.PaperTypeId.ToString(), first));
            }

            // Objects are appended back to back with no separator. Turning each "}{" into "},{"
            // makes them a comma-separated list for the enclosing rows array.
            return sbJson.ToString().Replace("}{", "},{");
        }
        #endregion
    }
}
