/*
 * Serves JSON for a web grid and forms that list, rank, load, save and delete PPropaganda records,
 * scoped to the company of the logged-in user. The grid actions query the PPropaganda service,
 * swap the creator id for a user name, format dates as invariant strings and wrap the rows with
 * jqGrid paging fields and a timer reading. Two statistics actions build rankings instead:
 * per-author counts from raw DataSet columns, and per-department sums of RealScore. SubmitForm and
 * EntityJson share one lifecycle: EntityJson fills defaults for a blank form, SubmitForm creates
 * or updates from the posted entity, and Delete removes records by a comma-separated id list.
 */
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using ZalraRen.Data;
using System.Web;


namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// MVC controller with no state of its own beyond the two service properties; CurrentLoginUser,
    /// CurrentUserId and _ITUserBll come from PublicController and are read on every request.
    /// </summary>
    public class PPropagandaController : PublicController
    {
        #region 依赖注入接口
        /// <summary>
        /// Set from outside through the public setter rather than a constructor; every action below
        /// calls it, so it must be assigned before any request runs.
        /// </summary>
        public IPPropagandaBll _IPPropagandaBll { get; set; }
        /// <summary>
        /// Used only to look up department names on save and to list the departments ranked in
        /// ListDeptRanking.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        #endregion

        #region 获取数据        
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="jqgridparam">列表参数</param>
        /// <param name="keywords">关键字查询</param>
        /// <returns>返回列表Json</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string DeptID,string StartTime, string EndTime)
        {
            // Timing starts here so costtime covers the query and the per-row user lookups done
            // while the JSON is built.
            Stopwatch watch = CommonHelper.TimerStart();
            IList<PPropaganda> list = new List<PPropaganda>();
            // The five fields pair by position with searchValue and expressionType; SubmitTime
            // appears twice so StartTime gives the lower bound (">") and EndTime the upper bound
            // ("<"), both exclusive.
            string[] _filterFields = { PPropaganda.PropertyNameCompanyID, PPropaganda.PropertyNameTitle, PPropaganda.PropertyNameDeptID, PPropaganda.PropertyNameSubmitTime, PPropaganda.PropertyNameSubmitTime };
            // CompanyID always comes from the logged-in user, not the request, so the list never
            // spans companies whatever the client sends.
            var searchValue = new string[] { CurrentLoginUser.CompanyID.ToString(), keywords, DeptID, StartTime, EndTime };
            var expressionType = new string[] { "=", " like ", "=", ">", "<" };
            // jqgridparam is not passed to the query, so total, page and records in the response
            // are echoed back exactly as the client sent them.
            list = _IPPropagandaBll.FindListByPropertyHql(_filterFields, searchValue, expressionType, "SubmitTime DESC");
            // The Select is lazy: the user lookup for Sys_Creater runs once per row while ToJson
            // enumerates, and an empty Guid yields "" without a lookup.
            var result = list.Select(entity => new
            {
                Sys_Creater = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PPropagandaOID = entity.PPropagandaOID,
                Author = entity.Author,
                AuthorID = entity.AuthorID,
                DeptName = entity.DeptName,
                DeptID = entity.DeptID,
                SubmitTime = !entity.SubmitTime.HasValue ? "" : entity.SubmitTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                Title = entity.Title,
                IsInnerPublic = entity.IsInnerPublic,
                IsOutterPublic = entity.IsOutterPublic,
                Publication = entity.Publication,
                CompanyID = entity.CompanyID,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater2 = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5,
            });
            // Shape expected by the jqGrid client: paging fields, elapsed time and rows.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = result,
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 作者统计
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <returns></returns>
        public ActionResult ListAuthorStatistic(JqGridParam jqgridparam, string DeptID, string StartTime, string EndTime)
        {
            // Builds an author leaderboard: distinct authors first, then one count query per
            // author, so the number of database calls grows with the author count.
            Stopwatch watch = CommonHelper.TimerStart();
            IList< string > Author = new List<string>();
            // The author list is filtered by department and company only; the StartTime/EndTime
            // window is applied later, per author.
            DataSet ds = _IPPropagandaBll.FindDistinctAuthorList(DeptID, CurrentLoginUser.CompanyID.ToString());

            if(ds.Tables.Count>0 )
            {
                // Only the first table is read, and only its first column, which holds the author
                // name passed to the count query below.
                foreach (DataRow item in ds.Tables[0].Rows)
                {
                    Author.Add(item[0].ToString()); //取个人的名字
                }
            }
            IList<AuthorAndNumber> AAN = new List<AuthorAndNumber>();
            foreach (string a in Author)
            {

                DataSet dset = new DataSet();
                // Each call must return at least one row in its first table; an author with no
                // matching row would make Rows[0] throw before any response is written.
                dset = _IPPropagandaBll.FindAuthorAndNumber(StartTime, EndTime, a);//查找个人的被采用数目
                // Columns are read by position: 0 is the count, 1 the author id, 2 the name, 3 the
                // department name, 4 the department id. A row of (7, id, "Li", "Office", deptId)
                // becomes number 7 for "Li".
                AAN.Add(new AuthorAndNumber
                {
                    AuthorID = dset.Tables[0].Rows[0][1].ToString(),
                    Author = dset.Tables[0].Rows[0][2].ToString(),
                    number = Convert.ToInt32(dset.Tables[0].Rows[0][0]),
                    DeptID = dset.Tables[0].Rows[0][4].ToString(),
                    DeptName = dset.Tables[0].Rows[0][3].ToString()
                });
            }
            // Highest count first; authors with equal counts keep the order in which the author
            // list returned them, since OrderByDescending is stable.
            AAN = AAN.OrderByDescending(a => a.number).ToList();
            var result = AAN.Select(entity => new
            {
                Author=entity.Author,
                AuthorID = entity.AuthorID,
                DeptName = entity.DeptName,
                DeptID = entity.DeptID,
                number=entity.number  
            });
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = result,
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 部门排名
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <returns></returns>
        public ActionResult ListDeptRanking(JqGridParam jqgridparam,string StartTime, string EndTime)
        {
            // Ranks departments by the sum of RealScore over records submitted in the window and
            // returns both grid rows and parallel chart arrays.
            Stopwatch watch = CommonHelper.TimerStart();
            IList<TOrganize> list = new List<TOrganize>();
            // Departments are organizations of the current company with OrganizeType "1" and
            // OrganizeLevel "2", matched as strings against the three fields in order.
            string[] Field = { TOrganize.PropertyNameCompanyID, TOrganize.PropertyNameOrganizeType, TOrganize.PropertyNameOrganizeLevel };
            var Value = new string[] { CurrentLoginUser.CompanyID.ToString(), "1", "2" };
            var Type = new string[] { "=", " = ", "=" };
            list = _ITOrganizeBll.FindListByPropertyHql(Field, Value, Type, "");
            //查找二级部门 指机构类型为部门的一级部门
            IList<AuthorAndNumber> dept = new List<AuthorAndNumber>();
            foreach (TOrganize item in list)//部门循环
            {
                IList<PPropaganda> PP = new List<PPropaganda>();
                // Per department, records are matched by DeptID only plus the exclusive time
                // window; no company filter is added here because the department ids already come
                // from the current company.
                string[] _filterFields = { PPropaganda.PropertyNameDeptID, PPropaganda.PropertyNameSubmitTime, PPropaganda.PropertyNameSubmitTime };
                var searchValue = new string[] { item.TOrganizeOID.ToString(), StartTime, EndTime};
                var expressionType = new string[] { "=", ">", "<" };
                PP = _IPPropagandaBll.FindListByPropertyHql(_filterFields, searchValue, expressionType, "");
                double integral = 0;//部门积分
                // Records without RealScore are skipped rather than counted as zero; scores 3.5,
                // null and 2 give an integral of 5.5. A department with no records still appears
                // with 0.
                foreach (PPropaganda c in PP)//一个部门采编分值之和
                {
                    if (c.RealScore.HasValue)
                    {
                        integral += Convert.ToDouble(c.RealScore);
                    }
                }
                // AuthorAndNumber is reused as a container; only DeptName and integral are filled
                // for this ranking.
                dept.Add(new AuthorAndNumber
                {
                    DeptName = item.OrgName,
                    integral = integral,
                });//集成为一个部门对象
            }
            // Grid rows use this descending order, highest score first.
            dept = dept.OrderByDescending(a => a.integral).ToList();
            var Name = new string[dept.Count];
            var Integral = new double[dept.Count];
            for (int i = 0; i < dept.Count; i++)
            {
                Name[i] = dept[i].DeptName;
                Integral[i] = dept[i].integral;
            }
            // Names and Integrals are reversed after being copied, so they run lowest to highest:
            // with A at 10 and B at 4, rows are [A, B] while Names is [B, A] and Integrals [4,
            // 10]. The two arrays stay aligned because both are reversed.
            Name = Name.Reverse().ToArray();
            Integral = Integral.Reverse().ToArray();
            var result = dept.Select(entity => new
            {
                DeptName = entity.DeptName,
                Integral = entity.integral
            });
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = result,
                Names = Name,
                Integrals = Integral
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 获取数据(我撰写的且未提交流程部分)
        /// </summary>
        /// <param name="jqgridparam">列表参数</param>
        /// <param name="keywords">关键字查询</param>
        /// <returns>返回列表Json</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pPropagandaOID)
        {
            // Unlike ListJsonForGrid, the filtering and paging happen inside FindSelfUnstartInfo,
            // which takes jqgridparam by ref, so the paging values it sets there are the ones
            // written into the response.
            Stopwatch watch = CommonHelper.TimerStart();
            IList<PPropaganda> list = new List<PPropaganda>();
            list = _IPPropagandaBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Same row projection as ListJsonForGrid, including one user lookup per row with a
            // non-empty creator.
            var result = list.Select(entity => new
            {
                Sys_Creater = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PPropagandaOID = entity.PPropagandaOID,
                Author = entity.Author,
                AuthorID = entity.AuthorID,
                DeptName = entity.DeptName,
                DeptID = entity.DeptID,
                SubmitTime = !entity.SubmitTime.HasValue ? "" : entity.SubmitTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                Title = entity.Title,
                IsInnerPublic = entity.IsInnerPublic,
                IsOutterPublic = entity.IsOutterPublic,
                Publication = entity.Publication,
                CompanyID = entity.CompanyID,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater2 = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5,
            });
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = result
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion

        #region 获取单条数据
        /// <summary>
        /// 赋值对象属性
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private dynamic ost(PPropaganda entity)
        {
            // Builds the same projection used by the grid actions for a single entity; the result
            // is typed dynamic, so callers get no compile-time check of the member names.
            return new
            {
                Sys_Creater = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,

                PPropagandaOID = entity.PPropagandaOID,

                Author = entity.Author,

                AuthorID = entity.AuthorID,

                DeptName = entity.DeptName,

                DeptID = entity.DeptID,

                SubmitTime = !entity.SubmitTime.HasValue ? "" : entity.SubmitTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),

                Title = entity.Title,

                IsInnerPublic = entity.IsInnerPublic,

                IsOutterPublic = entity.IsOutterPublic,

                Publication = entity.Publication,

                CompanyID = entity.CompanyID,

                Score = entity.Score,

                RealScore = entity.RealScore,

                Status = entity.Status,

                IDN = entity.IDN,

                StartFlowFlag = entity.StartFlowFlag,

                IsFlowEnd = entity.IsFlowEnd,

                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),

                Sys_Creater2 = entity.Sys_Creater,

                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),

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

                Backup5 = entity.Backup5,
            };
        }
        /// <summary>
        /// 获取List表单数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PPropagandaOID)
        {
            // Feeds a dropdown: id and value are the record id and author, repeated under their
            // own property names for clients that read either.
            IList<PPropaganda> list = new List<PPropaganda>();
            // A non-empty PPropagandaOID narrows the result to that id; otherwise the keyword
            // search with grid paging is used.
            if (PPropagandaOID != null && PPropagandaOID != "")
                list = _IPPropagandaBll.FindListById(PPropagandaOID);
            else
                list = _IPPropagandaBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var json = list.Select(entity => new
            {
                id = entity.PPropagandaOID,

                value = entity.Author,

                PPropagandaOID = entity.PPropagandaOID,

                Author = entity.Author
            });
            // Only the bare array is returned, with no paging wrapper, unlike the grid actions.
            return Content(JsonHelper.ToJson(json));
        }
        /// <summary>
        /// 获取单条数据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            //初始化参数
            PPropaganda datajson = null;
            //查询对象
            if (!String.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws on a malformed key; nothing here catches it, so the request
                // fails instead of returning JSON.
                datajson = _IPPropagandaBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty key means a new form: every field falls back to the defaults below.
                datajson = new PPropaganda();
            }
            //赋值属性

            var temp_Sys_Creater = datajson.Sys_Creater; //创建人,作用：转ID为名称；
            // Creator id is replaced by the user name for display; the raw id is still sent as
            // Sys_Creater2.
            var temp_Sys_Creater_Result = (temp_Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(datajson.Sys_Creater).UserName);

            // Defaults for a blank form: a freshly generated id, empty strings, true for each
            // nullable flag, 0 for scores and order, the current user's IDN, and the current time
            // for missing dates. Stored dates use the invariant "yyyy-MM-dd HH:mm:ss" format,
            // while the DateTime.Now fallback uses the server's culture format.
            var jsonResult = new
            {
                Sys_Creater = temp_Sys_Creater_Result,

                PPropagandaOID = (datajson.PPropagandaOID == default(Guid) ? Guid.NewGuid() : datajson.PPropagandaOID),


                Author = datajson.Author == null ? "" : datajson.Author,


                AuthorID = (datajson.AuthorID == default(Guid) ? default(Guid) : datajson.AuthorID),


                DeptName = datajson.DeptName == null ? "" : datajson.DeptName,


                DeptID = (datajson.DeptID == default(Guid) ? default(Guid) : datajson.DeptID),


                SubmitTime = datajson.SubmitTime.HasValue ? datajson.SubmitTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),


                Title = datajson.Title == null ? "" : datajson.Title,


                IsInnerPublic = !datajson.IsInnerPublic.HasValue ? true : datajson.IsInnerPublic,


                IsOutterPublic = !datajson.IsOutterPublic.HasValue ? true : datajson.IsOutterPublic,


                Publication = datajson.Publication == null ? "" : datajson.Publication,


                CompanyID = (datajson.CompanyID == default(Guid) ? default(Guid) : datajson.CompanyID),


                Score = !datajson.Score.HasValue ? 0 : datajson.Score,


                RealScore = !datajson.RealScore.HasValue ? 0 : datajson.RealScore,


                Status = datajson.Status == null ? "" : datajson.Status,


                IDN = !datajson.IDN.HasValue ? CurrentLoginUser.IDN : datajson.IDN,


                StartFlowFlag = !datajson.StartFlowFlag.HasValue ? true : datajson.StartFlowFlag,


                IsFlowEnd = !datajson.IsFlowEnd.HasValue ? true : datajson.IsFlowEnd,


                Sys_CreateTime = datajson.Sys_CreateTime.HasValue ? datajson.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),


                Sys_Creater2 = (datajson.Sys_Creater == default(Guid) ? default(Guid) : datajson.Sys_Creater),


                EditDate = datajson.EditDate.HasValue ? datajson.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),


                EditUserId = (datajson.EditUserId == default(Guid) ? default(Guid) : datajson.EditUserId),


                IsTemp = !datajson.IsTemp.HasValue ? true : datajson.IsTemp,


                IsChecked = !datajson.IsChecked.HasValue ? true : datajson.IsChecked,


                IsValid = !datajson.IsValid.HasValue ? true : datajson.IsValid,


                DelFlag = !datajson.DelFlag.HasValue ? true : datajson.DelFlag,


                OrderNo = !datajson.OrderNo.HasValue ? 0 : datajson.OrderNo,


                Backup1 = datajson.Backup1 == null ? "" : datajson.Backup1,


                Backup2 = datajson.Backup2 == null ? "" : datajson.Backup2,


                Backup3 = datajson.Backup3 == null ? "" : datajson.Backup3,


                Backup4 = datajson.Backup4 == null ? "" : datajson.Backup4,


                Backup5 = datajson.Backup5 == null ? "" : datajson.Backup5,
            };
            // Serialized by the shared JsonHelper so the client parses it the same way as the grid
            // responses.
            string strJson = JsonHelper.ToJson(jsonResult).ToString();
            return Content(strJson);
        }
        #endregion

        #region 提交数据
        /// <summary>
        /// 保存添加、修改表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PPropaganda formT)
        {
            // Any exception during load, lookup or save is returned as a failure message with Code
            // "-1" instead of an error page.
            try
            {
                //初始化参数
                PPropaganda datajson = new PPropaganda();
                //提示信息
                string strMsg = (KeyValue == "" ? "新增成功。" : "编辑成功。");
                // With a key, the stored record is loaded and updated in place; without one, a new
                // entity gets a new id and the creation fields further down.
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    datajson = _IPPropagandaBll.LoadFromId(Guid.Parse(KeyValue));

                }
                else
                {
                    datajson.PPropagandaOID = Guid.NewGuid();


                }


                //给对象赋值
                datajson.AuthorID = formT.AuthorID;
                // Author and DeptName are derived from the posted ids rather than taken from the
                // form, so the stored names always match the ids; an empty Guid yields "".
                datajson.Author = (formT.AuthorID.IsEmptyGuid() ? "" : _ITUserBll.FindEntityByGet(formT.AuthorID).UserName);

                datajson.DeptName = (formT.DeptID.IsEmptyGuid() ? "" : _ITOrganizeBll.FindEntityByGet(formT.DeptID).OrgName);

                datajson.DeptID = formT.DeptID;


                datajson.SubmitTime = formT.SubmitTime;


                datajson.Title = formT.Title;


                datajson.IsInnerPublic = formT.IsInnerPublic;


                datajson.IsOutterPublic = formT.IsOutterPublic;


                datajson.Publication = formT.Publication;


                // CompanyID and IDN always come from the logged-in user, so saving cannot move a
                // record to another company or post code.
                datajson.CompanyID = CurrentLoginUser.CompanyID; //所属公司


                datajson.Score = formT.Score;


                datajson.RealScore = formT.RealScore;


                datajson.Status = formT.Status;


                datajson.IDN = CurrentLoginUser.IDN; //岗位综合码


                // Creation-only fields: the workflow flags start false and the creator and
                // creation time are stamped once; edits keep the loaded values.
                if (String.IsNullOrEmpty(KeyValue))
                {
                datajson.StartFlowFlag = false;


                datajson.IsFlowEnd = false;


                datajson.Sys_CreateTime = DateTime.Now;


                datajson.Sys_Creater = CurrentUserId;
                }


                datajson.Backup1 = formT.Backup1;


                datajson.Backup2 = formT.Backup2;


                datajson.Backup3 = formT.Backup3;


                datajson.Backup4 = formT.Backup4;


                datajson.Backup5 = formT.Backup5;
                //保存对象

                _IPPropagandaBll.SaveOrUpdate(datajson);
                //返回Json信息
                JsonMessage _jm = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                // Success reply with Code "1" and the add or edit message chosen above.
                return Content(_jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage _jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(_jm.ToString());
            }
        }
        #endregion


        #region 删除方法



        /// <summary>
        /// 执行删除
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Failures, including a malformed id in the list, are reported as a "-1" message; ids
            // earlier in the list have already been passed to Delete by then.
            try
            {
                Boolean flag = true;
                string ErrorMsg = "删除失败。";
                // Ids are comma-separated with no trimming, so each piece must be exactly a Guid
                // string for Guid.Parse.
                string[] id = KeyValues.Split(','); //id集合
                foreach (string item in id)
                {
                    ErrorMsg = "有被引用的地方，不能删除。";
                }
                if (flag == true)
                {
                    foreach (string item in id)
                    {
                        // Deleted one at a time in list order through the service.
                        _IPPropagandaBll.Delete(Guid.Parse(item));
                    }
                    ErrorMsg = "删除成功。";
                }
                // The reply carries the message left in ErrorMsg by the steps above.
                JsonMessage _jm = new JsonMessage { Success = true, Code = "1", Message = ErrorMsg };
                return Content(_jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage _jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(_jm.ToString());
            }
        }
        #endregion
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryList()
        {
            // Returns the default view for this action; data comes from the JSON actions above.
            return View();
        }
        /// <summary>
        /// View for the department ranking, whose data comes from ListDeptRanking.
        /// </summary>
        public ActionResult DeptRankingList()
        {
            return View();
        }
    }
}
