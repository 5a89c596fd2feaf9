/*
 * Backs a party-platform controller that draws handwritten signature images and pushes local news
 * articles to a portal website over HTTP. Publishing takes two steps. PutInPSyncWebSiteArticleTemp
 * copies chosen PNews rows into a staging table. SyncWebSiteArticle then posts each staged row not
 * yet passed to the portal's SyncWebSite endpoint and marks accepted rows as passed.
 * GetArticleCategoryID fetches the portal's category list, turns it into a three-level tree
 * through GetLocalTypeList, and returns tree JSON; the article actions catch exceptions and return
 * them as a code 0 message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelraroCloudPlus.Utility;
using WelraroCloudPlus.Utility.Verify;
using ZalraRen.Areas.PartyPlatform.Models;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Gets CurrentLoginUser and CurrentUserId from PublicController. The Bll properties have
    /// public setters and are used without null checks, so they must be assigned before an action
    /// that needs them runs.
    /// </summary>
    public class PCommonController : PublicController
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }

        /// <summary>
        /// 实例化
        /// </summary>
        public ITUserBll _TUserBll { get; set; }
        /// <summary>
        /// 实例化
        /// </summary>
        public IPSyncWebSiteArticleTempBll _IPSyncWebSiteArticleTempBll { get; set; }
        /// <summary>
        /// 实例化
        /// </summary>
        public IPNewsBll _IPNewsBll { get; set; }
        /// <summary>
        /// 同步网站接口地址
        /// </summary>
        string _sync = ConfigurationManager.AppSettings["DjWebHost"];
        /// <summary>
        /// 门户网站图片路径
        /// </summary>
        string _djWebFilePath = ConfigurationManager.AppSettings["DjWebFilePath"];
        /// <summary>
        ///同步
        /// </summary>
        /// <returns>返回页面视图</returns>
        public ActionResult Index()
        {
            return View();
        }


        //验证手写签名
        public ActionResult ValidateSign(string EntityId, string DomainName, string KeyWords)
        {
            // Always answers Valid; none of the three parameters is read.
            var status = "Valid";
            return Json(new
            {
                data = status
            }
             , JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Answers Found when an opinion exists and its image is written, NotFound when no opinion
        /// matches, or the image helper's own reply when that reply is not ok.
        /// </summary>
        public ActionResult ShowSignImg(string EntityId, string DomainName, string ActDefId)
        {
            var status = "Found";
            IList<TEntityWorkItemOpinion> Opinionlist = null;
            // Finds opinions whose entity, domain name and activity definition all equal the
            // arguments.
            Opinionlist = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(new string[] { TEntityWorkItemOpinion.PropertyNameEntity, TEntityWorkItemOpinion.PropertyNameDomainName, TEntityWorkItemOpinion.PropertyNameActDefId }, new string[] { EntityId, DomainName, ActDefId }, new string[] { " = ", " = ", " = " }, "");
            if (Opinionlist.Count > 0)
            {
                // Only the first match is drawn; any other opinion with the same three values is
                // ignored.
                TEntityWorkItemOpinion opinion = Opinionlist[0];
                // The file name joins the opinion's domain name and ActDefId with an underscore,
                // so domain a and activity b give SignImg/a_b.png, and a later call for the same
                // pair writes to the same file.
                var signPath = "../../Content/images/SignImg/" + opinion.DomainName + "_" + ActDefId + ".png";

                // The relative path is URL-decoded and then mapped to a physical path before the
                // helper writes the characteristic value and signature onto the PNG there.
                var ret = CheckSignImg.AddTextOnPngAndSave(opinion.CharacteristicValue, opinion.Signature, Server.MapPath(Server.UrlDecode(signPath)));

                // The reply is compared case-insensitively, so OK and ok both keep Found; anything
                // else replaces it as the status text.
                if (ret.ToLower() != "ok")
                {
                    status = ret;
                }
            }
            else
            {
                status = "NotFound";
            }
            return Json(new
            {
                data = status
            }
           , JsonRequestBehavior.AllowGet);
        }

        #region 门户文章

        /// <summary>
        /// 获取门户文章栏目
        /// </summary>
        /// <returns></returns>
        public ActionResult GetArticleCategoryID()
        {
            try
            {
                JArray objArr = new JArray();
                using (HttpClient client = new HttpClient())
                {
                    // _sync is joined directly to the endpoint name, so the configured host must
                    // already end with a path separator; .Result holds the request until the
                    // portal answers.
                    using (HttpResponseMessage response = client.GetAsync(_sync + "GetArticleType?companyId=" + CurrentLoginUser.CompanyID.ToString()).Result)
                    {
                        string rel = response.Content.ReadAsStringAsync().Result;
                        // An empty body leaves objArr as an empty array, which leads to the
                        // empty-content branch below.
                        if (!string.IsNullOrEmpty(rel))
                            objArr = JArray.Parse(rel);
                    }
                }
                // Nothing is ever appended to the builder, so the empty branch returns an empty
                // string rather than JSON.
                var builder = new StringBuilder();
                if (objArr != null && objArr.Count > 0)
                {
                    try
                    {
                        //转换为本地类型
                        List<WebSiteArticleType> list = GetLocalTypeList(objArr);

                        List<TreeJsonEntity> TreeList = new List<TreeJsonEntity>();
                        foreach (WebSiteArticleType item in list)
                        {
                            string id = item.ArticleTypeId;//节点id
                            bool hasChildren = false;
                            // A node has children when any converted item names it as parent; this
                            // scans the whole list once per item, so the work grows with the
                            // square of the number of categories.
                            if (list.FindAll(t => t.ArticleTypeParentId == id).Count > 0)
                            {
                                hasChildren = true;
                            }

                            //整理数据添加到到集合中
                            TreeJsonEntity tree = new TreeJsonEntity();
                            tree.id = id; //节点ID
                            tree.text = item.ArticleTypeName;//节点文本
                            tree.value = item.TypeLevel;//节点值
                            tree.AttributeA = item.TypeRoute;//栏目路径
                            tree.isexpand = true;//节点是否展，false:收缩,true:展开
                            tree.complete = true;//节点是否加载完成， false:未加载完成,true:加载完成
                            tree.showcheck = true;//设置节点是否显示复选框
                            tree.hasChildren = hasChildren;//节点下是否有子项
                            // GetLocalTypeList never assigns a parent id to level-1 items, so
                            // their parentId is whatever WebSiteArticleType holds by default, and
                            // they act as the tree's roots.
                            tree.parentId = item.ArticleTypeParentId;//父节点ID
                            TreeList.Add(tree);
                        }

                        // The tree is serialized by TreeJson and returned as plain content, not
                        // through Json().
                        return Content(TreeJson.TreeToJson(TreeList));
                    }
                    catch (Exception ex)
                    {
                        // Conversion errors, such as a category name too short for the Substring
                        // calls in GetLocalTypeList, come back as code 0 with the exception
                        // message.
                        return Json(new { code = "0", info = ex.Message }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Content(builder.ToString());
                }
            }
            catch (Exception ex)
            {
                // Catches HTTP and parse failures from the request above, such as a body that is
                // not a JSON array.
                return Json(new { code = "0", info = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// 转换文章类型
        /// </summary>
        /// <param name="objArr"></param>
        public List<WebSiteArticleType> GetLocalTypeList(JArray objArr)
        {
            // Picks each category's level from the position of the last hyphen in its Name and
            // removes a fixed-length prefix from level-2 and level-3 names.
            List<WebSiteArticleType> list = new List<WebSiteArticleType>();
            // jParent and jParent1 hold the latest level-1 and level-2 items seen, so the input
            // must list each parent before its children; a child seen before any parent links to
            // the empty Id.
            JObject jParent = new JObject();
            jParent.Add("Id", "");
            jParent.Add("Name", "");
            JObject jParent1 = new JObject();
            jParent1.Add("Id", "");
            jParent1.Add("Name", "");
            string typeId = "";
            foreach (JObject item in objArr)
            {
                WebSiteArticleType o = new WebSiteArticleType();
                o.ArticleTypeId = item["Id"].ToString();
                o.ArticleTypeName = item["Name"].ToString();
                typeId = item["Name"].ToString();
                // A name with no hyphen is level 1. For example, Top gets route Top and can't be
                // selected.
                if (typeId.LastIndexOf("-") == -1)//一级
                {
                    jParent["Id"] = item["Id"];
                    jParent["Name"] = item["Name"];

                    o.TypeLevel = "1";
                    o.CanSelected = false;

                    o.ArticleTypeName = item["Name"].ToString();
                    o.TypeRoute = jParent["Name"].ToString();
                }
                else if (typeId.LastIndexOf("-") == 3)//二级
                {
                    // Storing this item as the current level-2 parent makes the level-3 items
                    // after it attach here.
                    jParent1["Id"] = item["Id"];
                    jParent1["Name"] = item["Name"];

                    o.ArticleTypeParentId = jParent["Id"].ToString();

                    o.TypeLevel = "2";
                    o.CanSelected = false;

                    // A name whose last hyphen is at index 3 is level 2 and loses its first four
                    // characters. For example, xxx-Sub becomes Sub with route Top->Sub.
                    o.ArticleTypeName = item["Name"].ToString().Substring(4);
                    o.TypeRoute = jParent["Name"].ToString() + "->" + jParent1["Name"].ToString().Substring(4);
                }
                else
                {
                    // Any other hyphen position lands here as level 3, the only selectable level;
                    // it attaches to the latest level-2 item.
                    o.ArticleTypeParentId = jParent1["Id"].ToString();

                    o.TypeLevel = "3";
                    o.CanSelected = true;

                    // Twelve characters are removed. For example, xxx-yyyyyyy-Leaf becomes Leaf
                    // with route Top->Sub->Leaf. A name of eleven characters or fewer throws here.
                    o.ArticleTypeName = item["Name"].ToString().Substring(12);
                    o.TypeRoute = jParent["Name"].ToString() + "->" + jParent1["Name"].ToString().Substring(4) + "->" + item["Name"].ToString().Substring(12);
                }
                list.Add(o);
            }
            // The order of the input is kept, which GetArticleCategoryID relies on when it builds
            // the tree.
            return list;
        }

        /// <summary>
        /// 转移信息到临时表
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult PutInPSyncWebSiteArticleTemp(string KeyValue, string ArticleType, string ArticleCategoryID, string ArticleRoute)
        {
            // Creates or refreshes one staging row per selected news item so SyncWebSiteArticle
            // can push it later.
            try
            {
                PSyncWebSiteArticleTemp syn = null;
                // Only news is supported; a null ArticleType throws here and ends in the catch
                // block.
                if (ArticleType.ToLower() == "news")//网站信息
                {
                    if (!string.IsNullOrEmpty(KeyValue))
                    {
                        PNews obj = null;
                        // KeyValue is a comma-separated list of PNews ids. Empty pieces, as from a
                        // trailing comma, are dropped. A piece that is not a Guid throws and stops
                        // the loop, leaving the items before it already saved.
                        string[] keyValueS = KeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string str in keyValueS)
                        {
                            obj = _IPNewsBll.LoadFromId(Guid.Parse(str));
                            IList<PSyncWebSiteArticleTemp> list = null;
                            // A staging row is keyed by the news id with an empty EntityType, and
                            // this lookup keeps a second call from creating a second row for the
                            // same news item.
                            list = _IPSyncWebSiteArticleTempBll.FindListByPropertyHql(new string[] { PSyncWebSiteArticleTemp.PropertyNameEntity, PSyncWebSiteArticleTemp.PropertyNameEntityType }, new string[] { obj.PNewsOID.ToString(), (Guid.Empty).ToString() }, new string[] { " = ", " = " }, "");
                            if (list.Count == 0)
                            {
                                syn = new PSyncWebSiteArticleTemp();

                                syn.ID = Guid.NewGuid();
                                syn.Entity = obj.PNewsOID;
                                syn.EntityType = Guid.Empty;
                                // An empty category id is stored as Guid.Empty; a non-empty value
                                // that is not a Guid throws.
                                syn.ArticleCategoryID = string.IsNullOrEmpty(ArticleCategoryID) ? Guid.Empty : Guid.Parse(ArticleCategoryID);
                                syn.Title = obj.Title;
                                syn.Summary = obj.SubTitle;
                                syn.ArticleContent = obj.NewsContent;
                                syn.CompanyID = CurrentLoginUser.CompanyID;
                                // The new row starts unpublished and not passed, the state
                                // SyncWebSiteArticle checks before pushing.
                                syn.StatusId = 1;
                                syn.IsPublish = false;
                                syn.Sys_Creater = CurrentUserId;
                                syn.Sys_CreateTime = DateTime.Now;
                                syn.IsConfirmed = true;
                                syn.IsPassed = false;
                                syn.IsTemp = false;
                                syn.IsValid = true;

                                syn.TypeRoute = ArticleRoute;//路径

                                this._IPSyncWebSiteArticleTempBll.SaveOrUpdate(syn);
                            }
                            else
                            {
                                syn = list.First();
                                // A row already accepted by the portal is left as is. Otherwise
                                // its content, category and route are refreshed from the current
                                // news item, and the editor fields are set in place of the creator
                                // fields.
                                if (syn.IsPassed != true)
                                {
                                    syn = list.First();
                                    syn.ArticleCategoryID = string.IsNullOrEmpty(ArticleCategoryID) ? Guid.Empty : Guid.Parse(ArticleCategoryID);
                                    syn.Title = obj.Title;
                                    syn.Summary = obj.SubTitle;
                                    syn.ArticleContent = obj.NewsContent;
                                    syn.CompanyID = CurrentLoginUser.CompanyID;
                                    syn.StatusId = 1;
                                    syn.IsPublish = false;
                                    syn.EditUserId = CurrentUserId;
                                    syn.EditDate = DateTime.Now;
                                    syn.IsConfirmed = true;
                                    syn.IsPassed = false;
                                    syn.IsTemp = false;
                                    syn.IsValid = true;

                                    syn.TypeRoute = ArticleRoute;//路径

                                    this._IPSyncWebSiteArticleTempBll.SaveOrUpdate(syn);
                                }
                            }
                        }

                        // Success is reported after the loop even when some items were skipped
                        // because they had already passed.
                        JsonMessage msg = new JsonMessage();
                        msg.Success = true;
                        msg.Code = "1";
                        msg.Message = "文章推送审核成功！";
                        return Content(JsonHelper.ToJson(msg));
                    }
                    else
                    {
                        // Reached when KeyValue is empty, though the message reuses the
                        // unknown-type wording.
                        JsonMessage msg1 = new JsonMessage();
                        msg1.Success = false;
                        msg1.Code = "0";
                        msg1.Message = "同步失败，未找到此类型的推送方法！";
                        return Content(JsonHelper.ToJson(msg1));
                    }

                }
                else
                {
                    JsonMessage msg1 = new JsonMessage();
                    msg1.Success = false;
                    msg1.Code = "0";
                    msg1.Message = "同步失败，未找到此类型的推送方法！";
                    return Content(JsonHelper.ToJson(msg1));
                }


            }
            catch (Exception ex)
            {
                JsonMessage msg1 = new JsonMessage();
                msg1.Success = false;
                msg1.Code = "0";
                msg1.Message = "【写入临时表错误】" + ex.Message;
                return Content(JsonHelper.ToJson(msg1));
            }
        }

        /// <summary>
        /// 获取信息到门户网站
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult SyncWebSiteArticle(string KeyValue, string ArticleType)
        {
            // Declared outside the try so the catch can name the article in progress when the
            // failure happened.
            PSyncWebSiteArticleTemp syn = null;
            try
            {
                if (ArticleType.ToLower() == "news")//网站信息
                {
                    if (!string.IsNullOrEmpty(KeyValue))
                    {
                        // These ids are staging-row ids loaded from the staging table, not the
                        // PNews ids that PutInPSyncWebSiteArticleTemp takes.
                        string[] keyValueS = KeyValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        string failArticle = "";
                        string failMsg = "";
                        foreach (string k in keyValueS)
                        {
                            syn = _IPSyncWebSiteArticleTempBll.LoadFromId(Guid.Parse(k));
                            // Rows already marked passed are skipped without a message and don't
                            // count as failures.
                            if (syn.IsPassed != true)
                            {
                                string filePath = _djWebFilePath;
                                string serverRoot = Server.MapPath("~/");

                                // The model gets the portal file path, this site's root folder, an
                                // empty third argument and the fixed tag djmh.
                                SyncWebSiteArticle model = new SyncWebSiteArticle(syn.Title, syn.Summary, "", syn.ArticleCategoryID.ToString(), CurrentLoginUser.DomainName.ToString(), CurrentLoginUser.UserName.ToString(), filePath, syn.ArticleContent, serverRoot, "djmh");

                                // When content processing fails, the method returns at once with
                                // the model's error; rows pushed earlier in this loop keep
                                // IsPassed set, and later rows are not tried.
                                if (model.DealArticleContentFinal())
                                {

                                    string data = model.GetArticleJson();
                                    JObject objs = new JObject();

                                    using (HttpClient client = new HttpClient())
                                    {

                                        using (StringContent content = new StringContent(data))
                                        {
                                            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                                            using (HttpResponseMessage response = client.PostAsync(_sync + "SyncWebSite", content).Result)
                                            {
                                                string rel = response.Content.ReadAsStringAsync().Result;
                                                // If the portal sends an empty body, objs stays
                                                // empty and reading data below throws, which lands
                                                // in the catch with this article's title.
                                                if (!string.IsNullOrEmpty(rel))
                                                    objs = JObject.Parse(rel);
                                            }
                                        }


                                    }
                                    // A Success of 0 adds the title and the portal's Msg to the
                                    // failure text, and the loop goes on to the next article.
                                    if (int.Parse(objs["data"]["Success"].ToString()) == 0)
                                    {
                                        failArticle += model.GetTitle() + ";";
                                        failMsg += objs["Msg"].ToString();
                                    }
                                    else
                                    {
                                        // Only an exact 1 marks the row passed. Any other non-zero
                                        // value leaves it unchanged and isn't reported as a
                                        // failure.
                                        if (objs["data"]["Success"].ToString() == "1")
                                        {
                                            syn.IsPassed = true;
                                            this._IPSyncWebSiteArticleTempBll.SaveOrUpdate(syn);
                                        }

                                    }
                                }
                                else//数据有误或者文件没有抓取到
                                {
                                    JsonMessage msg = new JsonMessage();
                                    msg.Success = false;
                                    msg.Code = "0";
                                    msg.Message = model.GetErrorStr();
                                    return Content(JsonHelper.ToJson(msg));
                                }
                            }
                        }
                        // Titles are joined with semicolons and messages are joined with no
                        // separator. For example, failed titles A and B give a message that starts
                        // A;B; followed by both portal messages.
                        if (failArticle != "")
                        {
                            JsonMessage msg = new JsonMessage();
                            msg.Success = false;
                            msg.Code = "0";
                            msg.Message = failArticle + "等文章推送失败。【错误原因】" + failMsg;
                            return Content(JsonHelper.ToJson(msg));
                        }
                        else
                        {
                            JsonMessage msg = new JsonMessage();
                            msg.Success = true;
                            msg.Code = "1";
                            msg.Message = "文章已成功推送到门户网站！";
                            return Content(JsonHelper.ToJson(msg));
                        }
                    }
                    else
                    {
                        JsonMessage msg1 = new JsonMessage();
                        msg1.Success = false;
                        msg1.Code = "0";
                        msg1.Message = "同步失败，未找到推送文章！";
                        return Content(JsonHelper.ToJson(msg1));
                    }
                }
                else
                {
                    JsonMessage msg1 = new JsonMessage();
                    msg1.Success = false;
                    msg1.Code = "0";
                    msg1.Message = "同步失败，未找到此类型的推送方法！";
                    return Content(JsonHelper.ToJson(msg1));
                }
            }
            catch (Exception ex)
            {
                JsonMessage msg1 = new JsonMessage();
                msg1.Success = false;
                msg1.Code = "0";
                // The loop stops at the exception, so the message names the current title and
                // reports it and every later article as failed.
                msg1.Message = "《" + (syn != null ? syn.Title : "") + "》及之后的文章推送失败。【错误原因】" + ex.Message;
                return Content(JsonHelper.ToJson(msg1));
            }
        }

        #endregion

        #region 公用下拉框

        /// <summary>
        /// 是否已审核
        /// </summary>
        /// <param name="jqgridparam">jqgridparam</param>	
        /// <returns>返回列表Json</returns>
        public ActionResult TrueOrFalse(JqGridParam jqgridparam)
        {
            // The literal uses single quotes, which Json.NET's parser accepts; the parsed array is
            // then serialized again through JsonHelper before it is returned.
            string a = "[{'id':'True','text':'已审核'},{'id':'False','text':'未审核'}]";
            JArray jsonp = (JArray)JsonConvert.DeserializeObject(a);
            return Content(JsonHelper.ToJson(jsonp));
        }

        #endregion
    }
}
