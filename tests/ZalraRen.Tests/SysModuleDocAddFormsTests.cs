/*
 * Walks a set of SysModule pages through their 新增 forms the way a browser would. For each page it
 * reads the link, checks its field list, fills the naming field with a mark and any trailing fresh
 * key with that key, and posts twice. The list searched by the mark must then hold exactly those
 * two records. A second test expects TDicCfg's SubmitForm to refuse a dictionary given by name
 * instead of key and to store nothing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>The 新增 of the dictionary, change-log, entity-type and document pages opens a form with the fields its SubmitForm reads.</summary>
    public class SysModuleDocAddFormsTests
    {
        [Fact]
        public void NewFormsAddTwoRecordsThatTheListShows()
        {
            var w = Web.Admin();
            // p[1] must match the start of the link's field list, and p[2] is the field that gets
            // the mark, which the keyword search then finds.
            var pages = new[] {
                // page, the fields of its 新增 form, the field that names the record
                new[] { "TDicCfg", "TableFieldName,TDataDictionary_Fk", "TableFieldName" },
                new[] { "TCategory", "TCategoryOID,CategoryName,CascadeId,SubjectCode,SubjectName,ParentId,TCategory_Flag,TCategory_ActiveFlag,Sys_CreaterId,Sys_CreateTime,TCategoryDesc,CompanyID,Enable,IDN", "CategoryName" },
                new[] { "TDic", "TDicOID,DicName,DicEnglishName,TDicDesc,IDN,Sys_Creater,Sys_CreateTime,TDic_Flag,TDic_ActiveFlag,TCategory_Fk", "DicName" },
                new[] { "TDicDetail", "TDicDetailOID,DicDetailValue,DicDetailText,Description,TDicDetail_Flag,TDicDetail_ActiveFlag,IsRef,TDic_Fk", "DicDetailText" },
                new[] { "TChangeRec", "TChangeRecOID,TableNameRec,FieldNameRec,FieldDataTypeRec,KeyValueRec,RecData,Sys_CreateTime,Sys_Creater,TChangeRec_Flag", "FieldNameRec" },
                new[] { "TEntityType", "EntityTypeName,EntityTypeCode,EntityTypeClass,EntitiyTable,EntityFieldTitle", "EntityTypeName" },
                new[] { "TDOCNOInit", "Title,ADFileType,CurrentNum,NoRound,Prefix,Middle,Suffix,Length,ShareDept,ShareDeptID,SYS_ORG,MaxNum,MinNum", "Title" },
                new[] { "TDOCNOInitRes", "DOCNOInitResOID,NUMM,Status,Year,Mon,OADOCNOInit_FK", "Status" },
                new[] { "TDOC_Content", "OADOC_ContentOID,OADOC_ContentName,ContentType,BusinessOID,BusinessTableName,IDN,TDOC_FileTemplet_Flag,TDOC_FileTemplet_ActiveFlag,StartFlowFlag,Sys_CreateTime,Sys_Creater,Sys_EditDate,Sys_EditUserId", "OADOC_ContentName" },
                new[] { "TDOCData", "DOCDataOID,SYS_Created,SYS_LAST_UPD,FileName,FileType,FileBody,BuisnessKey,DOCDesc,SYS_CreatedBy,SYS_REPLACEMENT,SYS_POSTN,SYS_DIVISION,SYS_ORG,SYS_LAST_UPD_BY", "FileName" },
                new[] { "OADOC_SendFile", "DocType,SendType,Title,SerialNum,DocNO,Sendto,Copyto,KeyWords,UrgentLev,SecretLev,PrintNum,DraftDept,SYS_DIVISION,SYS_ORG,SigDT,Signature,SignatureOID,IsIssued,AttachName,Memo,InstanceID,Status,OADOC_NOInit_FK,Contentype,CheckPersonOID,CheckPerson,ReCheckPersonOID,ReCheckPerson,FileCharger,GeneralChecker,CopySend", "Title" },
            };
            foreach (var p in pages)
            {
                // The mark is N plus the first 8 hex digits of a new GUID, made fresh for each
                // page, so the search finds only this run's records.
                string c = "/SysModule/" + p[0] + "/", mark = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
                foreach (var n in new[] { "A", "B" })
                {
                    // the 新增 link of the page, its fresh id (if any) filled in as the form does
                    string link = Regex.Match(w.Page(c + "Index"), "_new: \"([^\"]*)\"").Groups[1].Value;
                    Assert.StartsWith("Form?fields=" + p[1], link);
                    // A link ending in &Name= followed by a 36-character GUID yields that field
                    // name and its value. The page is read again for each record, so each post
                    // uses the key its own opening showed.
                    var id = Regex.Match(link, "&(\\w+)=([-0-9a-f]{36})$");
                    // Every listed field is sent. The naming field gets the mark plus A or B, the
                    // key field gets its GUID, and the rest stay empty.
                    var form = new[] { "KeyValue", "" }.Concat(p[1].Split(',').SelectMany(f => new[] { f,
                        f == p[2] ? mark + n : id.Success && f == id.Groups[1].Value ? id.Groups[2].Value : "" })).ToArray();
                    Assert.Equal("新增成功。", (string)w.Json(c + "SubmitForm", form)["Message"]);
                }
                string list = w.Post(c + "ListJsonForGrid", "keywords", mark, "page", "1", "rows", "20");
                // records must be exactly 2, so neither post may be missing or stored twice.
                Assert.Equal(2, (int)Newtonsoft.Json.Linq.JToken.Parse(list)["records"]);
                Assert.Contains(mark + "A", list);
                Assert.Contains(mark + "B", list);
            }
            // the seal requests page adds with its own 申请用印 link
            Assert.Contains("_new: false", w.Page("/OAModule/OA_Seal/QueryList"));
        }

        [Fact]
        public void DictionaryFieldWithTheDictionaryNameForItsIdIsRefused()
        {
            var w = Web.Admin();
            string field = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // 密级 is passed where TDataDictionary_Fk expects a dictionary key.
            var m = w.Json("/SysModule/TDicCfg/SubmitForm", "KeyValue", "", "TableFieldName", field, "TDataDictionary_Fk", "密级");
            // The refusal reports Success false with an 操作失败： message, and the list must hold no
            // row for the field name.
            Assert.False((bool)m["Success"]);
            Assert.StartsWith("操作失败：", (string)m["Message"]);
            Assert.Empty(w.Json("/SysModule/TDicCfg/ListJsonForGrid", "keywords", field)["rows"]);
        }
    }
}
