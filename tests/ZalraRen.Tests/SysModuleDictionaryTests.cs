/*
 * Exercises SysModule's dictionary, category, address, attachment, document-numbering and template
 * endpoints over HTTP in an admin session. Most tests create records with names unique to the run,
 * read them back through list or entity JSON, edit or delete them, and compare the exact reply
 * messages. Most SubmitForm calls do not hand back the new key, so tests find the record again by
 * keyword or field match before going on. Upload sends multipart forms carrying the session's
 * cookies, so file endpoints see the same login. Bytes and Id pull the raw body or a key out of a
 * reply.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

using static ZalraRen.Tests.Web;

namespace ZalraRen.Tests
{
    /// <summary>Dictionaries, attachments, document numbering and templates (SysModule).</summary>
    public class SysModuleDictionaryTests
    {
        const string Sys = "/SysModule/";

        /// <summary>
        /// Returns idField of the first row whose field equals value. First throws when no row
        /// matches, which ends the test there.
        /// </summary>
        static string Id(JToken list, string idField, string field, string value)
        {
            return (string)list["rows"].First(r => (string)r[field] == value)[idField];
        }

        /// <summary>Posts a file as multipart form data with the browser's cookies.</summary>
        static HttpResponseMessage Upload(Web w, string path, string fileField, byte[] bytes, string fileName, params string[] form)
        {
            // The handler shares the Web session's CookieContainer, so the upload is made as the
            // logged-in user.
            var http = new HttpClient(new HttpClientHandler { CookieContainer = w.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) };
            var content = new MultipartFormDataContent();
            // The bytes go under fileField with fileName as the part's file name, for example
            // Filedata and a.txt.
            content.Add(new ByteArrayContent(bytes), fileField, fileName);
            // form holds name/value pairs. A lone trailing name is skipped because i + 1 must
            // still be in range.
            for (int i = 0; i + 1 < form.Length; i += 2) content.Add(new StringContent(form[i + 1]), form[i]);
            // .Result blocks until the response is in; callers read its status, headers or body.
            return http.PostAsync(path, content).Result;
        }

        static byte[] Bytes(HttpResponseMessage r) { return r.Content.ReadAsByteArrayAsync().Result; }

        [Fact]
        public void DataDictionaryTreeItemsAndSortOrder()
        {
            var w = Web.Admin();
            // 2000000000 still fits in an int, and the SortManage page is expected to report it as
            // the largest sort code.
            string code = "D" + U(), c = Sys + "TDataDictionary/", sort = "2000000000";
            // The category is created under node 04000000-…0001, whose name the test later expects
            // to read as 数据字典.
            Assert.Equal("新增成功。", (string)w.Json(c + "SubmitFormSortManage", "KeyValue", "", "ParentId", "04000000-0000-0000-0000-000000000001", "FullName", "字典" + code, "Code", code, "Enabled", "1", "IsTree", "false", "SortCode", sort)["Message"]);
            var tree = w.Post(c + "TreeJson");
            Assert.Contains("字典" + code, tree);
            // $..ChildNodes[*] walks every level of the tree, so the new node is found wherever it
            // sits. Its value is the Code, and its id is the category's key.
            string dic = JToken.Parse(tree).SelectTokens("$..ChildNodes[*]").First(n => (string)n["value"] == code)["id"].ToString();
            Assert.Equal("数据字典", (string)w.Json(c + "SetFormSortManage", "KeyValue", dic)["ParentName"]);
            // The root node itself has no parent, so its ParentName is empty.
            Assert.Equal("", (string)w.Json(c + "SetFormSortManage", "KeyValue", "04000000-0000-0000-0000-000000000001")["ParentName"]);
            Assert.Contains("最大排序码: " + sort, w.Page(c + "SortManage"));

            // A gets SortCode 10 and B gets 9, so the list must return B (乙) first, showing that
            // items sort ascending by SortCode.
            w.Json(c + "SubmitForm", "KeyValue", "", "DataDictionaryId", dic, "Code", "A", "FullName", "甲", "Enabled", "1", "SortCode", "10");
            w.Json(c + "SubmitForm", "KeyValue", "", "DataDictionaryId", dic, "Code", "B", "FullName", "乙", "Enabled", "1", "SortCode", "9");
            var items = w.Json(c + "TreeGridListJson", "DataDictionaryId", dic);
            Assert.Equal(new[] { "乙", "甲" }, items["rows"].Select(r => (string)r["FullName"]));
            string a = Id(items, "DataDictionaryDetailOID", "Code", "A");
            // A1 hangs under A through ParentId. BinDingItemsJson, looked up by the category Code,
            // must still list this nested item.
            w.Json(c + "SubmitForm", "KeyValue", "", "DataDictionaryId", dic, "ParentId", a, "Code", "A1", "FullName", "甲一", "Enabled", "1", "SortCode", "3");
            Assert.Equal("甲一", (string)w.Json(c + "BinDingItemsJson", "Code", code).First(i => (string)i["Code"] == "A1")["FullName"]);

            // Deleting A while A1 sits below it must fail with a message containing 有子节点.
            var refused = w.Json(c + "Delete", "KeyValue", a, "ParentId", a);
            Assert.False((bool)refused["Success"]);
            Assert.Contains("有子节点", (string)refused["Message"]);
            // A's key as KeyValue makes this an edit, answered 编辑成功。 instead of 新增成功。.
            Assert.Equal("编辑成功。", (string)w.Json(c + "SubmitForm", "KeyValue", a, "Code", "A", "FullName", "甲改", "Enabled", "1", "SortCode", "1")["Message"]);
            Assert.Equal("甲改", (string)w.Json(c + "EntityJson", "EntityId", a)["FullName"]);
            // items was read before the edit, but B's key has not changed, so the old list still
            // serves.
            string b = Id(items, "DataDictionaryDetailOID", "Code", "B");
            Assert.Equal("删除成功。", (string)w.Json(c + "Delete", "KeyValue", b, "ParentId", b)["Message"]);
            // With B gone, A and A1 remain, so the group list holds 2 rows.
            Assert.Equal(2, w.Json(c + "GetListGroup", "dicFk", dic)["rows"].Count());
            Assert.Contains("DataDictionaryId", w.Page(c + "Form?DataDictionaryId=" + dic));
        }

        [Fact]
        public void DictionaryLookupPerTableField()
        {
            var w = Web.Admin();
            string field = "Field" + U(), c = Sys + "TDicCfg/";
            // The config binds a table field name to dictionary 04000000-…0002.
            Assert.Equal("新增成功。", (string)w.Json(c + "SubmitForm", "KeyValue", "", "TableFieldName", field, "TDataDictionary_Fk", "04000000-0000-0000-0000-000000000002")["Message"]);
            var list = w.Json(c + "ListJsonForGrid", "keywords", field, "TDataDictionary_Fk", "04000000-0000-0000-0000-000000000002");
            // The row must name its creator as 管理员 for this admin session.
            Assert.Equal("管理员", (string)list["rows"].Single()["Sys_CreaterName"]);
            var options = w.Json(c + "FindDataDictionaryList", "TableFieldName", field);
            // The options are the bound dictionary's items, compared in order as Id:Text pairs.
            Assert.Equal(new[] { "1:普通", "2:秘密", "3:机密" }, options.Select(o => o["Id"] + ":" + o["Text"]));
            // An empty field name yields a placeholder whose Text is 无数据字典项可用.
            Assert.Equal("无数据字典项可用", (string)w.Json(c + "FindDataDictionaryListMobile", "TableFieldName", "")["Text"]);
            string id = (string)list["rows"].Single()["TDicCfgOID"];
            Assert.Equal("删除成功。", (string)w.Json(c + "Delete", "KeyValues", id)["Message"]);
            // A key that is not a GUID must come back as Success false.
            Assert.False((bool)w.Json(c + "Delete", "KeyValues", "not-a-guid")["Success"]);
        }

        [Fact]
        public void LegacyDictionaryWithItsCategories()
        {
            var w = Web.Admin();
            string u = U();
            w.Json(Sys + "TCategory/SubmitForm", "KeyValue", "", "CategoryName", "分类" + u, "IDN", "1");
            // This list answers with camel-case names (tCategoryOID, categoryName), so Id is given
            // those.
            string cat = Id(w.Json(Sys + "TCategory/ListJsonForGrid", "keywords", "分类" + u, "IDN", "1"), "tCategoryOID", "categoryName", "分类" + u);
            w.Json(Sys + "TCategory/SubmitForm", "KeyValue", "", "CategoryName", "子分类" + u, "ParentId", cat, "IDN", "1");
            // Asked with the parent's key, TreeGridListJson returns the parent followed by its
            // child.
            var sub = w.Json(Sys + "TCategory/TreeGridListJson", "tCategoryOID", cat)["rows"];
            Assert.Equal(new[] { "分类" + u, "子分类" + u }, sub.Select(r => (string)r["categoryName"]));

            Assert.Equal("新增成功。", (string)w.Json(Sys + "TDic/SubmitForm", "KeyValue", "", "DicName", "字典" + u, "TCategory_Fk", cat)["Message"]);
            var dics = w.Json(Sys + "TDic/ListJsonForGrid", "TCategory_Fk", cat);
            // The dictionary row carries its category's name in TDic_Category_FKName.
            Assert.Equal("分类" + u, (string)dics["rows"].Single()["TDic_Category_FKName"]);
            string dic = (string)dics["rows"].Single()["TDicOID"];
            w.Json(Sys + "TDicDetail/SubmitForm", "KeyValue", "", "DicDetailText", "是", "DicDetailValue", "1", "TDic_Fk", dic);
            w.Json(Sys + "TDicDetail/SubmitForm", "KeyValue", "", "DicDetailText", "否", "DicDetailValue", "0", "TDic_Fk", dic);
            // Sorted ascending by DicDetailValue, 0 (否) comes before 1 (是).
            var details = w.Json(Sys + "TDicDetail/ListJsonForGrid", "TDic_Fk", dic, "sidx", "DicDetailValue", "sord", "asc");
            Assert.Equal(new[] { "否", "是" }, details["rows"].Select(r => (string)r["DicDetailText"]));
            // Delete takes several keys joined by commas and removes both rows in one call.
            Assert.Equal("删除成功。", (string)w.Json(Sys + "TDicDetail/Delete", "KeyValues", string.Join(",", details["rows"].Select(r => (string)r["TDicDetailOID"])))["Message"]);
            Assert.Empty(w.Json(Sys + "TDicDetail/ListJsonForGrid", "TDic_Fk", dic)["rows"]);
        }

        [Fact]
        public void AddressesKeyMattersAndChangeRecords()
        {
            var w = Web.Admin();
            string code = "A" + U();
            w.Json(Sys + "TAddr/SubmitForm", "KeyValue", "", "AddrName", "地址" + code, "AddrCode", code);
            // IsFieldValueExist answers Code "1" when a row already has this AddrCode and "0"
            // otherwise. The x suffix makes a code that no row has.
            Assert.Equal("1", (string)w.Json(Sys + "TAddr/IsFieldValueExist", "fieldName", "AddrCode", "recValue", code)["Code"]);
            Assert.Equal("0", (string)w.Json(Sys + "TAddr/IsFieldValueExist", "fieldName", "AddrCode", "recValue", code + "x")["Code"]);

            w.Json(Sys + "TKeyMatter/SubmitForm", "KeyValue", "", "MatterContent", "要事" + code, "MatterType", "1");
            // Sorting by creation time, newest first, keeps the new matter among the rows the home
            // list returns.
            Assert.Contains(w.Json(Sys + "TKeyMatter/GetKeyMatterInfoForHome", "sidx", "Sys_CreateTime", "sord", "desc")["rows"], r => (string)r["MatterContent"] == "要事" + code);

            string c = Sys + "TChangeRec/";
            // KeyValueRec is a fresh GUID that points at no address; RecData holds the old value.
            w.Json(c + "SubmitForm", "KeyValue", "", "TableNameRec", "TAddr", "FieldNameRec", "AddrName", "KeyValueRec", Guid.NewGuid().ToString(), "RecData", "旧" + code);
            string rec = (string)w.Json(c + "ListJsonForGrid", "keywords", "旧" + code)["rows"].Single()["TChangeRecOID"];
            // Editing with the record's key must log the RecData change in EditContent as
            // field:old=>new.
            Assert.Equal("编辑成功。", (string)w.Json(c + "SubmitForm", "KeyValue", rec, "TChangeRecOID", rec, "TableNameRec", "TAddr", "FieldNameRec", "AddrName", "RecData", "新" + code)["Message"]);
            Assert.Contains("RecData:旧" + code + "=>新" + code, (string)w.Json(c + "EntityJson", "KeyValue", rec)["EditContent"]);
            Assert.Equal("删除成功。", (string)w.Json(c + "Delete", "KeyValues", rec)["Message"]);
        }

        [Fact]
        public void AttachmentsUploadListDownloadDelete()
        {
            var w = Web.Admin();
            string entity = Guid.NewGuid().ToString(), c = Sys + "TAppendixFile/";
            var bytes = System.Text.Encoding.UTF8.GetBytes("attachment " + entity);
            // This endpoint answers the bare text 上传成功, not JSON.
            Assert.Equal("上传成功", Upload(w, c + "FileUpload", "Filedata", bytes, "a.txt", "Entity", entity, "EntityType", Guid.Empty.ToString()).Content.ReadAsStringAsync().Result);
            var row = w.Json(c + "ListJsonForGrid", "Entity", entity)["rows"].Single();
            Assert.Equal("a.txt", (string)row["AppendixFileName"]);
            // Downloading by the file's key and by its entity must both return exactly the
            // uploaded bytes.
            Assert.Equal(bytes, Bytes(w.Get(c + "DownloadFile?KeyValue=" + row["TAppendixFileOID"])));
            Assert.Equal(bytes, Bytes(w.Get(c + "DownloadFileByEntity?entity=" + entity)));
            // An entity with no files gets the plain text 没有附件！.
            Assert.Equal("没有附件！", w.Page(c + "DownloadFileByEntity?entity=" + Guid.NewGuid()));
            Assert.Contains("FileUpload", w.Page(c + "UploadFile?Entity=" + entity));
            Assert.Equal("删除成功。", (string)w.Json(c + "Delete", "KeyValues", (string)row["TAppendixFileOID"])["Message"]);
            Assert.Empty(w.Json(c + "ListJsonForGrid", "Entity", entity)["rows"]);
        }

        [Fact]
        public void StudyNoteUploadShowsUnderItsLearningMaterials()
        {
            var w = Web.Admin();
            string c = Sys + "TAppendixFile/", name = U() + ".txt";
            // The file is stored under entity …42, yet the test expects it in the
            // learning-materials list of …41.
            Upload(w, c + "FileUpload", "Filedata", new byte[] { 1, 2 }, name, "Entity", "04000000-0000-0000-0000-000000000042", "EntityType", Guid.Empty.ToString());
            Assert.Contains(w.Json(c + "ListLearningMaterials", "Entity", "04000000-0000-0000-0000-000000000041")["rows"], r => (string)r["AppendixFileName"] == name);
            Assert.Equal("上传成功", Upload(w, c + "FileUploadAndCallBack", "Filedata", new byte[] { 3 }, name, "Entity", "04000000-0000-0000-0000-000000000041", "EntityType", Guid.Empty.ToString()).Content.ReadAsStringAsync().Result);
            // DeleteFile removes by file name and entity, and answers the text 成功删除.
            Assert.Equal("成功删除", w.Post(c + "DeleteFile", "FileName", name, "EntityId", "04000000-0000-0000-0000-000000000042"));
            // Afterwards no row with this name may remain in …41's list, including one from the
            // FileUploadAndCallBack upload.
            Assert.DoesNotContain(w.Json(c + "ListLearningMaterials", "Entity", "04000000-0000-0000-0000-000000000041")["rows"], r => (string)r["AppendixFileName"] == name);
        }

        [Fact]
        public void EntityTypes()
        {
            var w = Web.Admin();
            string code = "T" + U(), c = Sys + "TEntityType/";
            w.Json(c + "SubmitForm", "KeyValue", "", "EntityTypeName", "实体" + code, "EntityTypeCode", code, "EntitiyTable", "TAddr");
            // The new type is found again by its code through the keywords search.
            string id = (string)w.Json(c + "ListJsonForGrid", "keywords", code)["rows"].Single()["TEntityTypeOID"];
            Assert.Equal("编辑成功。", (string)w.Json(c + "SubmitForm", "KeyValue", id, "EntityTypeName", "实体改" + code, "EntityTypeCode", code)["Message"]);
            Assert.Equal("实体改" + code, (string)w.Json(c + "EntityJson", "KeyValue", id)["EntityTypeName"]);
            Assert.Equal("删除成功。", (string)w.Json(c + "Delete", "KeyValues", id)["Message"]);
        }

        [Fact]
        public void DocumentNumberSchemesAndNumbersHandedOut()
        {
            var w = Web.Admin();
            string title = "文号" + U();
            // The prefix is a template in which #YEAR#, #MONTH# and #NUMBER# are filled in when a
            // number is given out. SYS_ORG gets a fresh GUID.
            w.Json(Sys + "TDOCNOInit/SubmitForm", "KeyValue", "", "Title", title, "Prefix", "Q〔#YEAR#〕#MONTH#-#NUMBER#", "SYS_ORG", Guid.NewGuid().ToString());
            string scheme = (string)w.Json(Sys + "TDOCNOInit/ListJsonForGrid", "keywords", title)["rows"].Single()["DOCNOInitOID"];
            // SubmitShareDept answers the bare text true.
            Assert.Equal("true", w.Post(Sys + "TDOCNOInit/SubmitShareDept", "KeyValue", scheme, "ShareDept", "分部", "ShareDeptID", "x"));
            var d = DateTime.Now;
            // With no number rows yet, the number is 1, so year Y and month M give Q〔Y〕M-1. The
            // month has no leading zero because the expected text uses d.Month as an int.
            Assert.Equal("Q〔" + d.Year + "〕" + d.Month + "-1", (string)w.Json(Sys + "OADOC_SendFile/GetDocInfo", "NOInit", scheme)["Message"]);
            // A status-0 row with NUMM 7 is what GetDocInfo hands out next, shown with the current
            // year and month rather than the row's own Year and Mon.
            w.Json(Sys + "TDOCNOInitRes/SubmitForm", "KeyValue", "", "NUMM", "7", "Status", "0", "Year", "2024", "Mon", "3", "OADOCNOInit_FK", scheme);
            Assert.Equal("Q〔" + d.Year + "〕" + d.Month + "-7", (string)w.Json(Sys + "OADOC_SendFile/GetDocInfo", "NOInit", scheme)["Message"]);
            // Without a scheme the reply is 必须选择相关文号.
            Assert.Equal("必须选择相关文号", (string)w.Json(Sys + "OADOC_SendFile/GetDocInfo", "NOInit", "")["Message"]);
            Assert.Equal("删除成功。", (string)w.Json(Sys + "TDOCNOInit/Delete", "KeyValues", scheme)["Message"]);
        }

        [Fact]
        public void WordTemplatesAndDocumentBodies()
        {
            var w = Web.Admin();
            string name = "模板" + U(), c = Sys + "TDOC_FileTemplet/";
            // SaveTemplet answers with the new template's key in Message.
            string id = (string)w.Json(c + "SaveTemplet", "KeyValue", "", "DocTempName", name, "Description", "说明")["Message"];
            var body = new byte[] { 0x50, 0x4B, 3, 4, 9, 8, 7 };
            // The Word body is posted as the EDITFILE part under the template's key, and the reply
            // is JSON whose Message is 添加成功.
            Assert.Equal("添加成功", (string)JToken.Parse(Upload(w, c + "SaveTempletDoc?KeyValue=" + id, "EDITFILE", body, "t.docx").Content.ReadAsStringAsync().Result)["Message"]);
            // OpenTempFile must give back exactly the saved bytes.
            Assert.Equal(body, Bytes(w.Get(c + "OpenTempFile?fileTempletOID=" + id)));
            // After the body is stored, the template's DocTempType must read Word.
            Assert.Equal("Word", (string)w.Json(c + "ListJsonForGrid", "keywords", name)["rows"].Single()["DocTempType"]);
            Assert.Contains(name, w.Post(c + "ListJsonForDdl"));
            Assert.Contains("SaveTempletDoc", w.Page(c + "AddTemplet?KeyValue=" + id));
            Assert.Contains("OpenTempFile", w.Page(c + "SelectTemplet"));
            Assert.Contains("正文编辑", w.Page(Sys + "NewContentEdit/Index"));

            string business = Guid.NewGuid().ToString();
            w.Json(Sys + "TDOC_Content/SubmitForm", "KeyValue", "", "OADOC_ContentName", name, "ContentType", "WORD", "BusinessOID", business);
            // The content row keeps the business key it was saved with and is found again by name.
            Assert.Equal(business, (string)w.Json(Sys + "TDOC_Content/ListJsonForGrid", "keywords", name)["rows"].Single()["BusinessOID"]);
            w.Json(Sys + "TDOCData/SubmitForm", "KeyValue", "", "FileName", name + ".doc", "BuisnessKey", business, "SYS_Created", "2024-01-02");
            // A date-only SYS_Created comes back with a zero time, as yyyy-MM-dd 00:00:00.
            Assert.Equal("2024-01-02 00:00:00", (string)w.Json(Sys + "TDOCData/ListJsonForGrid", "keywords", business)["rows"].Single()["SYS_Created"]);
            Assert.Equal("删除成功。", (string)w.Json(c + "Delete", "KeyValues", id)["Message"]);
        }

        [Fact]
        public void OutgoingDocumentsGetANumberAndAWordBody()
        {
            var w = Web.Admin();
            string title = "发文" + U(), c = Sys + "OADOC_SendFile/";
            // This scheme's prefix is just F followed by the number.
            w.Json(Sys + "TDOCNOInit/SubmitForm", "KeyValue", "", "Title", title, "Prefix", "F#NUMBER#", "SYS_ORG", Guid.NewGuid().ToString());
            string scheme = (string)w.Json(Sys + "TDOCNOInit/ListJsonForGrid", "keywords", title)["rows"].Single()["DOCNOInitOID"];
            Assert.Equal("新增成功。", (string)w.Json(c + "SubmitForm", "KeyValue", "", "Title", title, "DocType", "通知", "OADOC_NOInit_FK", scheme)["Message"]);
            w.Json(c + "SubmitForm", "KeyValue", "", "Title", title + "b", "OADOC_NOInit_FK", scheme);
            // After two documents are saved with this scheme, GetDocInfo must report F2.
            Assert.Equal("F2", (string)w.Json(c + "GetDocInfo", "NOInit", scheme)["Message"]);
            // rows is kept for the final delete, which removes every document the title search
            // found.
            var rows = w.Json(c + "ListJsonForGrid", "keywords", title)["rows"];
            // Both titles contain title, so Id picks the row whose Title equals it exactly.
            string doc = Id(w.Json(c + "ListJsonForGrid", "keywords", title), "OADOC_SendFileOID", "Title", title);
            // The saved document must carry a number row's key in OADOC_NOInitResOID.
            Assert.NotNull((string)w.Json(c + "EntityJson", "KeyValue", doc)["OADOC_NOInitResOID"]);

            // CheckContent answers Code 1 before a Word body exists and 2 once SaveDoc has stored
            // one.
            Assert.Equal("1", (string)w.Json(c + "CheckContent", "SendfileOID", doc)["Code"]);
            var body = new byte[] { 0x50, 0x4B, 1, 2, 3 };
            // SaveDoc takes the body as the EDITFILE part and answers the bare text true.
            Assert.Equal("true", Upload(w, c + "SaveDoc?SendfileOID=" + doc, "EDITFILE", body, "d.docx").Content.ReadAsStringAsync().Result);
            Assert.Equal("2", (string)w.Json(c + "CheckContent", "SendfileOID", doc)["Code"]);
            Assert.Equal(body, Bytes(w.Get(c + "OpenContent?SendfileOID=" + doc)));
            Assert.Contains("SaveDoc", w.Page(c + "DocDetail?SendfileOID=" + doc));
            Assert.Equal("编辑成功。", (string)w.Json(c + "SubmitForm", "KeyValue", doc, "Title", title + "改", "OADOC_NOInit_FK", scheme)["Message"]);
            Assert.Equal(title + "改", (string)w.Json(c + "EntityJson", "KeyValue", doc)["Title"]);
            // The keys of all rows found are joined by commas, so one call deletes both documents.
            Assert.Equal("删除成功。", (string)w.Json(c + "Delete", "KeyValues", string.Join(",", rows.Select(r => (string)r["OADOC_SendFileOID"])))["Message"]);
        }

        [Fact]
        public void SignatureImageFallsBackToTheLocalFile()
        {
            var w = Web.Admin();
            var r = w.Get(Sys + "SignData/GetSignImage?userDomain=admin");
            // For the admin domain the reply must be a successful image response of more than 100
            // bytes.
            Assert.Equal(System.Net.HttpStatusCode.OK, r.StatusCode);
            Assert.StartsWith("image/", r.Content.Headers.ContentType.MediaType);
            Assert.True(Bytes(r).Length > 100);
            Assert.Contains("GetSignImage", w.Page(Sys + "SignData/Index"));
            // The view page must embed the image address for the same user domain.
            Assert.Contains("GetSignImage?userDomain=admin", w.Page(Sys + "SignData/getImageView?userDomain=admin"));
        }
    }
}
