/*
 * Handles the person-record actions of the personnel controller: partial profile updates, avatar
 * upload, removal and serving, chart statistics, signature saving, a selected-user lookup,
 * self-service profile editing, and a private row projection. Write actions load a TUser through
 * _ITUserBll, change a few fields, and persist it with SaveOrUpdate; most also stamp EditUserId
 * from CurrentUserId. Outcomes are returned as a JsonMessage string, with Code "1" for success and
 * a negative code for failure. Statistics actions call counting and query methods on the user,
 * organization, dictionary, talent and leader services. They turn the results into anonymous
 * objects or value/text pairs, then serialize them with JsonHelper or Newtonsoft. An avatar is
 * stored twice, as a GUID-named .jpg under ~/Resource/User/Pic and as the record's Pic bytes;
 * GetFilePic serves only the bytes.
 */
using WelraroCloudPlus.Utility.Verify;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// 描 述：人员信息管理控制器类
    /// </summary>
    public partial class TUserController : PublicController
    {
        #region 公共功能
        /// <summary>
        /// 工会会员编辑提交保存
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult UnionMemUpd(string KeyValue, TUser formT)
        {
            // The try turns any exception into a JSON failure with Code "-1" and the exception
            // text, instead of an error page. This covers a malformed KeyValue, which Guid.Parse
            // rejects with FormatException, and errors thrown while saving.
            try
            {
                // This blank TUser is only a placeholder. When KeyValue is present it is replaced
                // by the loaded record; when KeyValue is empty it is never saved.
                TUser entity = new TUser();
                string message = "新增成功。";
                // With a null or empty KeyValue, nothing is written and the method still returns
                // the success message.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    Guid Id = Guid.Parse(KeyValue);
                    // Changes are applied to the stored record, not to formT, so fields the form
                    // did not post keep their saved values.
                    entity = _ITUserBll.LoadFromId(Id);
                    //修改内容
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    // Only IsUnionMem is taken from the posted form; every other property of formT
                    // is ignored here.
                    entity.IsUnionMem = formT.IsUnionMem;
                    _ITUserBll.SaveOrUpdate(entity);
                }

                // The reply is built from whichever message was chosen above.
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = message };
                return Content(jsonMsg.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsonMsg.ToString());
            }
        }

        /// <summary>
        /// 工会会员个人信息提交保存
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult UnionMemUserSubmitForm(string KeyValue, TUser formT)
        {
            try
            {
                TUser entity = new TUser();
                // The message is chosen by exact comparison with "". An empty string gives 新增成功,
                // while any other value, including null, gives 编辑成功. For example, a null KeyValue
                // returns 编辑成功 even though the branch below then skips the save.
                string message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    Guid Id = Guid.Parse(KeyValue);
                    entity = _ITUserBll.LoadFromId(Id);
                    //修改内容
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    // Only the birth date and the union flag are copied from the form; the rest of
                    // the loaded record is left unchanged.
                    entity.CalendarBirth = formT.CalendarBirth;
                    entity.IsUnionMem = formT.IsUnionMem;
                    _ITUserBll.SaveOrUpdate(entity);
                }

                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = message };
                return Content(jsonMsg.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsonMsg.ToString());
            }
        }

        /// <summary>
        /// 上传头像-功能
        /// </summary>
        /// <param name="userId">人员编号</param>
        /// <returns>操作结果</returns>
        public ActionResult FileUploadPic(string userId)
        {
            try
            {
                //jQueryFileUpload 为文件上传控件
                HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
                // The size limit is 1048576 bytes, which is 1 MB. A 1,048,577-byte file is refused
                // with Code "-2", and a file of exactly 1,048,576 bytes passes. This check runs
                // before userId is examined.
                if (files[0].ContentLength > 1048576)
                {
                    JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-2", Message = "上传的头像图片不能大于1MB" };
                    return Content(jsonMessage.ToString());
                }

                // url doubles as the reply message. When userId is empty no upload happens, and
                // the reply is a success with an empty message.
                string url = "";
                if (!string.IsNullOrEmpty(userId))
                {
                    // An upload with no file name or zero length gets an HTTP 404 result rather
                    // than a JSON reply.
                    if (files != null && !string.IsNullOrEmpty(files[0].FileName) && files[0].ContentLength != 0)
                    {
                        // new Guid throws FormatException for a malformed id; the catch below
                        // turns it into a Code "-2" reply. The GUID's string form names the file,
                        // so each user has exactly one avatar file and a new upload replaces it.
                        Guid userGuid = new Guid(userId);

                        //相对路径
                        string localpath = string.Format("~/Resource/User/Pic/{0}", userGuid.ToString() + ".jpg");
                        //绝对路径
                        string serverpath = Server.MapPath(localpath);

                        //检测目录是否存在，如不存在则创建
                        if (!Directory.Exists("~/Resource/User/Pic"))
                        {
                            // The folder is created on the mapped server path; CreateDirectory
                            // does nothing if the folder already exists.
                            Directory.CreateDirectory(Server.MapPath("~/Resource/User/Pic"));
                        }

                        //保存文件
                        files[0].SaveAs(serverpath);

                        //写入到数据库
                        FileStream PicFiles = new FileStream(serverpath, FileMode.Open);
                        // The buffer is sized to the whole saved file, and the file is read back
                        // from disk. The bytes stored on the record are therefore the same bytes
                        // just written to disk.
                        byte[] pic = new byte[PicFiles.Length];
                        PicFiles.Read(pic, 0, pic.Length);

                        // The record is fetched again by the same id string, so the bytes are
                        // attached to the user named in the request.
                        TUser tuser = _ITUserBll.Get(new Guid(userId));
                        tuser.Pic = pic;

                        //修改人
                        tuser.EditUserId = CurrentUserId;
                        //修改时间
                        tuser.EditDate = DateTime.Now;
                        // The record is saved before the file stream is closed on the next line.
                        _ITUserBll.SaveOrUpdate(tuser);
                        PicFiles.Close();

                        // This text becomes the Message of the success reply.
                        url = "上传成功";
                    }
                    else
                    {
                        // Returning here skips the JSON reply entirely.
                        return HttpNotFound();
                    }
                }

                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = url };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // A failure to save the file, read it back or update the record ends here with
                // Code "-2" and the exception message.
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-2", Message = ex.Message };
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// 删除头像文件-功能
        /// </summary>
        /// <param name="userId">人员编号</param>
        /// <returns>操作结果</returns>
        public ActionResult FileDeletePic(string userId)
        {
            try
            {
                string url = "";
                // An empty userId skips all work and returns success with an empty message.
                if (!string.IsNullOrEmpty(userId))
                {
                    // A malformed userId throws here and is handled by the catch.
                    Guid userGuid = new Guid(userId);
                    //相对路径
                    string localpath = string.Format("~/Resource/User/Pic/{0}", userGuid.ToString() + ".jpg");
                    //绝对路径
                    string serverpath = Server.MapPath(localpath);
                    //删除本地照片
                    if (System.IO.File.Exists(serverpath))
                    {
                        // The delete runs only if the file exists. A user without a file on disk
                        // still has the stored bytes cleared below.
                        System.IO.File.Delete(serverpath);
                    }

                    TUser tuser = _ITUserBll.Get(new Guid(userId));
                    // With Pic set to null, GetFilePic falls back to the default gender image for
                    // this user.
                    tuser.Pic = null;

                    //修改人
                    tuser.EditUserId = CurrentUserId;
                    //修改时间
                    tuser.EditDate = DateTime.Now;
                    // The edit stamp is saved together with the cleared picture.
                    _ITUserBll.SaveOrUpdate(tuser);

                    url = "删除成功";
                }

                // Success when the record was updated, or when there was nothing to do because
                // userId was empty.
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = url };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Failures are reported with Code "-2" and the exception message; note that
                // Success is set to true in this reply.
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "-2", Message = ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

        /// <summary>
        /// 获取人员照片-功能
        /// </summary>
        /// <param name="userId">人员编号</param>
        /// <returns>照片文件</returns>
        public ActionResult GetFilePic(string userId)
        {
            try
            {
                // A malformed userId makes the Guid constructor throw, and the catch returns JSON
                // instead of an image.
                TUser user = _ITUserBll.Get(new Guid(userId));
                if (user != null && user.Pic != null)
                {
                    // The stored bytes are sent with the image/jpg content type, whatever format
                    // they were uploaded in.
                    return File(user.Pic, "image/jpg");
                }
                else
                {
                    string defaultpic = "";
                    // A Gender of "0" selects the woman image. Any other value, a null gender, or
                    // a missing user selects the man image. This matches the statistics below,
                    // where "0" is counted under 女性.
                    if (user != null && user.Gender == "0")
                    {
                        defaultpic = string.Format("/Content/Mobile/Images/function/womanphoto.png");
                    }
                    else
                    {
                        defaultpic = string.Format("/Content/Mobile/Images/function/manphoto.png");
                    }
                    //默认头像
                    string serverpath = Server.MapPath(defaultpic);
                    // The using blocks close both streams once the File result has been created.
                    using (FileStream fileStream = new FileStream(serverpath, FileMode.Open))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The whole default image is copied into memory, so the file stream
                            // can be closed before the response is written.
                            fileStream.CopyTo(ms);//复制流
                            byte[] picfile = ms.ToArray();
                            return File(picfile, "image/jpg");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This reply uses Code "-2" with Success set to true; callers expecting an image
                // receive this JSON text instead.
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "-2", Message = ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 党员搜索
        /// <summary>
        /// 党员搜索
        /// </summary>
        /// <returns></returns>
        public ActionResult PartySearchUserList()
        {
            // Returns the view only; no data is loaded server-side.
            return View();
        }

        /// <summary>
        /// 搜索编辑
        /// </summary>
        /// <returns></returns>
        public ActionResult PartySearchUserEdit()
        {
            return View();
        }

        #endregion

        #region 统计分析
        /// <summary>
        /// 统计分析-党员人数
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisPartyMember()
        {
            // Returns the chart page only; its data comes from the JSON actions below.
            return View();
        }

        /// <summary>
        /// 统计分析-机构代表会人数
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisPartyOrg()
        {
            return View();
        }

        /// <summary>
        /// Chat3x特制Json结构输出
        /// </summary>
        /// <param name="companyId">公司ID</param>
        /// <returns>Json数据</returns>
        public ActionResult AnalysisPartyMemberGender(string companyId)
        {
            int manMember = 0;
            int womanMember = 0;
            // Gender code "1" is counted as 男性 and "0" as 女性, for the given company.
            manMember = _ITUserBll.CountMemberByGender(companyId, "1");
            womanMember = _ITUserBll.CountMemberByGender(companyId, "0");

            List<Tuple<int, string>> sources = new List<Tuple<int, string>>();
            sources.Add(new Tuple<int, string>(manMember, "男性"));
            sources.Add(new Tuple<int, string>(womanMember, "女性"));

            // Each pair is serialized as value/text. For example, counts of 12 and 8 give
            // [{"value":12,"text":"男性"},{"value":8,"text":"女性"}].
            return Content(Newtonsoft.Json.JsonConvert.SerializeObject(sources.Select(i => new { value = i.Item1, text = i.Item2 })));
        }

        /// <summary>
        /// Chat3x特制Json结构输出-党员年龄段
        /// </summary>
        /// <returns>年龄段</returns>
        public ActionResult AnalysisPartyMemberAgeRange()
        {
            // The list stays empty when the login has no company, so the reply is {"data":[]}.
            IList<int> ageRangeCount = new List<int>();
            Guid companyid = CurrentLoginUser.CompanyID;

            if (!companyid.IsEmptyGuid())
            {
                // The organization is read to check its parent; this assumes the lookup returns an
                // entity for the company id.
                TOrganize org = _ITOrganizeBll.FindEntityByGet(companyid);
                Guid parentId = org.ParentId;
                // A company whose ParentId equals the default Guid is passed to the query as an
                // empty string. Every other company is passed by its own id.
                if (parentId.Equals(new Guid()))
                {
                    ageRangeCount = _ITUserBll.GetPartyMemberAgeRange("");
                }
                else
                {
                    ageRangeCount = _ITUserBll.GetPartyMemberAgeRange(companyid.ToString());
                }
            }

            // The counts are wrapped under "data" in the order the user service returns them.
            var json = new { data = ageRangeCount.ToArray() };
            String jsonStr = JsonHelper.ToJson(json);

            return Content(jsonStr);
        }

        /// <summary>
        /// 党员年龄段-结构输出
        /// </summary>
        /// <returns>年龄段</returns>
        public ActionResult AnalysisCompanyMemberAgeRange(string companyID)
        {
            IList<int> ageRangeCount = new List<int>();

            // Unlike the action above, the company comes from the request, and an empty value is
            // passed through as "".
            if (companyID.IsNullOrEmpty())
            {
                ageRangeCount = _ITUserBll.GetPartyMemberAgeRange("");
            }
            else
            {
                ageRangeCount = _ITUserBll.GetPartyMemberAgeRange(companyID);
            }

            var json = new { data = ageRangeCount.ToArray() };
            String jsonStr = JsonHelper.ToJson(json);
            return Content(jsonStr);
        }

        /// <summary>
        /// Chat3x-特色JSON结构数据-发展党员情况
        /// </summary>
        /// <param name="companyID">公司ID</param>
        /// <returns>发展党员数据</returns>
        public ActionResult AnalysisDevelopPartyMember(string companyID)
        {
            int developPartyMember = 0;
            int developReader = 0;
            int developLeader = 0;
            // One JqGridParam is shared by reference across the three searches, so any paging
            // state one call writes is seen by the next. Only the list Count is used.
            JqGridParam jqgridparam = new JqGridParam();
            developPartyMember = _ITUserBll.SearchListByPara(ref jqgridparam, "", "JJFZ", "", companyID).Count;
            developReader = _ITUserBll.SearchListByPara(ref jqgridparam, "", "FZDX", "", companyID).Count;
            // The counts for "JJFZ", "FZDX" and "YBDY" are emitted under the labels 积极分子, 发展对象 and
            // 预备党员, in that order.
            developLeader = _ITUserBll.SearchListByPara(ref jqgridparam, "", "YBDY", "", companyID).Count;

            List<Tuple<int, string>> sources = new List<Tuple<int, string>>();
            sources.Add(new Tuple<int, string>(developPartyMember, "积极分子"));
            sources.Add(new Tuple<int, string>(developReader, "发展对象"));
            sources.Add(new Tuple<int, string>(developLeader, "预备党员"));

            // The output has the same value/text shape as the gender chart, with three entries.
            return Content(Newtonsoft.Json.JsonConvert.SerializeObject(
                sources.Select(
                    i => new 
                    { 
                        value = i.Item1, 
                        text = i.Item2 
                    })
                ));
        }

        /// <summary>
        /// Chat3x-特色JSON结构数据-党员学历
        /// </summary>
        /// <returns>党员学历List</returns>
        public ActionResult AnalysisPartyMemberEdu(string companyID)
        {
            List<Tuple<int, string>> sources = new List<Tuple<int, string>>();
            IList<TDataDictionaryDetail> dicDetails = new List<TDataDictionaryDetail>();
            JqGridParam jqgridparam = new JqGridParam();

            // This is a single-condition query: the dictionary foreign key must equal the fixed id
            // given in pValueDic.
            string[] pNameDic = { TDataDictionaryDetail.PropertyNameDataDictionary_Fk };
            string[] pValueDic = { "c756622e-1482-45db-88a5-fc4770d1a47a" };//学历枚举ID
            string[] pCompareDic = { "=" };
            // The dictionary entries returned here decide how many chart entries there are and in
            // what order.
            dicDetails = _ITDataDictionaryDetailBll.FindListByPropertyHql(pNameDic, pValueDic, pCompareDic, "");

            foreach (var item in dicDetails)
            {
                // Each entry is counted by its Code and labelled with its FullName. For example,
                // three entries give three value/text pairs; no entries give [].
                sources.Add(new Tuple<int, string>(_ITUserBll.CountMemberEduByEduType(companyID, item.Code), item.FullName));
            }

            ActionResult result = Content(Newtonsoft.Json.JsonConvert.SerializeObject(sources.Select(i => new { value = i.Item1, text = i.Item2 })));

            return result;
        }

        /// <summary>
        /// 统计当前用户组织下的指定党员类型的人数
        /// </summary>
        /// <returns>人数</returns>
        public ActionResult CountIDNUser(string isRPCPartyMember, string PartyType, string WorkStatus)
        {
            int count = 0;
            // The current login's IDN is passed as text, together with the three filters exactly
            // as posted.
            count = _ITUserBll.GetIDNUserCount(CurrentLoginUser.IDN.ToString(), isRPCPartyMember, PartyType, WorkStatus);
            // The count is returned under the key PartyMemberNumber.
            var json = new { PartyMemberNumber = count };
            return Content(JsonHelper.ToJson(json));
        }

        /// <summary>
        /// 取所有企业/机关代表会的非代表会党员汇总
        /// </summary>
        /// <returns>非代表会党员数据</returns>
        public ActionResult AnalysisOtherPartyNumberForAll()
        {
            IList<TOrganize> orgs = new List<TOrganize>();
            // The organization list decides how long the three parallel arrays below are.
            orgs = _ITOrganizeBll.FindOrgsByOrganizeType("1", "", "1", "");
            string[] orgNames = new string[orgs.Count];
            string[] orgIds = new string[orgs.Count];
            int[] partyNumber = new int[orgs.Count];

            int totalNumber = 0;//总非代表会党员人数

            // orgNames, orgIds and partyNumber share the index i, so entry i of each describes the
            // same organization.
            for (int i = 0; i < orgs.Count; i++)
            {
                orgNames[i] = orgs[i].OrgName;
                orgIds[i] = orgs[i].TOrganizeOID.ToString();
                partyNumber[i] = this._ITUserBll.GetIDNNonRPCParytyCount(orgIds[i]);
                // totalNumber is the sum of the per-organization counts. For example, counts of 4,
                // 0 and 7 give 11. No organizations give empty arrays and 0.
                totalNumber += partyNumber[i];
            }

            // The variable names become the JSON keys that clients read.
            var json = new
            {
                orgNames,
                orgIds,
                partyNumber,
                totalNumber
            };

            string jsondata = JsonHelper.ToJson(json);

            return Content(jsondata);
        }

        /// <summary>
        /// 取人员和组织的统计信息
        /// </summary>
        /// <returns></returns>
        public ActionResult GetUserAndOrgSummaryData()
        {
            int developPartyMember = 0;
            int developReader = 0;
            int developLeader = 0;

            JqGridParam jqgridparam = new JqGridParam();
            // These three searches run without a company filter, unlike
            // AnalysisDevelopPartyMember.
            developPartyMember = _ITUserBll.SearchListByPara(ref jqgridparam, "", "JJFZ", "", "").Count;
            developReader = _ITUserBll.SearchListByPara(ref jqgridparam, "", "FZDX", "", "").Count;
            developLeader = _ITUserBll.SearchListByPara(ref jqgridparam, "", "YBDY", "", "").Count;

            int oldPartyMemberCount = 0;
            int currentPartyMemberCount = 0;
            int developPartyMemberCount = 0;

            // All three counts use the login's IDN with the flag "1"; only the last filter
            // differs: "" here, then "1", then "2".
            oldPartyMemberCount = _ITUserBll.GetIDNUserCount(CurrentLoginUser.IDN.ToString(), "1", "", "");
            currentPartyMemberCount = _ITUserBll.GetIDNUserCount(CurrentLoginUser.IDN.ToString(), "1", "", "1");
            developPartyMemberCount = _ITUserBll.GetIDNUserCount(CurrentLoginUser.IDN.ToString(), "1", "", "2");

            int orgPartyMemberCount = 0;
            int orgRepresentMemberCount = 0;
            int orgCommitteeCount = 0;

            // The first argument "2" is the same in all three calls; only the second argument
            // changes, from "1" to "3".
            orgPartyMemberCount = _ITOrganizeBll.GetAllOrgByTypeForDdl("2", "1", "").Count;
            orgRepresentMemberCount = _ITOrganizeBll.GetAllOrgByTypeForDdl("2", "2", "").Count;
            orgCommitteeCount = _ITOrganizeBll.GetAllOrgByTypeForDdl("2", "3", "").Count;

            int talentCount = 0;
            int leaderCount = 0;
            int nonRPCCount = 0;

            // The same jqgridparam that the searches above used is reused by reference here.
            talentCount = _IPTalentBll.FindListByKeyWords(ref jqgridparam, "").Count();
            leaderCount = _IPLeaderBll.FindListByKeyWords(ref jqgridparam, "").Count();
            // An empty organization id is passed here, unlike the per-organization calls in
            // AnalysisOtherPartyNumberForAll.
            nonRPCCount = this._ITUserBll.GetIDNNonRPCParytyCount("");

            // The first key has no Count suffix while the others do, and clients depend on these
            // exact names.
            var json = new
            {
                developPartyMember = developPartyMember,
                developReaderCount = developReader,
                developLeaderCount = developLeader,
                oldPartyMemberCount,
                currentPartyMemberCount,
                developPartyMemberCount,
                orgPartyMemberCount,
                orgRepresentMemberCount,
                orgCommitteeCount,
                talentCount,
                leaderCount,
                nonRPCCount

            };

            return Content(JsonHelper.ToJson(json));
        }

        #endregion

        #region 保存签名
        /// <summary>
        /// 保存签名-从绘制页面
        /// </summary>
        /// <param name="uid">用户编号</param>
        /// <param name="data">图片数据</param>
        /// <returns>保存结果</returns>
        [HttpPost]
        public ActionResult UpdSign(string uid, string data)
        {
            //data为一个base64格式图片数据
            //去掉前缀
            string picData = data.Replace("data:image/png;base64,", "");
            //转换成字节数据
            byte[] pic = Convert.FromBase64String(picData);
            //查询当前记录
            TUser CurrentUser = _ITUserBll.Get(new Guid(uid));
            // Replace strips only the PNG data-URL prefix. Any other prefix stays in the text and
            // makes Convert.FromBase64String throw. This action has no try, so such errors are not
            // turned into a JsonMessage.
            CurrentUser.Signature = pic;
            //修改人
            CurrentUser.EditUserId = CurrentUserId;
            // Only Signature and EditUserId are changed before saving.
            _ITUserBll.SaveOrUpdate(CurrentUser);

            JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = "保存成功" };
            return Content(jsonMsg.ToString());
        }
        #endregion

        #region 个人签名检查

        /// <summary>
        /// 个人签名检索
        /// </summary>
        /// <returns>个人签名</returns>
        public ActionResult TestCheckSignImg()
        {
            // Loads one fixed record by a literal GUID, stamps text onto its signature PNG, and
            // writes the result for inspection.
            TUser CurrentUser = new TUser();
            CurrentUser = _ITUserBll.FindEntityByGet(Guid.Parse("0007eb08-0000-0000-0000-00007421ad45"));
            // AddTextOnPng receives the record's id as text together with the stored signature
            // bytes.
            byte[] bytfile = CheckSignImg.AddTextOnPng(CurrentUser.TUserOID.ToString(), CurrentUser.Signature);

            string serverpath = Server.MapPath("~/Resource/test.png");
            // The file is written only when test.png does not exist yet, so later calls leave an
            // existing test image unchanged.
            if (!System.IO.File.Exists(serverpath))
            {
                FileStream fs = System.IO.File.Create(serverpath);
                BinaryWriter w = new BinaryWriter(fs);
                // All bytes returned by AddTextOnPng are written in one call.
                w.Write(bytfile, 0, bytfile.Length);
                fs.Close();
                w.Close();
            }

            // The reply is always an empty body; the result is visible only in the written file.
            return Content("");
        }

        #endregion

        #region
        /// <summary>
        /// 给指定的UserList，取id，分页话
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        public ActionResult GetSelectedUsersForInitial(JqGridParam jqgridparam, string Users, string UserName)
        {
            // The timer feeds the costtime value in the reply.
            var watch = CommonHelper.TimerStart();
            IList<TUser> tusers = new List<TUser>();
            IList<string> users = new List<string>();
            if (!Users.IsNullOrEmpty())
            {
                // Users is a comma-separated id list; for example, "a,b" gives two lookups. An
                // empty value leaves the list empty and the reply has no rows.
                users = Users.Split(',');
            }
            for (int i = 0; i < users.Count; i++)
            {
                // Each id is parsed and looked up one by one, in list order. A malformed id
                // throws, and this action has no catch.
                tusers.Add(_ITUserBll.FindEntityByGet(Guid.Parse(users[i])));
            }
            if (!string.IsNullOrEmpty(UserName))
            {
                // The name filter is an exact match applied after every record has been loaded.
                tusers = tusers.Where(i => i.UserName == UserName).ToList() ;
            }
            // Each row carries only the id and the name.
            var items = tusers.Select(entity => new
                { entity.TUserOID, entity.UserName });
            // total, page and records are copied unchanged from the incoming jqgridparam; the rows
            // themselves are not paged here.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = items
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion

        #region 我的信息

        /// <summary>
        /// 我的信息-表单提交
        /// </summary>
        /// <returns>操作结果</returns>
        [HttpPost]
        public ActionResult SubmitFormMySelfInfo()
        {
            try
            {
                //获取选中的用户编号
                string userId = Request.Form["userId"];
                Guid userGuid = Guid.Parse(userId);
                // Only the logged-in user may change this record; any other id is refused with
                // Code "-1" before anything is loaded.
                if (userGuid != CurrentUserId)
                {
                    JsonMessage denyMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：只能修改本人信息" };
                    return Content(denyMsg.ToString());
                }
                TUser user = _ITUserBll.LoadFromId(userGuid);
                // Every field listed below is overwritten from the form. A field missing from the
                // form becomes null.
                user.Gender = Request.Form["gender"];
                user.Peoples = Request.Form["peoples"];
                user.NativePlace = Request.Form["nativePlace"];
                // DateTime.Parse throws on an empty or missing date, and the catch then reports a
                // failure with nothing saved. The same applies to the two work dates below.
                user.CalendarBirth = DateTime.Parse(Request.Form["calendarBirth"]);
                user.IdentificationNo = Request.Form["identificationNo"];
                user.GraduateSchool = Request.Form["graduateSchool"];
                user.EduBackground = Request.Form["eduBackground"];
                user.Major = Request.Form["major"];
                user.Telephone = Request.Form["telephone"];
                user.Address = Request.Form["address"];
                user.JoinWorkTime = DateTime.Parse(Request.Form["joinWorkTime"]);
                user.JoinCompanyTime = DateTime.Parse(Request.Form["joinCompanyTime"]);
                user.WorkTitle = Request.Form["workTitle"];
                _ITUserBll.SaveOrUpdate(user);

                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = "保存成功" };
                return Content(jsonMsg.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsonMsg.ToString());
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 自定义写列文本方法
        /// </summary>
        /// <param name="entity">业务实体</param>
        /// <returns>自定义文本</returns>
        private dynamic CustomWriteCol(TUser entity)
        {
            //创建人
            string createUserName = "";
            // The creator and editor names are looked up only for non-empty ids, so rows without
            // them show "".
            if (entity.CreateUserId != Guid.Empty)
            {
                TUser createUser = _ITUserBll.FindEntityByGet(entity.CreateUserId);
                createUserName = createUser.UserName;
            }
            //编辑人
            string editUserName = "";
            if (entity.EditUserId != Guid.Empty)
            {
                TUser editUser = _ITUserBll.FindEntityByGet(entity.EditUserId);
                editUserName = editUser.UserName;
            }
            Guid TUserOID = entity.TUserOID;
            string UserName = entity.UserName;
            string UserCode = entity.UserCode;
            string DomainName = entity.DomainName;
            string Account = entity.Account;
            string Password = entity.Password;
            Guid PartyBranch_FK = entity.PartyBranch_FK;
            string PartyBranchName = entity.PartyBranchName;
            string FinancialNo = entity.FinancialNo;
            Guid DeptID = entity.DeptID;
            string DeptName = entity.DeptName;
            string Specialism = entity.Specialism;
            //高级字段--begin
            string IdentificationNo = entity.IdentificationNo;
            string Gender = entity.Gender;
            string Peoples = entity.Peoples;
            string NativePlace = entity.NativePlace;
            // Nullable dates are formatted as "yyyy-MM-dd HH:mm:ss" with the invariant culture, so
            // the text does not depend on the server locale. A null date becomes "".
            string CalendarBirth = entity.CalendarBirth.HasValue ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "";
            string GraduateSchool = entity.GraduateSchool;
            string EduBackground = entity.EduBackground;
            string Major = entity.Major;
            string PoliticalStatus = entity.PoliticalStatus;
            //高级字段---end

            string JoinPartyTime = entity.JoinPartyTime.HasValue
                                       ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                                                                              DateTimeFormatInfo.InvariantInfo)
                                       : "";
            string FormalPartyMemberTime = entity.FormalPartyMemberTime.HasValue
                                       ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                                                                              DateTimeFormatInfo.InvariantInfo)
                                       : "";
            string JoinWorkTime = entity.JoinWorkTime.HasValue
                                      ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                                                                             DateTimeFormatInfo.InvariantInfo)
                                      : "";
            string JoinCompanyTime = entity.JoinCompanyTime.HasValue
                                         ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                                                                                DateTimeFormatInfo.InvariantInfo)
                                         : "";
            string PeopleType = entity.PeopleType;
            string WorkTitle = entity.WorkTitle;
            string WorkStatus = entity.WorkStatus;
            // Codes are turned into display names using the TUserWorkTitle and TUserWorkingStatus
            // dictionaries. A null code skips the lookup and gives "".
            string WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle);
            string WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus);
            string Telephone = entity.Telephone;
            string Phone = entity.Phone;
            string Address = entity.Address;
            string Post = entity.Post;
            byte[] Pic = entity.Pic;
            //高级字段--begin

            string PartyType = entity.PartyType;
            bool? IsRPCPartyMem = entity.IsRPCPartyMem;
            string PartyStage = entity.PartyStage;
            bool? IsYouthLeague = entity.IsYouthLeague;
            bool? IsUnionMem = entity.IsUnionMem;
            bool? IsYouthCommandos = entity.IsYouthCommandos;
            bool? IsReserve = entity.IsReserve;
            //高级字段---end

            Guid Sys_CreaterId = entity.Sys_CreaterId;
            string Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                                                                                DateTimeFormatInfo.InvariantInfo) : "";
            bool? TUser_Flag = entity.TUser_Flag;
            bool? TUser_ActiveFlag = entity.TUser_ActiveFlag;
            Guid CompanyID = entity.CompanyID;
            // The company name needs an extra organization lookup; an empty CompanyID gives "".
            string CompanyName = entity.CompanyID != Guid.Empty ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : "";
            // For a nullable DateTime, the comparison with null is the same check as HasValue.
            string EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            string CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            Guid CreateUserId = entity.CreateUserId;
            Guid EditUserId = entity.EditUserId;
            string EditContent = entity.EditContent;
            bool? IsTemp = entity.IsTemp;
            bool? IsChecked = entity.IsChecked;
            bool? IsValid = entity.IsValid;
            int? OrderNo = entity.OrderNo;
            bool? DelFlag = entity.DelFlag;
            bool? IsFlowEnd = entity.IsFlowEnd;
            // The property names become the column keys of the row object, so renaming any of them
            // changes what the client receives.
            return new
            {
                CreateUserName = createUserName,
                EditUserName = editUserName,
                TUserOID = TUserOID,
                UserName = UserName,
                UserCode = UserCode,
                DomainName = DomainName,
                Account = Account,
                Password = Password,
                PartyBranch_FK = PartyBranch_FK,
                PartyBranchName = PartyBranchName,
                FinancialNo = FinancialNo,
                DeptID = DeptID,
                DeptName = DeptName,
                Specialism = Specialism,
                IdentificationNo = IdentificationNo,
                Gender = Gender,
                Peoples = Peoples,
                NativePlace = NativePlace,
                CalendarBirth = CalendarBirth,
                GraduateSchool = GraduateSchool,
                EduBackground = EduBackground,
                Major = Major,
                PoliticalStatus = PoliticalStatus,
                JoinPartyTime = JoinPartyTime,
                FormalPartyMemberTime = FormalPartyMemberTime,
                JoinWorkTime = JoinWorkTime,
                JoinCompanyTime = JoinCompanyTime,
                PeopleType = PeopleType,
                WorkTitle = WorkTitle,
                WorkStatus = WorkStatus,
                WorkTitleName = WorkTitleName,
                WorkStatusName = WorkStatusName,
                Telephone = Telephone,
                Phone = Phone,
                Address = Address,
                Post = Post,
                Pic = Pic,
                PartyType = PartyType,
                IsRPCPartyMem = IsRPCPartyMem,
                PartyStage = PartyStage,
                IsYouthLeague = IsYouthLeague,
                IsUnionMem = IsUnionMem,
                IsYouthCommandos = IsYouthCommandos,
                IsReserve = IsReserve,
                Sys_CreaterId = Sys_CreaterId,
                Sys_CreateTime = Sys_CreateTime,
                TUser_Flag = TUser_Flag,
                TUser_ActiveFlag = TUser_ActiveFlag,
                CompanyID = CompanyID,
                CompanyName = CompanyName,
                EditDate = EditDate,
                CreateTime = CreateTime,
                CreateUserId = CreateUserId,
                EditUserId = EditUserId,
                EditContent = EditContent,
                IsTemp = IsTemp,
                IsChecked = IsChecked,
                IsValid = IsValid,
                OrderNo = OrderNo,
                DelFlag = DelFlag,
                IsFlowEnd = IsFlowEnd
            };
        }

        #endregion
    }

}
