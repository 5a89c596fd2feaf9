/*
 * Serves the asset purchase goods screens as JSON: two paged grid lists, a dropdown list, a single
 * record for the edit form, a save action and a batch delete. Every action calls the goods
 * business service, maps entities to anonymous objects and returns them as serialized text. The
 * grid lists and the edit form also resolve creator ids to user names. The edit form's record
 * comes from EntityJson and is posted back to SubmitForm, which decides between insert and update
 * by whether KeyValue is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Data;
using System.Data.SqlClient;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// 资产采购物品 控制器类。
    /// </summary>
    public class OA_AssetGoodsController : PublicController
    {
        /// <summary>
        /// Goods business service behind every query, save and delete here; it must be assigned
        /// before any action runs.
        /// </summary>
        public IOA_AssetGoodsBll _IOA_AssetGoodsBll { get; set; }
        /// <summary>
        /// Dictionary service, used only by ListSelfJsonForGrid to turn stored asset type codes
        /// into display names.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        /// <summary>
        /// 获取分页列表的数据（Json）。
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string oA_AssetGoodsOID)
        {
            var pageTimerStart = CommonHelper.TimerStart();
            // jqgridparam is passed by ref so the service can fill total, page and records, which
            // are read back when the envelope is built below.
            var queryData = _IOA_AssetGoodsBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var queryJson = queryData.Select(entity =>
            {
                // An empty Guid creator gives an empty name instead of a user lookup; any other id
                // triggers one user lookup per row.
                var Sys_Creater = entity.Sys_Creater == default(System.Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
                return new
                {
                    Sys_Creater = Sys_Creater,
                    OA_AssetGoodsOID = entity.OA_AssetGoodsOID,
                    AssetType = entity.AssetType,
                    GoodName = entity.GoodName,
                    GoodDescption = entity.GoodDescption,
                    GoodDetails = entity.GoodDetails,
                    IDN = entity.IDN,
                    Status = entity.Status,
                    StartFlowFlag = entity.StartFlowFlag,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Sys_CreaterId = entity.Sys_Creater,
                    IsFlowEnd = entity.IsFlowEnd,
                    OA_AssetGoods_Flag = entity.OA_AssetGoods_Flag,
                    OA_AssetGoods_ActiveFlag = entity.OA_AssetGoods_ActiveFlag
                };
            });
            // Select is deferred, so costtime is taken here before the rows are enumerated; the
            // per-row user lookups run later, inside ToJson, and are not counted.
            var JsonData = new
            {
                total = jqgridparam.total,   //总页数
                page = jqgridparam.page,     //当前页
                records = jqgridparam.records,  //总记录数
                costtime = CommonHelper.TimerEnd(pageTimerStart), //查询耗时
                rows = queryJson   //JSON Data
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取 自定义 分页列表的数据（Json）。
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string AssetType)
        {
            var pageTimerStart = CommonHelper.TimerStart();

            // These three arrays are matched by index: GoodName is filtered with like on keywords,
            // and AssetType is filtered with equality on AssetType.
            string[] _filterFileds = { OA_AssetGoods.PropertyNameGoodName, OA_AssetGoods.PropertyNameAssetType};
            string[] _filterValues = { keywords, AssetType };
            string[] _filterWays = {" like " ,"="};

            var queryData = _IOA_AssetGoodsBll.FindListByPropertyHql(ref jqgridparam, _filterFileds, _filterValues, _filterWays);
            var queryJson = queryData.Select(entity =>
            {
                var Sys_Creater = entity.Sys_Creater == default(System.Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
                return new
                {
                    Sys_Creater = Sys_Creater,
                    OA_AssetGoodsOID = entity.OA_AssetGoodsOID,
                    AssetType = string.IsNullOrEmpty(entity.AssetType)? "" : _ITDicCfgBll.getDicNamebyCode("OA_AssetApplyAssetType", entity.AssetType),
                    GoodName = entity.GoodName,
                    GoodDescption = entity.GoodDescption,
                    GoodDetails = entity.GoodDetails,
                    IDN = entity.IDN,
                    Status = entity.Status,
                    StartFlowFlag = entity.StartFlowFlag,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Sys_CreaterId = entity.Sys_Creater,
                    IsFlowEnd = entity.IsFlowEnd,
                    OA_AssetGoods_Flag = entity.OA_AssetGoods_Flag,
                    OA_AssetGoods_ActiveFlag=entity.OA_AssetGoods_ActiveFlag
                };
            });
            var JsonData = new
            {
                total = jqgridparam.total,   //总页数
                page = jqgridparam.page,     //当前页
                records = jqgridparam.records,  //总记录数
                costtime = CommonHelper.TimerEnd(pageTimerStart), //查询耗时
                rows = queryJson   //JSON Data
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取分页列表的数据（Json）。
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OA_AssetGoodsOID, string AssetType)
        {
            IList<OA_AssetGoods> queryData = new List<OA_AssetGoods>();

            // A non-empty goods id takes priority over the filters, so keywords, AssetType and
            // paging are ignored in that branch.
            if ((OA_AssetGoodsOID != null) && (OA_AssetGoodsOID != ""))
            { //从购买物品检索
                queryData = _IOA_AssetGoodsBll.FindListById(OA_AssetGoodsOID);
            }
            else
            {  //从资产检索
                // Same filters as ListSelfJsonForGrid in the opposite order, so the field, value
                // and way arrays must stay aligned if entries are added.
                string[] _filterFileds = { OA_AssetGoods.PropertyNameAssetType, OA_AssetGoods.PropertyNameGoodName };
                string[] _filterValues = { AssetType, keywords };
                string[] _filterWays = { "=", " like " };
                queryData = _IOA_AssetGoodsBll.FindListByPropertyHql(ref jqgridparam, _filterFileds, _filterValues, _filterWays);
            }
            var queryJson = queryData.Select(entity =>
            {
                // id and text both carry GoodName while value carries the key, so a select widget
                // shows and matches by name and submits the id.
                return new
                {
                    id = entity.GoodName,
                    text = entity.GoodName,
                    value= entity.OA_AssetGoodsOID,
                    OA_AssetGoodsName = entity.GoodName
                };
            });


            // Returns a bare array with no total, page or records envelope, unlike the grid
            // actions.
            return Content(JsonHelper.ToJson(queryJson));
        }

        /// <summary>
        /// 获取实体（Json）。
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            OA_AssetGoods _OA_AssetGoods = new OA_AssetGoods();
            // An empty key leaves a blank entity so the form gets defaults; a key that is not a
            // Guid makes Guid.Parse throw, and nothing here catches it.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                _OA_AssetGoods = _IOA_AssetGoodsBll.LoadFromId(Guid.Parse(KeyValue));
            }
            var Sys_Creater = _OA_AssetGoods.Sys_Creater == default(System.Guid) ? "" : _ITUserBll.FindEntityByGet(_OA_AssetGoods.Sys_Creater).UserName;
            var JsonData = new
            {
                Sys_Creater = Sys_Creater,
                OA_AssetGoodsOID = _OA_AssetGoods.OA_AssetGoodsOID == default(Guid) ? Guid.NewGuid() : _OA_AssetGoods.OA_AssetGoodsOID,
                AssetType = _OA_AssetGoods.AssetType == null ? "" : _OA_AssetGoods.AssetType,
                GoodName = _OA_AssetGoods.GoodName == null ? "" : _OA_AssetGoods.GoodName,
                GoodDescption = _OA_AssetGoods.GoodDescption == null ? "" : _OA_AssetGoods.GoodDescption,
                GoodDetails = _OA_AssetGoods.GoodDetails == null ? "" : _OA_AssetGoods.GoodDetails,
                IDN = _OA_AssetGoods.IDN == null ? CurrentLoginUser.IDN : _OA_AssetGoods.IDN,
                Status = _OA_AssetGoods.Status == null ? "" : _OA_AssetGoods.Status,
                StartFlowFlag = _OA_AssetGoods.StartFlowFlag == null ? true : _OA_AssetGoods.StartFlowFlag,
                Sys_CreateTime = _OA_AssetGoods.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)_OA_AssetGoods.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_CreaterId = _OA_AssetGoods.Sys_Creater == default(Guid) ? default(Guid) : _OA_AssetGoods.Sys_Creater,
                IsFlowEnd = _OA_AssetGoods.IsFlowEnd == null ? true : _OA_AssetGoods.IsFlowEnd,
                OA_AssetGoods_Flag = _OA_AssetGoods.OA_AssetGoods_Flag == null ? true : _OA_AssetGoods.OA_AssetGoods_Flag,
                OA_AssetGoods_ActiveFlag = _OA_AssetGoods.OA_AssetGoods_ActiveFlag == null ? true : _OA_AssetGoods.OA_AssetGoods_ActiveFlag
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 提交表单（Json）。
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OA_AssetGoods formT)
        {
            try
            {
                //设置保存的信息
                OA_AssetGoods _OA_AssetGoods = new OA_AssetGoods();
                // The tip is chosen by comparison with the empty string, while the branch below
                // uses IsNullOrEmpty.
                string successTip = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Updates start from the stored entity so fields not copied from formT, such
                    // as the creator and create time, keep their saved values.
                    _OA_AssetGoods = _IOA_AssetGoodsBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    _OA_AssetGoods.OA_AssetGoodsOID = Guid.NewGuid();
                }
                // Only these five fields are taken from the posted form; all other posted values
                // are ignored.
                _OA_AssetGoods.AssetType = formT.AssetType;
                _OA_AssetGoods.GoodName = formT.GoodName;
                _OA_AssetGoods.GoodDescption = formT.GoodDescption;
                _OA_AssetGoods.GoodDetails = formT.GoodDetails;
                _OA_AssetGoods.Status = formT.Status;          
                // IDN, creator, create time and both flow flags are set only on insert, so editing
                // never changes them.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    _OA_AssetGoods.IDN = CurrentLoginUser.IDN;
                    _OA_AssetGoods.StartFlowFlag = false;
                    _OA_AssetGoods.Sys_CreateTime = System.DateTime.Now;
                    _OA_AssetGoods.Sys_Creater = CurrentUserId;
                    _OA_AssetGoods.IsFlowEnd = false;
                }
                // Both flags are forced to true on every save, whether the record is new or
                // edited.
                _OA_AssetGoods.OA_AssetGoods_Flag = true;
                _OA_AssetGoods.OA_AssetGoods_ActiveFlag = true;
  
                //保存信息
                _IOA_AssetGoodsBll.SaveOrUpdate(_OA_AssetGoods);

                //操作成功
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = successTip };
                // Success and failure both return normal content; callers must read the Success
                // and Code fields rather than the HTTP status.
                return Content(jsonMessage.ToString());
            }
            catch (System.Exception ex)
            {
                //操作失败
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                // Any exception from parsing, loading or saving ends here, and its message is
                // shown to the user after the failure prefix.
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// 删除数据（Json）。
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool isOK = true;  //是否继续删除的标识

                string deleteError = "删除失败。";
                // Ids arrive as one comma-separated string, for example "a,b" gives two ids; an
                // empty string gives one empty id, and Guid.Parse then throws.
                string[] ids = KeyValues.Split(',');

                if (isOK)
                {
                    //执行删除
                    foreach (var id in ids)
                    {
                        // Each id is parsed and deleted in turn, so a malformed id stops the loop
                        // after earlier ids have already been sent to Delete.
                        _IOA_AssetGoodsBll.Delete(Guid.Parse(id));
                    }
                    // The same variable is reused as the success message once the loop completes.
                    deleteError = "删除成功。";
                }

                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = deleteError };
                return Content(jsonMessage.ToString());
            }
            catch (System.Exception ex)
            {
                // A null KeyValues fails at Split and is reported here as a failed operation.
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
    }
}
