/*
 * Serves conversation records (talker, talked person, organization, time, place and content) to
 * jqGrid lists, dropdowns, edit forms and a print page, and saves or deletes them. The grid
 * actions ask the injected conversation BLL for a page of entities, read the paging totals back
 * from the JqGridParam, and project each entity into a row. That projection resolves creator names
 * through the user BLL and, in most lists, type codes through the dictionary BLL. The three submit
 * actions rebuild an entity from the posted IDs, look up display and organization names on the
 * server, and stamp branch and company from the logged-in user. They then call SaveOrUpdate and
 * answer with a JsonMessage holding the record key or the error text. The print action also embeds
 * a QR code that links back to the ConversationTable view.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;




namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Controller built on PublicController, which provides the _ITUserBll, CurrentLoginUser and
    /// CurrentUserId used throughout. The three BLL properties below are filled by property
    /// injection, so every action assumes they are set before it runs.
    /// </summary>
    public class PConversationController : PublicController
    {

        #region 属性

        #region 属性注入
        /// <summary>
        /// 谈话注入。
        /// </summary>
        public IPConversationBll _IPConversationBll { get; set; }
        /// <summary>
        /// 字典注入
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        /// <summary>
        /// 组织结构注入
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        #endregion

        /// <summary>
        /// Read from the Redirect app setting whenever a controller instance is built, and used as
        /// the prefix of the QR code URL in EntityJsonForPrint. A missing key gives null, which
        /// string concatenation treats as empty, so the link becomes a relative path.
        /// </summary>
        private string _redirect = ConfigurationManager.AppSettings["Redirect"];

        #endregion

        #region 方法

        #region ListJsonForGrid
        /// <summary>
        /// ListJsonForGrid
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pConversationOID)
        {
            // costtime is taken when the anonymous object is built. That happens before the lazy
            // row projection runs inside JsonHelper.ToJson, so the figure covers the BLL query but
            // not the per-row user lookups.
            var timeStart = CommonHelper.TimerStart();
            //调用BLL方法
            IList<PConversation> listT = _IPConversationBll.FindListByForeignKeys(ref jqgridparam, keywords);

            //拼接jqgrid所需要的json数据
            var jsonT = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timeStart),
                rows = listT.Select(entity => new
                {
                    Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    entity.PConversationOID,
                    entity.TalkerUserName,
                    entity.TalkerUserID,
                    entity.TalkedUserName,
                    entity.TalkedUserID,
                    entity.TalkedUserType,
                    entity.OrgName,
                    entity.Post,
                    TalkingTime = !entity.TalkingTime.HasValue ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.TalkingAddr,
                    entity.TalkingContent,
                    entity.Status,
                    entity.IDN,
                    entity.StartFlowFlag ,
                    entity.IsFlowEnd ,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    IsTemp = entity.IsTemp ,
                    IsChecked = entity.IsChecked ,
                    IsValid = entity.IsValid ,
                    DelFlag = entity.DelFlag ,
                    OrderNo = entity.OrderNo ,
                    entity.Backup1,
                    entity.Backup2,
                    entity.Backup3,
                    entity.Backup4,
                    entity.Backup5,
                })
            };

            // Serialising enumerates the rows, so each row with a non-empty Sys_Creater triggers
            // one user lookup at this point. Dates use the invariant yyyy-MM-dd HH:mm:ss pattern
            // and null dates become "". TalkedUserType is sent as the raw code, while the other
            // grid actions translate it.
            return Content(JsonHelper.ToJson(jsonT));
        }

        #endregion


        #region ListSelfJsonForGrid
        /// <summary>
        /// ListSelfJsonForGrid
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pConversationOID)
        {
            // Same shape as ListJsonForGrid, but the rows come from FindSelfUnstartInfo and dates
            // are cut to minutes (yyyy-MM-dd HH:mm). A non-empty TalkedUserType is translated to
            // its display name through the PConnectPeopleTalkedUserType dictionary.
            var timeStart = CommonHelper.TimerStart();
            //调用BLL方法
            IList<PConversation> listT = _IPConversationBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            //拼接jqgrid所需要的json数据
            var jsonT = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timeStart),
                rows = listT.Select(entity => new
                {
                    Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    entity.PConversationOID,
                    entity.TalkerUserName,
                    entity.TalkerUserID,
                    entity.TalkedUserName,
                    entity.TalkedUserID,
                    TalkedUserType = String.IsNullOrEmpty(entity.TalkedUserType) ? "" : _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", entity.TalkedUserType),
                    entity.OrgName,
                    entity.Post,
                    TalkingTime = !entity.TalkingTime.HasValue ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo),
                    entity.TalkingAddr,
                    entity.TalkingContent,
                    entity.Status,
                    entity.IDN,
                    entity.StartFlowFlag ,
                    entity.IsFlowEnd ,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    IsTemp = entity.IsTemp ,
                    IsChecked = entity.IsChecked ,
                    IsValid = entity.IsValid ,
                    DelFlag = entity.DelFlag ,
                    OrderNo = entity.OrderNo ,
                    entity.Backup1,
                    entity.Backup2,
                    entity.Backup3,
                    entity.Backup4,
                    entity.Backup5,
                })
            };

            // The total, page and records values above are read from jqgridparam after
            // FindSelfUnstartInfo received it by ref, so the pager reflects that query.
            return Content(JsonHelper.ToJson(jsonT));
        }

        #endregion


        #region  ListCompanyConversation
        /// <summary>
        /// Company-scoped list. The company is always the logged-in user's CompanyID, while Type
        /// and OrgID come from the request and are passed unchanged to FindListForCompany.
        /// </summary>
        public ActionResult ListCompanyConversation(JqGridParam jqgridparam, string keywords,  string Type, string OrgID)
        {
            // In this list TalkingTime is formatted as a date only (yyyy-MM-dd), while creation
            // and edit times keep seconds. TalkedUserType is translated whenever it is not null,
            // so an empty code still goes to the dictionary lookup.
            var timeStart = CommonHelper.TimerStart();
            //调用BLL方法
            IList<PConversation> listT = _IPConversationBll.FindListForCompany(jqgridparam, keywords,CurrentLoginUser.CompanyID.ToString(),Type,OrgID);

            //拼接jqgrid所需要的json数据
            var jsonT = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timeStart),
                rows = listT.Select(entity => new
                {
                    Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    entity.PConversationOID,
                    entity.TalkerUserName,
                    entity.TalkerUserID,
                    entity.TalkedUserName,
                    entity.TalkedUserID,
                    TalkedUserType =  entity.TalkedUserType!=null? _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", entity.TalkedUserType):"",
                    entity.OrgName,
                    entity.Post,
                    TalkingTime = !entity.TalkingTime.HasValue ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    entity.TalkingAddr,
                    entity.TalkingContent,
                    entity.Status,
                    entity.IDN,
                    entity.StartFlowFlag ,
                    entity.IsFlowEnd ,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    IsTemp = entity.IsTemp ,
                    IsChecked = entity.IsChecked ,
                    IsValid = entity.IsValid ,
                    DelFlag = entity.DelFlag ,
                    OrderNo = entity.OrderNo ,
                    entity.Backup1,
                    entity.Backup2,
                    entity.Backup3,
                    entity.Backup4,
                    entity.Backup5,
                })
            };

            // Uses the same JSON envelope (total, page, records, costtime, rows) as the other grid
            // actions, so one client grid setup can read any of them.
            return Content(JsonHelper.ToJson(jsonT));
        }

        #endregion
        #region  ListBranchConversation
        /// <summary>
        /// Branch-scoped variant that reuses FindListForCompany, passing a branch ID in the last
        /// argument.
        /// </summary>
        public ActionResult ListBranchConversation(JqGridParam jqgridparam, string keywords,  string Type, string BranchID)
        {
            // An empty or missing BranchID falls back to the logged-in user's PartyBranch_FK. For
            // example, BranchID "" sends the user's own branch GUID as a string, while any
            // supplied BranchID is used as given within the user's company.
            var timeStart = CommonHelper.TimerStart();
            //调用BLL方法
            IList<PConversation> listT = _IPConversationBll.FindListForCompany(jqgridparam, keywords, CurrentLoginUser.CompanyID.ToString(), Type, string.IsNullOrEmpty(BranchID) ? CurrentLoginUser.PartyBranch_FK.ToString() : BranchID);

            //拼接jqgrid所需要的json数据
            var jsonT = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timeStart),
                rows = listT.Select(entity => new
                {
                    Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    entity.PConversationOID,
                    entity.TalkerUserName,
                    entity.TalkerUserID,
                    entity.TalkedUserName,
                    entity.TalkedUserID,
                    TalkedUserType = entity.TalkedUserType != null ? _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", entity.TalkedUserType) : "",
                    entity.OrgName,
                    entity.Post,
                    TalkingTime = !entity.TalkingTime.HasValue ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.TalkingAddr,
                    entity.TalkingContent,
                    entity.Status,
                    entity.IDN,
                    entity.StartFlowFlag ,
                    entity.IsFlowEnd ,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    IsTemp = entity.IsTemp ,
                    IsChecked = entity.IsChecked ,
                    IsValid = entity.IsValid ,
                    DelFlag = entity.DelFlag ,
                    OrderNo = entity.OrderNo ,
                    entity.Backup1,
                    entity.Backup2,
                    entity.Backup3,
                    entity.Backup4,
                    entity.Backup5,
                })
            };

            // Rows match ListCompanyConversation, except that TalkingTime keeps full seconds here.
            return Content(JsonHelper.ToJson(jsonT));
        }

        #endregion
        #region GetConversationForPj26


        /// <summary>
        /// Lists the conversations in which the given user is the talked person, restricted to
        /// TalkedUserType code "7".
        /// </summary>
        public ActionResult GetConversationForPj26(JqGridParam jqgridparam, string UserId)
        {
            var timeStart = CommonHelper.TimerStart();
            //调用BLL方法

            string[] names = new[] { PConversation.PropertyNameTalkedUserID, PConversation.PropertyNameTalkedUserType };
            // Names, values and operators are matched by position: TalkedUserID = UserId and
            // TalkedUserType = "7", both as equality tests. The three arrays must stay the same
            // length and order if a filter is added.
            string[] values = new[] { UserId, "7" };
            string[] ops = new[] { "=","=" };
            // FindListByPropertyHql takes jqgridparam by ref, like the other list queries. An
            // empty UserId is passed through unchanged as a filter value.
            IList<PConversation> listT = _IPConversationBll.FindListByPropertyHql(ref jqgridparam, names, values, ops);

            //拼接jqgrid所需要的json数据
            var jsonT = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timeStart),
                rows = listT.Select(entity => new
                {
                    Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    entity.PConversationOID,
                    entity.TalkerUserName,
                    entity.TalkerUserID,
                    entity.TalkedUserName,
                    entity.TalkedUserID,
                    TalkedUserType = String.IsNullOrEmpty(entity.TalkedUserType) ? "" : _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", entity.TalkedUserType),
                    entity.OrgName,
                    entity.Post,
                    TalkingTime = !entity.TalkingTime.HasValue ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.TalkingAddr,
                    entity.TalkingContent,
                    entity.Status,
                    entity.IDN,
                    entity.StartFlowFlag ,
                    entity.IsFlowEnd ,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    IsTemp = entity.IsTemp ,
                    IsChecked = entity.IsChecked ,
                    IsValid = entity.IsValid ,
                    DelFlag = entity.DelFlag ,
                    OrderNo = entity.OrderNo ,
                    entity.Backup1,
                    entity.Backup2,
                    entity.Backup3,
                    entity.Backup4,
                    entity.Backup5,
                })
            };

            // The row shape matches ListSelfJsonForGrid, with the type code translated, but dates
            // here keep seconds.
            return Content(JsonHelper.ToJson(jsonT));
        }

        #endregion

        #region ListJsonForDdl
        /// <summary>
        /// ListJsonForDdl
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PConversationOID)
        {
            //调用BLL方法
            IList<PConversation> listT = new List<PConversation>();

            // A non-empty PConversationOID narrows the list to the result of FindListById.
            // Otherwise the same keyword search as ListJsonForGrid runs.
            if (PConversationOID != null && PConversationOID != "")
                listT = _IPConversationBll.FindListById(PConversationOID);
            else
                listT = _IPConversationBll.FindListByForeignKeys(ref jqgridparam, keywords);

            //拼接jqgrid所需要的json数据
            var json = listT.Select(entity => new
            {
                id = entity.PConversationOID,
                text = entity.TalkerUserName,
                PConversationOID = entity.PConversationOID,
                TalkerUserName = entity.TalkerUserName,
            });
            // Returns a bare array of {id, text, PConversationOID, TalkerUserName} with no paging
            // totals. text is the talker's name, so two records with the same talker get the same
            // label.
            return Content(JsonHelper.ToJson(json));
        }
        #endregion

        #region EntityJsonForPrint
        /// <summary>
        /// Builds the printable JSON view of one conversation, including a QR code image source.
        /// </summary>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            PConversation formT = null;
            // An empty KeyValue gives a blank PConversation, so the page still renders with
            // defaults. A non-empty value must parse as a GUID; otherwise Guid.Parse throws
            // FormatException, and with no try block here the request fails.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                formT = _IPConversationBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                formT = new PConversation();
            }

            // Stays "" if QR generation returns nothing, so url is then empty in the JSON.
            string qrCodeImgSrc = "";//二维码

            #region 生成二维码

            // The QR payload is the Redirect setting, then the ConversationTable route with
            // KeyValue as the ConversationOID query value. With an empty KeyValue the link ends in
            // "ConversationOID=" and names no record.
            string qrCodeContent = _redirect + "PartyPlatform/PConversation/ConversationTable?ConversationOID=" + KeyValue;

            QRCodeImage qrCode = new QRCodeImage();

            // KeyValue is passed as a second argument alongside the content. A non-empty result
            // becomes the url returned below.
            string qrCodeImgRESUlT = qrCode.genQRCodeImage(qrCodeContent, KeyValue);

            if (!string.IsNullOrEmpty(qrCodeImgRESUlT))
            {
                qrCodeImgSrc = qrCodeImgRESUlT;
            }
            #endregion



            // Display-oriented projection. TalkedUserType is translated to its dictionary name,
            // TalkingContent has "\n" replaced by "<br />" for HTML, and
            // TalkerUserReall/TalkedUserReall repeat the names. Missing dates fall back to
            // DateTime.Now.ToString(), whose layout follows the server's current culture, not
            // yyyy-MM-dd HH:mm. A blank entity gets a fresh GUID, null flags read as true and a
            // null OrderNo as 0. title joins the two names with "与", and DomainName comes from the
            // talker's user record.
            var jsonT = new
            {
                Sys_CreaterName = formT.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.Sys_Creater).UserName,
                PConversationOID = formT.PConversationOID == Guid.Empty ? Guid.NewGuid() : formT.PConversationOID,
                TalkerUserName = formT.TalkerUserName == null ? "" : formT.TalkerUserName,
                TalkerUserReall = formT.TalkerUserName == null ? "" : formT.TalkerUserName,
                TalkerUserID = formT.TalkerUserID == Guid.Empty ? Guid.Empty : formT.TalkerUserID,
                TalkedUserName = formT.TalkedUserName == null ? "" : formT.TalkedUserName,
                TalkedUserReall = formT.TalkedUserName == null ? "" : formT.TalkedUserName,
                TalkedUserID = formT.TalkedUserID == Guid.Empty ? Guid.Empty : formT.TalkedUserID,
                TalkedUserType = String.IsNullOrEmpty(formT.TalkedUserType) ? "" : _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", formT.TalkedUserType),
                OrgID = MyExtensions.IsEmptyGuid(formT.OrgID) ? Guid.Empty : formT.OrgID,
                OrgName = formT.OrgName == null ? "" : formT.OrgName,
                Post = formT.Post == null ? "" : formT.Post,
                TalkingTime = formT.TalkingTime.HasValue ? formT.TalkingTime.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                TalkingAddr = formT.TalkingAddr == null ? "" : formT.TalkingAddr,
                TalkingContent = formT.TalkingContent == null ? "" : formT.TalkingContent.Replace("\n", "<br />"),
                Status = formT.Status == null ? "" : formT.Status,
                IDN = formT.IDN == null ? CurrentLoginUser.IDN : formT.IDN,
                StartFlowFlag = formT.StartFlowFlag == null ? true : formT.StartFlowFlag,
                IsFlowEnd = formT.IsFlowEnd == null ? true : formT.IsFlowEnd,
                Sys_CreateTime = formT.Sys_CreateTime.HasValue ? formT.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = formT.Sys_Creater == Guid.Empty ? Guid.Empty : formT.Sys_Creater,
                EditDate = formT.EditDate.HasValue ? formT.EditDate.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = formT.EditUserId == Guid.Empty ? Guid.Empty : formT.EditUserId,
                IsTemp = formT.IsTemp == null ? true : formT.IsTemp,
                IsChecked = formT.IsChecked == null ? true : formT.IsChecked,
                IsValid = formT.IsValid == null ? true : formT.IsValid,
                DelFlag = formT.DelFlag == null ? true : formT.DelFlag,
                OrderNo = formT.OrderNo == null ? 0 : formT.OrderNo,
                Backup1 = formT.Backup1 == null ? "" : formT.Backup1,
                Backup2 = formT.Backup2 == null ? "" : formT.Backup2,
                Backup3 = formT.Backup3 == null ? "" : formT.Backup3,
                Backup4 = formT.Backup4 == null ? "" : formT.Backup4,
                Backup5 = formT.Backup5 == null ? "" : formT.Backup5,
                title = formT.TalkerUserName + "与" + formT.TalkedUserName + "谈话记录",
                DomainName=_ITUserBll.FindEntityByGet( formT.TalkerUserID).DomainName,
                url = qrCodeImgSrc,
            };
            // Unlike the grid actions, every lookup here ran eagerly while jsonT was built, so
            // ToJson only serialises plain values.
            string outStr = JsonHelper.ToJson(jsonT);
            return Content(outStr);
        }
        #endregion

        #region EntityJson
        /// <summary>
        /// Loads one record for the edit form. [ValidateInput(false)] turns off ASP.NET request
        /// validation for this action, so request values containing markup are not rejected.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PConversation formT = null;
            // Same load-or-blank rule as EntityJsonForPrint, including the FormatException on a
            // KeyValue that is not a GUID.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                formT = _IPConversationBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                formT = new PConversation();
            }

            // Edit-oriented projection. TalkedUserType stays the raw code, TalkingContent keeps
            // its newlines, and dates keep seconds. A blank entity gets a new random
            // PConversationOID on each call. SubmitFormMobile takes its key from the posted
            // PConversationOID, so posting that value back creates the record under it.
            var jsonT = new
            {
                Sys_CreaterName = formT.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.Sys_Creater).UserName,
                PConversationOID = formT.PConversationOID == Guid.Empty ? Guid.NewGuid() : formT.PConversationOID,
                TalkerUserName = formT.TalkerUserName == null ? "" : formT.TalkerUserName,
                TalkerUserID = formT.TalkerUserID == Guid.Empty ? Guid.Empty : formT.TalkerUserID,
                TalkedUserName = formT.TalkedUserName == null ? "" : formT.TalkedUserName,
                TalkedUserID = formT.TalkedUserID == Guid.Empty ? Guid.Empty : formT.TalkedUserID,
                TalkedUserType = formT.TalkedUserType == null ? "" : formT.TalkedUserType,
                OrgID = MyExtensions.IsEmptyGuid(formT.OrgID) ? Guid.Empty : formT.OrgID,
                OrgName = formT.OrgName == null ? "" : formT.OrgName,
                Post = formT.Post == null ? "" : formT.Post,
                TalkingTime = formT.TalkingTime.HasValue ? formT.TalkingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                TalkingAddr = formT.TalkingAddr == null ? "" : formT.TalkingAddr,
                TalkingContent = formT.TalkingContent == null ? "" : formT.TalkingContent,
                Status = formT.Status == null ? "" : formT.Status,
                IDN = formT.IDN == null ? CurrentLoginUser.IDN : formT.IDN,
                StartFlowFlag = formT.StartFlowFlag == null ? true : formT.StartFlowFlag,
                IsFlowEnd = formT.IsFlowEnd == null ? true : formT.IsFlowEnd,
                Sys_CreateTime = formT.Sys_CreateTime.HasValue ? formT.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = formT.Sys_Creater == Guid.Empty ? Guid.Empty : formT.Sys_Creater,
                EditDate = formT.EditDate.HasValue ? formT.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = formT.EditUserId == Guid.Empty ? Guid.Empty : formT.EditUserId,
                IsTemp = formT.IsTemp == null ? true : formT.IsTemp,
                IsChecked = formT.IsChecked == null ? true : formT.IsChecked,
                IsValid = formT.IsValid == null ? true : formT.IsValid,
                DelFlag = formT.DelFlag == null ? true : formT.DelFlag,
                OrderNo = formT.OrderNo == null ? 0 : formT.OrderNo,
                Backup1 = formT.Backup1 == null ? "" : formT.Backup1,
                Backup2 = formT.Backup2 == null ? "" : formT.Backup2,
                Backup3 = formT.Backup3 == null ? "" : formT.Backup3,
                Backup4 = formT.Backup4 == null ? "" : formT.Backup4,
                Backup5 = formT.Backup5 == null ? "" : formT.Backup5,
            };
            string outStr = JsonHelper.ToJson(jsonT);
            return Content(outStr);
        }
        #endregion


        #region SubmitFormMobile
        /// <summary>
        /// SubmitFormMobile
        /// </summary>
        [HttpPost]
        public ActionResult SubmitFormMobile(string KeyValue, PConversation formT)
        {
            // Any exception from parsing, the lookups or SaveOrUpdate becomes a Code "-1" reply
            // with the exception message, so the client always receives a JsonMessage.
            try
            {
                // A fresh entity is filled field by field. Properties not assigned below, such as
                // EditDate or OrderNo, are therefore not carried over from the stored record into
                // ct.
                PConversation ct = new PConversation();
                // The record key comes from the posted entity, not from KeyValue.
                ct.PConversationOID = formT.PConversationOID;
                //编辑已存的记录时保留原单位、流程状态与创建人、创建时间
                PConversation stored = _IPConversationBll.LoadFromId(ct.PConversationOID);
                // If LoadFromId finds a stored record, its creation time and creator are kept. If
                // it returns null, the record is treated as new and stamped with the current time
                // and user.
                ct.Sys_CreateTime = stored == null ? DateTime.Now : stored.Sys_CreateTime;
                ct.Sys_Creater = stored == null ? CurrentUserId : stored.Sys_Creater;
                // Display names are resolved from the posted user IDs, so any names sent by the
                // client are ignored; an empty GUID yields "".
                ct.TalkerUserName = formT.TalkerUserID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.TalkerUserID).UserName;
                ct.TalkerUserID = formT.TalkerUserID;
                ct.TalkedUserName = formT.TalkedUserID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.TalkedUserID).UserName;
                ct.TalkedUserID = formT.TalkedUserID;
                ct.TalkedUserType = formT.TalkedUserType;
                ct.OrgID = formT.OrgID;
                // OrgName is resolved from OrgID through the organization BLL. An OrgID that
                // MyExtensions.IsEmptyGuid reports as empty yields "".
                ct.OrgName = MyExtensions.IsEmptyGuid(formT.OrgID) ? "" : _ITOrganizeBll.FindEntityByGet(formT.OrgID).OrgName;
                ct.Post = formT.Post;
                // TalkingTime is overwritten with the server time on every save, edits included,
                // so the posted value is discarded.
                ct.TalkingTime = DateTime.Now;
                ct.TalkingAddr = formT.TalkingAddr;
                ct.TalkingContent = formT.TalkingContent;
                // Branch and company always come from the submitting user, not from the stored
                // record.
                ct.PartyBranchID = CurrentLoginUser.PartyBranch_FK;//党支部ID
                ct.PartyBranchName = CurrentLoginUser.PartyBranchName;//党支部名称
                ct.CompanyID = CurrentLoginUser.CompanyID;
                ct.Status = formT.Status;
                // IDN and both flow flags are kept from the stored record. A new record gets the
                // submitter's IDN and false for both flags. For example, editing a record whose
                // StartFlowFlag is true keeps it true.
                ct.IDN = stored == null ? CurrentLoginUser.IDN : stored.IDN;
                ct.StartFlowFlag = stored == null ? false : stored.StartFlowFlag;
                ct.IsFlowEnd = stored == null ? false : stored.IsFlowEnd;
                ct.Backup1 = formT.Backup1;
                ct.Backup2 = formT.Backup2;
                ct.Backup3 = formT.Backup3;
                ct.Backup4 = formT.Backup4;
                ct.Backup5 = formT.Backup5;

                // On success, Message carries the record's GUID as text rather than a readable
                // message, so the client can reuse the key.
                _IPConversationBll.SaveOrUpdate(ct);
                JsonMessage resultMessage = new JsonMessage();
                resultMessage.Success = true;
                resultMessage.Code = "1";
                resultMessage.Message = ct.PConversationOID.ToString();
                return Content(resultMessage.ToString());
            }
            catch (Exception ex)
            {
                // Failure replies set Success to false and prefix the exception message with
                // "操作失败：".
                JsonMessage resultMessage = new JsonMessage();
                resultMessage.Success = false;
                resultMessage.Code = "-1";
                resultMessage.Message = "操作失败：" + ex.Message;
                return Content(resultMessage.ToString());
            }
        }
        #endregion
        /// <summary>
        /// 提交某一表单
        /// </summary>
        /// <param name="KeyValue">KeyValue 为主键，如果有值表示是编辑信息，否则是新添加</param>
        /// <param name="formT">DB表实体</param>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PConversation formT)
        {
            // Same catch-all reply pattern as SubmitFormMobile.
            try
            {
                PConversation formNewT = new PConversation();
                string strMessageResult = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // A non-empty KeyValue must be a GUID and selects the stored record, which is then
                // modified in place. If LoadFromId yields null, the next assignment throws and the
                // catch answers Code "-1". An empty or null KeyValue creates a new record with a
                // fresh GUID, the current time and the current user as creator.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    formNewT = _IPConversationBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    formNewT.PConversationOID = Guid.NewGuid();
                    formNewT.Sys_CreateTime = DateTime.Now;
                    formNewT.Sys_Creater = CurrentUserId;
                }


                // As in SubmitFormMobile, names are looked up from the user BLL by ID and OrgName
                // from the organization BLL.
                formNewT.TalkerUserName = formT.TalkerUserID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.TalkerUserID).UserName;
                formNewT.TalkerUserID = formT.TalkerUserID;
                formNewT.TalkedUserName = formT.TalkedUserID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.TalkedUserID).UserName;
                formNewT.TalkedUserID = formT.TalkedUserID;
                formNewT.TalkedUserType = formT.TalkedUserType;
                formNewT.OrgID = formT.OrgID;
                formNewT.OrgName = MyExtensions.IsEmptyGuid(formT.OrgID) ? "" : _ITOrganizeBll.FindEntityByGet(formT.OrgID).OrgName;
                formNewT.Post = formT.Post;
                // TalkingTime is set to the server time on each save.
                formNewT.TalkingTime = DateTime.Now;
                formNewT.TalkingAddr = formT.TalkingAddr;
                formNewT.TalkingContent = formT.TalkingContent;
                formNewT.PartyBranchID = CurrentLoginUser.PartyBranch_FK;//党支部ID
                formNewT.PartyBranchName = CurrentLoginUser.PartyBranchName;//党支部名称
                formNewT.CompanyID = CurrentLoginUser.CompanyID;
                formNewT.Status = formT.Status;
                // Unlike SubmitFormMobile and SubmitFormForPartyJoin, every save here replaces IDN
                // with the submitter's and resets both flow flags to false, edits included. For
                // example, resubmitting a record whose StartFlowFlag was true stores it as false.
                formNewT.IDN = CurrentLoginUser.IDN;
                formNewT.StartFlowFlag = false;
                formNewT.IsFlowEnd = false;

                formNewT.Backup1 = formT.Backup1;
                formNewT.Backup2 = formT.Backup2;
                formNewT.Backup3 = formT.Backup3;
                formNewT.Backup4 = formT.Backup4;
                formNewT.Backup5 = formT.Backup5;

                // On edit, formNewT is the loaded entity, so fields not assigned above, such as
                // the original creator and creation time, keep their stored values.
                _IPConversationBll.SaveOrUpdate(formNewT);
               

                JsonMessage resultMessage = new JsonMessage();
                resultMessage.Success = true;
                resultMessage.Code = "1";
                resultMessage.Message = formNewT.PConversationOID.ToString();
                
                // Message carries the record GUID, the same reply contract as the other submit
                // actions.
                return Content(resultMessage.ToString());


            }
            catch (Exception ex)
            {
                JsonMessage resultMessage = new JsonMessage();
                resultMessage.Success = false;
                resultMessage.Code = "-1";
                resultMessage.Message = "操作失败：" + ex.Message;
                return Content(resultMessage.ToString());
            }
        }

        /// <summary>
        ///  提交某一表单（入党谈话）
        /// </summary>
        public ActionResult SubmitFormForPartyJoin(string KeyValue, PConversation formT)
        {
            // This action has no [HttpPost], so it answers GET as well as POST. Exceptions are
            // turned into Code "-1" replies, as in the other submits.
            try
            {
                PConversation formNewT = new PConversation();

                string strMessageResult = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // KeyValue is required here: the client supplies the key for both new and existing
                // records. An empty or malformed value makes Guid.Parse throw FormatException,
                // which is answered with Code "-1".
                formNewT.PConversationOID = Guid.Parse(KeyValue);
                formNewT.TalkerUserName = formT.TalkerUserID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.TalkerUserID).UserName;
                formNewT.TalkerUserID = formT.TalkerUserID;
                formNewT.TalkedUserName = formT.TalkedUserID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.TalkedUserID).UserName;
                formNewT.TalkedUserID = formT.TalkedUserID;
                formNewT.TalkedUserType = formT.TalkedUserType;
                formNewT.OrgID = formT.OrgID;
                formNewT.OrgName = MyExtensions.IsEmptyGuid(formT.OrgID) ? "" : _ITOrganizeBll.FindEntityByGet(formT.OrgID).OrgName;
                formNewT.Post = formT.Post;
                // Unlike the other two submits, TalkingTime is taken from the posted form, so a
                // null value there stores null.
                formNewT.TalkingTime = formT.TalkingTime;//谈话时间
                formNewT.TalkingAddr = formT.TalkingAddr;
                formNewT.TalkingContent = formT.TalkingContent;
                formNewT.CompanyID = CurrentLoginUser.CompanyID;
                formNewT.PartyBranchID = CurrentLoginUser.PartyBranch_FK;//党支部ID
                formNewT.PartyBranchName = CurrentLoginUser.PartyBranchName;//党支部名称
                formNewT.Status = formT.Status;
                //编辑已存的记录时保留原单位、流程状态与创建人、创建时间
                PConversation stored = _IPConversationBll.LoadFromId(formNewT.PConversationOID);
                // The stored record is looked up after the posted fields are copied. If one
                // exists, its IDN, flow flags, creator and creation time are kept. Otherwise the
                // submitter's IDN, false flags, the current time and the current user are used.
                formNewT.IDN = stored == null ? CurrentLoginUser.IDN : stored.IDN;
                formNewT.StartFlowFlag = stored == null ? false : stored.StartFlowFlag;
                formNewT.IsFlowEnd = stored == null ? false : stored.IsFlowEnd;
                formNewT.Sys_CreateTime = stored == null ? DateTime.Now : stored.Sys_CreateTime;
                formNewT.Sys_Creater = stored == null ? CurrentUserId : stored.Sys_Creater;

                formNewT.Backup1 = formT.Backup1;
                formNewT.Backup2 = formT.Backup2;
                formNewT.Backup3 = formT.Backup3;
                formNewT.Backup4 = formT.Backup4;
                formNewT.Backup5 = formT.Backup5;

                // Same save-and-reply contract as SubmitForm: the key GUID on success, the
                // exception text on failure.
                _IPConversationBll.SaveOrUpdate(formNewT);
                JsonMessage resultMessage = new JsonMessage();
                resultMessage.Success = true;
                resultMessage.Code = "1";
                resultMessage.Message = formNewT.PConversationOID.ToString();
                return Content(resultMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage resultMessage = new JsonMessage();
                resultMessage.Success = false;
                resultMessage.Code = "-1";
                resultMessage.Message = "操作失败：" + ex.Message;
                return Content(resultMessage.ToString());
            }
        }

        #region Delete
        /// <summary>
        /// Deletes every record named in a comma-separated list of keys.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool bbb = true;

                string strMessageResult = "删除失败。";

                // Split(',') keeps empty entries, so "a,,b" or a trailing comma yields "", which
                // Guid.Parse rejects. A null KeyValues throws before any deletion. Both cases end
                // in the catch with Code "-1".
                string[] itmes = KeyValues.Split(',');
                foreach (string strID in itmes)
                {

                    strMessageResult = "有被引用的地方，不能删除。";

                }
                if (bbb)
                {
                    foreach (string strId in itmes)
                    {
                        // Keys are deleted one at a time in list order. If a later key fails, the
                        // earlier Delete calls have already been made and the reply is still Code
                        // "-1". For example, "id1,bad" deletes id1 and then fails on "bad".
                        _IPConversationBll.Delete(Guid.Parse(strId));
                    }
                    strMessageResult = "删除成功。";
                }

                JsonMessage resultMessage = new JsonMessage();
                resultMessage.Success = true;
                resultMessage.Code = "1";
                resultMessage.Message = strMessageResult;
                // A full run replies with Success true and the message "删除成功。".
                return Content(resultMessage.ToString());


            }
            catch (Exception ex)
            {
                JsonMessage resultMessage = new JsonMessage();
                resultMessage.Success = false;
                resultMessage.Code = "-1";
                resultMessage.Message = "操作失败：" + ex.Message;
                return Content(resultMessage.ToString());
            }
        }
        #endregion




        #region ListForPartyJoin26
        /// <summary>
        /// Like the other page actions below, this returns the view of the same name with no model.
        /// </summary>
        public ActionResult ListForPartyJoin26()
        {
            return View();
        }
        #endregion

        #region EditForPartyJoin26
        public ActionResult EditForPartyJoin26()
        {

            return View();
        }
        #endregion

        #region ConversationTable
        /// <summary>
        /// This is the page that the QR code from EntityJsonForPrint links to, with the record key
        /// in the ConversationOID query value.
        /// </summary>
        public ActionResult ConversationTable()
        {

            return View();
        }
        #endregion

        #region EditForPartyJoinStep2
        public ActionResult EditForPartyJoinStep2()
        {

            return View();
        }
        #endregion

        #region QueryListForCompany
        public ActionResult QueryListForCompany()
        {
            return View();
        }
        #endregion
        #region QueryListForBranch
        public ActionResult QueryListForBranch()
        {
            return View();
        }
        #endregion

        #endregion

    }
}
