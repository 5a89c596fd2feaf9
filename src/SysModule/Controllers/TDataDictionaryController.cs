/*
 * Serves a data dictionary editor over HTTP, where categories (TDataDictionary) form one tree and
 * their entries (TDataDictionaryDetail) form a tree per category, each linked to its parent
 * through ParentId. Every action reads or writes through the two injected business interfaces and
 * returns text through Content, mostly JSON and in one case an HTML fragment. The submit actions
 * share one pattern: a non-empty KeyValue loads the stored record and copies a fixed set of posted
 * fields onto it, while an empty one builds a new record with a fresh Guid and CreateDate. Submit
 * and delete results, including caught exceptions, go back as a JsonMessage. Tree-grid rows come
 * from the recursive TreeGridJson, which draws numbers from the lft and rgt fields shared by all
 * its calls on one controller instance.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Linq;
using System.Data;

using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;


using ZalraRen.Utility;
using ZalraRen.Data;

using ZalraRen.Service;


namespace ZalraRen.Areas.SysModule.Controllers
{
    public class TDataDictionaryController : PublicController
    {
        #region 属性
        /// <summary>
        /// Category storage interface; no action checks it for null, so it must be assigned before
        /// any category action or SubmitForm runs.
        /// </summary>
        public ITDataDictionaryBll _ITDataDictionaryBll { get; set; }      //业务接口
        public ITDataDictionaryDetailBll _ITDataDictionaryDetailBll { get; set; }      //业务接口
        /// <summary>
        /// Counter for the "lft" value of tree-grid rows, raised by one per emitted row; it is an
        /// instance field, so it keeps counting across calls rather than restarting for each
        /// TreeGridListJson request.
        /// </summary>
        int lft = 1;
        /// <summary>
        /// Counter for the "rgt" value, lowered by one per row, so the first row gets lft 1 and rgt
        /// 1000000, the second lft 2 and rgt 999999.
        /// </summary>
        int rgt = 1000000;

        #endregion

        #region 视图功能
        /// <summary>
        /// Renders the category view with the largest category SortCode, converted to a string, in
        /// ViewBag.SortCode.
        /// </summary>
        public ActionResult SortManage()
        {
            ViewBag.SortCode = _ITDataDictionaryBll.FindMax<TDataDictionary>("SortCode").ToString();
            return View();
            
        }
        /// <summary>
        /// Deletes a category only when no category has KeyValue as its ParentId; otherwise the
        /// thrown exception is turned into a Success=false reply with Code "-1" by the catch below.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteSortManage(string KeyValue)
        {

            string message = "删除失败。";
            int code = 0;
            try
            {
                if (_ITDataDictionaryBll.FindCount("ParentId", KeyValue) == 0)
                {
                    // Code carries the delete count from IListDelete, and the message text changes
                    // only when that count is above zero.
                    code = _ITDataDictionaryBll.IListDelete(KeyValue);
                    if (code > 0)
                    {
                        message = string.Format("成功删除 {0} 条。", 1);
                    }
                }
                else
                {
                    throw new Exception("当前所选有子节点数据，不能删除。");
                }
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code =code.ToString(), Message = message };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "错误：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SetFormSortManage(string KeyValue)
        {
            // Guid.Parse throws on a KeyValue that is not a Guid, and this action has no catch, so
            // that error leaves the action unhandled.
            TDataDictionary entity = _ITDataDictionaryBll.FindEntityByGet(Guid.Parse(KeyValue));
            string jsonStr = entity.ToJson();
            TDataDictionary parentEntity = _ITDataDictionaryBll.FindEntityByGet(entity.ParentId);
            // Insert at index 1 places the extra property right after the opening brace of the
            // serialized object; the parent name is JavaScript-encoded so quotes in it cannot end
            // the string, and a category with no stored parent gets an empty ParentName.
            jsonStr = jsonStr.Insert(1, "\"ParentName\":\"" + (parentEntity == null ? "" : HttpUtility.JavaScriptStringEncode(parentEntity.FullName)) + "\",");
            return Content(jsonStr);

        }
        /// <summary>
        /// Creates or updates a category from the posted form and reports the outcome as a
        /// JsonMessage.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitFormSortManage(TDataDictionary entity, string KeyValue)
        {
            int code = 0;
            try
            {
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // On edit only the fields copied below and EditDate change; CreateDate and any
                    // other stored values stay as loaded.
                    TDataDictionary _entity = _ITDataDictionaryBll.Get(Guid.Parse(KeyValue));
                    _entity.ParentId = entity.ParentId;
                    _entity.FullName = entity.FullName;
                    _entity.Code = entity.Code;
                    _entity.Enabled = entity.Enabled;
                    _entity.IsTree = entity.IsTree;
                    _entity.SortCode = entity.SortCode;
                    _entity.Remark = entity.Remark;
                    _entity.EditDate = DateTime.Now;
                    _ITDataDictionaryBll.Update(_entity);

                    code = 1;
                }
                else
                {
                    TDataDictionary _entity = new TDataDictionary();
                    // The new Guid is set before AssignValue copies the posted values onto this
                    // entity.
                    _entity.DataDictionaryOID = Guid.NewGuid();
                    _entity = _ITDataDictionaryBll.AssignValue(entity, _entity);
                    _entity.CreateDate = DateTime.Now;
                    _ITDataDictionaryBll.Save(_entity);
                    code = 1;

                }
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = code.ToString(), Message = KeyValue == "" ? "新增成功。" : "编辑成功。" };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败，错误：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        /// <summary>
        /// Builds a flat node list of all categories ordered by SortCode; each node keeps its
        /// parentId and lets TreeToJson produce the output from that list.
        /// </summary>
        public ActionResult TreeJson()
        {
            List<TDataDictionary> ListData = _ITDataDictionaryBll.FindListByPropertyHql(null, null, null, "SortCode ASC").ToList();
            List<ZalraRen.Utility.TreeJsonEntity> tree = new List<ZalraRen.Utility.TreeJsonEntity>();
            foreach (TDataDictionary item in ListData)
            {
                Guid DataDictionaryOID = item.DataDictionaryOID;
                bool hasChildren = false;
                #region 判断是否有子节点
                // Child detection scans the whole list once per category, so the work grows with
                // the square of the category count.
                if (ListData.FindAll(t => t.ParentId == DataDictionaryOID).Count > 0)
                {
                    hasChildren = true;
                }
                #endregion
                #region 赋值
                ZalraRen.Utility.TreeJsonEntity node = new TreeJsonEntity();
                node.id = DataDictionaryOID.ToString();
                node.text = item.FullName;
                node.value = item.Code;
                // Exposes the category's IsTree flag as an attribute name and value pair on the
                // node.
                node.Attribute = "IsTree";
                node.AttributeValue = item.IsTree.ToString();
                node.isexpand = true;
                node.complete = true;
                node.hasChildren = hasChildren;
                node.parentId = item.ParentId.ToString();
                tree.Add(node);
                #endregion

            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(tree));
        }
        /// <summary>
        /// Returns a grid document of the form {"rows":[...]} for one category's entries, or an
        /// empty body when no category id is given.
        /// </summary>
        public ActionResult TreeGridListJson(string DataDictionaryId)
        {
            var treegridJson = new StringBuilder();
            if (!string.IsNullOrEmpty(DataDictionaryId))
            {
                List<TDataDictionaryDetail> ListData = _ITDataDictionaryDetailBll.GetDataDictionaryDetailList(DataDictionaryId);
                treegridJson.Append("{ \"rows\": [");
                // Starting the depth at -1 makes top-level rows come out with level 0, because
                // TreeGridJson raises the depth on entry.
                treegridJson.Append(TreeGridJson(ListData, -1));
                treegridJson.Append("]}");
            }
            return Content(treegridJson.ToString());

        }
        /// <summary>
        /// Emits the rows under ParentId in depth-first pre-order: each entry's JSON object is
        /// followed directly by the objects of all its descendants, and sibling objects are joined
        /// with commas.
        /// </summary>
        public string TreeGridJson(List<TDataDictionaryDetail> ListData, int index, string ParentId = "00000000-0000-0000-0000-000000000000")
        {
            StringBuilder sbJson = new StringBuilder();
            // ListData is the full entry list on every recursive call; only this filtered subset
            // changes with ParentId.
            List<TDataDictionaryDetail> data = ListData.FindAll(t => t.ParentId == Guid.Parse(ParentId));


            // The test is on the whole list, not the subset, so each recursion step adds one: the
            // top call turns -1 into 0, its child calls turn 0 into 1, and so on.
            if (ListData.Count > 0)
            {
                index++;
            }
            foreach (TDataDictionaryDetail entity in data)
            {
                // Every entry must have DataDictionary_Fk loaded, since its id is read here for
                // each row.
                var jsondata = new
                {
                    entity.DataDictionaryDetailOID,
                    entity.DataDictionary_Fk.DataDictionaryOID,
                    entity.ParentId,
                    entity.Code,
                    entity.FullName,
                    entity.Remark,
                    entity.Enabled,
                    entity.SortCode,
                    entity.DeleteMark,
                    entity.CreateDate,
                    entity.CreateUserId,
                    entity.CreateUserName,
                    entity.EditDate,
                    entity.EditUserId,
                    entity.EditUserName
                }.ToJson();
                // Each Insert at index 1 goes right after the opening brace, so later inserts land
                // before earlier ones: the final order is rgt, lft, expanded, isLeaf, level,
                // DataDictionaryDetailName, then the serialized fields.
                jsondata = jsondata.Insert(1, "\"DataDictionaryDetailName\":\"" + HttpUtility.JavaScriptStringEncode(entity.FullName) + "\",");

                jsondata = jsondata.Insert(1, "\"level\":" + index + ",");
                // An entry is a leaf when no entry in the whole list names it as parent.
                jsondata = jsondata.Insert(1, "\"isLeaf\":" + (ListData.Count(t => t.ParentId == entity.DataDictionaryDetailOID) == 0 ? "true" : "false") + ",");
                jsondata = jsondata.Insert(1, "\"expanded\":true,");

                // lft and rgt are taken in visiting order, so a parent always receives its numbers
                // before any of its children.
                jsondata = jsondata.Insert(1, "\"lft\":" + (lft++) + ",");
                jsondata = jsondata.Insert(1, "\"rgt\":" + (rgt--) + ",");
                sbJson.Append(jsondata);

                // The child rows are appended right after their parent, which keeps the pre-order
                // layout the grid reads as nesting.
                sbJson.Append(TreeGridJson(ListData, index, entity.DataDictionaryDetailOID.ToString()));
            }
            // Objects are concatenated without separators, so replacing "}{" with "},{" inserts
            // the commas; the outer call repeats this on the joins between sibling subtrees.
            return sbJson.ToString().Replace("}{", "},{");
        }
        /// <summary>
        /// Returns the entries found for the given Code, serialized as whole entities.
        /// </summary>
        public ActionResult BinDingItemsJson(string Code)
        {
            List<TDataDictionaryDetail> IList = _ITDataDictionaryDetailBll.GetDataDictionaryDetailListByCode(Code);

            return Content(IList.ToJson());
        }
        /// <summary>
        /// Builds flat tree nodes for one category's entries; hasChildren is always false and only
        /// parentId carries the hierarchy.
        /// </summary>
        public ActionResult DataDictionaryDetailJson(string DataDictionaryId)
        {

            List<TDataDictionaryDetail> ListData = _ITDataDictionaryDetailBll.GetDataDictionaryDetailList(DataDictionaryId);

            List<ZalraRen.Utility.TreeJsonEntity> tree = new List<ZalraRen.Utility.TreeJsonEntity>();
            foreach (TDataDictionaryDetail DataDictionaryDetail in ListData)
            {

                #region 赋值
                ZalraRen.Utility.TreeJsonEntity node = new TreeJsonEntity();
                node.id = DataDictionaryDetail.DataDictionaryDetailOID.ToString();
                node.text = DataDictionaryDetail.FullName;
                node.value = DataDictionaryDetail.Code;
                node.isexpand = true;
                node.complete = true;
                node.hasChildren = false;
                node.parentId = DataDictionaryDetail.ParentId.ToString();
                tree.Add(node);

                #endregion

            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(tree));
        }
        /// <summary>
        /// Deletes an entry and reports the count as the reply Code.
        /// </summary>
        [HttpPost]
        public virtual ActionResult Delete(string KeyValue, string ParentId)
        {
            string message = "删除失败。";
            int code = 0;
            try
            {
                // The child check runs only for a non-empty KeyValue; IListDelete below is called
                // in either case.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    if (_ITDataDictionaryDetailBll.FindCount("ParentId", KeyValue) > 0)
                    {
                        throw new Exception("当前所选有子节点数据，不能删除。");
                    }
                }
                code = _ITDataDictionaryDetailBll.IListDelete(KeyValue);
                if (code > 0)
                {
                    message = "删除成功。";
                }
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = code.ToString(), Message = message };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        /// <summary>
        /// Renders the entry edit form view.
        /// </summary>
        public virtual ActionResult Form()
        {
            return View();
        }
        /// <summary>
        /// Returns the largest category SortCode as plain text, read from the category store and
        /// not from entries.
        /// </summary>
        public virtual ActionResult SortCode()
        {
            string vcode = _ITDataDictionaryBll.FindMax<TDataDictionary>("SortCode").ToString();
            return Content(vcode);
        }
        /// <summary>
        /// Returns one entry as JSON, including the id of the category it belongs to; an id that
        /// does not parse as a Guid throws without a catch here.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public virtual ActionResult SetForm(string KeyValue)
        {
            TDataDictionaryDetail entity = _ITDataDictionaryDetailBll.Get(Guid.Parse(KeyValue));
            var jsondata = new
            {
                entity.DataDictionaryDetailOID,
                entity.DataDictionary_Fk.DataDictionaryOID,
                entity.ParentId,
                entity.Code,
                entity.FullName,
                entity.Remark,
                entity.Enabled,
                entity.SortCode,
                entity.DeleteMark,
                entity.CreateDate,
                entity.CreateUserId,
                entity.CreateUserName,
                entity.EditDate,
                entity.EditUserId,
                entity.EditUserName
            };
            return Content(jsondata.ToJson());

        }

        /// <summary>
        /// Returns an entry's id, parent, name, and its category's id and name, the latter as
        /// DataDictionaryName.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string EntityId)
        {
            var entity = _ITDataDictionaryDetailBll.LoadFromId(Guid.Parse(EntityId));

            var jsondata = new
            {
                entity.DataDictionaryDetailOID,
                entity.ParentId,
                entity.FullName,
                entity.DataDictionary_Fk.DataDictionaryOID,
                DataDictionaryName = entity.DataDictionary_Fk.FullName
            };
            string jsonStr = jsondata.ToJson();

            return Content(jsonStr);

        }
        /// <summary>
        /// Creates or updates an entry; the edit path leaves the entry's category link unchanged,
        /// and the insert path attaches the category named by DataDictionaryId.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public virtual ActionResult SubmitForm(TDataDictionaryDetail entity, string KeyValue, string DataDictionaryId)
        {
            int code = 0;
            try
            {
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    TDataDictionaryDetail _entity = _ITDataDictionaryDetailBll.Get(Guid.Parse(KeyValue));
                    _entity.ParentId = entity.ParentId;
                    _entity.FullName = entity.FullName;
                    _entity.Code = entity.Code;
                    _entity.Enabled = entity.Enabled;
                    _entity.SortCode = entity.SortCode;
                    _entity.Remark = entity.Remark;
                    _entity.EditDate = DateTime.Now;
                    _ITDataDictionaryDetailBll.Update(_entity);

                    code = 1;
                }
                else
                {
                    TDataDictionaryDetail _entity = new TDataDictionaryDetail();

                    // AssignValue runs first so the fresh Guid set next takes the place of any id
                    // copied from the posted entity.
                    _entity = _ITDataDictionaryDetailBll.AssignValue(entity, _entity);
                    _entity.DataDictionaryDetailOID = Guid.NewGuid();
                    // A missing or malformed DataDictionaryId makes Guid.Parse throw, which the
                    // catch turns into a Success=false reply.
                    _entity.DataDictionary_Fk = _ITDataDictionaryBll.Get(Guid.Parse(DataDictionaryId));
                    _entity.CreateDate = DateTime.Now;
                    _ITDataDictionaryDetailBll.Save(_entity);
                    code = 1;

                }
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = code.ToString(), Message = KeyValue == "" ? "新增成功。" : "编辑成功。" };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        /// <summary>
        /// Lists id and name pairs of the entries whose Code equals Type, for a drop-down.
        /// </summary>
        public ActionResult TDataDictionaryDetailListJsonForDdl(string Type)
        {
            IList<TDataDictionaryDetail> entities = new List<TDataDictionaryDetail>();
            // The property, value and method arrays are parallel: property i is compared with
            // value i using method i.
            string[] _Filter_Property =
                  {
                     TDataDictionaryDetail.PropertyNameCode, 
                  };
            string[] _Filter_Value =
                  {
                     Type 
                  };
            string[] _Filter_Method =
                  {
                     "="
                  };
            entities = _ITDataDictionaryDetailBll.FindListByPropertyHql(_Filter_Property, _Filter_Value, _Filter_Method, "").ToList();
            var dataItemlist = entities.Select(entity => new { DataDictionaryDetailOID = entity.DataDictionaryDetailOID, FullName = entity.FullName });
            return Content(dataItemlist.ToJson());
        }
        /// <summary>
        /// Lists id and name pairs filtered on both the category key and the entry id, passed as
        /// two parallel filter entries.
        /// </summary>
        public ActionResult TDataDictionaryDetailList(string DataDictionaryId, string DataDictionaryDetailId)
        {
            IList<TDataDictionaryDetail> entities = new List<TDataDictionaryDetail>();
            string[] _Filter_Property =
                  {
                      TDataDictionaryDetail.FTPropertyNameDataDictionary_Fk,
                      TDataDictionaryDetail.FTPropertyNameDataDictionaryDetailOID
                  };
            string[] _Filter_Value =
                  {
                     DataDictionaryId,DataDictionaryDetailId      
                  };
            string[] _Filter_Method =
                  {
                      "=",
                      "="
                  };
            entities= _ITDataDictionaryDetailBll.FindListByPropertyHql(_Filter_Property, _Filter_Value, _Filter_Method, "").ToList();
            var dataItemlist = entities.Select(entity => new { DataDictionaryDetailOID = entity.DataDictionaryDetailOID, FullName = entity.FullName});
            return Content(dataItemlist.ToJson());
        }

        /// <summary>
        /// Renders one radio input per entry of a fixed category as an HTML fragment; all inputs
        /// share the name Group, so only one can be selected.
        /// </summary>
        public ActionResult GroupTypeListJson(string IsChecked)
        {
            // Category key passed to the filter as a string value.
            const string DataDictionaryOID = "24";
            IList<TDataDictionaryDetail> entities = new List<TDataDictionaryDetail>();
            string[] _Filter_Property =
                  {
                      TDataDictionaryDetail.FTPropertyNameDataDictionary_Fk,
                  };
            string[] _Filter_Value =
                  {
                      DataDictionaryOID
                  };
            string[] _Filter_Method =
                  {
                      "="
                  };
            entities = _ITDataDictionaryDetailBll.FindListByPropertyHql(_Filter_Property, _Filter_Value, _Filter_Method, "").ToList();
            string str = "";
            foreach (TDataDictionaryDetail entity in entities)
            {
                str += "<label class=\"checkbox-inline\">";
                str += "<span class=\"item\">";
                // The display name is HTML-encoded; the Guid ids contain only hexadecimal digits
                // and hyphens, so they are written as they are.
                str += "<label for=\"" + entity.DataDictionaryDetailOID + "\" >" + HttpUtility.HtmlEncode(entity.FullName) + "&nbsp;&nbsp;</label>";
                // The radio whose id equals IsChecked is marked checked; a non-empty IsChecked
                // that is not a Guid makes Guid.Parse throw.
                if (!string.IsNullOrEmpty(IsChecked) && entity.DataDictionaryDetailOID == Guid.Parse(IsChecked))
                    str += "<input type=\"radio\" name=\"Group\" id=\"" + entity.DataDictionaryDetailOID + "\" value=" + entity.DataDictionaryDetailOID + " checked >";
                else
                    str += "<input type=\"radio\" name=\"Group\" id=\"" + entity.DataDictionaryDetailOID + "\" value=" + entity.DataDictionaryDetailOID + " >";
                str += "</span>";
                str += "</label>";
            }
            return Content(str);
        }
        #endregion
        #region 获取数据
        /// <summary>
        /// Returns a category's entries wrapped as {"rows":[...]} with the same fields SetForm
        /// returns, filtering on the DataDictionary_Fk property name constant given below.
        /// </summary>
        public ActionResult GetListGroup(string dicFk)
        {
            IList<TDataDictionaryDetail> IList = new List<TDataDictionaryDetail>();
            string[] _Filter_Property =
                  {
                     TDataDictionaryDetail.PropertyNameDataDictionary_Fk,
                  };
            string[] _Filter_Value =
                  {
                      dicFk
                  };
            string[] _Filter_Method =
                  {
                     "="
                  };
            IList = _ITDataDictionaryDetailBll.FindListByPropertyHql(_Filter_Property, _Filter_Value, _Filter_Method, "").ToList();

            // Each entry must have DataDictionary_Fk loaded, since the projection reads its id.
            var _CompanyList = IList.Select(entity =>
             new
             {
                 entity.DataDictionaryDetailOID,
                 entity.DataDictionary_Fk.DataDictionaryOID,
                 entity.ParentId,
                 entity.Code,
                 entity.FullName,
                 entity.Remark,
                 entity.Enabled,
                 entity.SortCode,
                 entity.DeleteMark,
                 entity.CreateDate,
                 entity.CreateUserId,
                 entity.CreateUserName,
                 entity.EditDate,
                 entity.EditUserId,
                 entity.EditUserName
             });
            var o = new { rows = _CompanyList };
            return Content(o.ToJson());
        }
        #endregion

    }
}
