using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;

namespace WelraroCloudPlus.Utility
{
    /// <summary>
    /// An article on its way to the party portal (DjWebHost SyncWebSite): DealArticleContentFinal takes the
    /// images that the article's HTML shows from this site's files, carries them in the article and points
    /// their src at the portal's file path; GetArticleJson is what is posted.
    /// </summary>
    public class SyncWebSiteArticle
    {
        readonly string title, summary, thumb, articleTypeId, domainName, userName, webFilePath, content, serverRoot, siteCode;
        string finalContent;
        readonly List<object> files = new List<object>();
        string error = "";

        public SyncWebSiteArticle(string title, string summary, string thumb, string articleTypeId, string domainName, string userName,
            string webFilePath, string content, string serverRoot, string siteCode)
        {
            this.title = title;
            this.summary = summary;
            this.thumb = thumb;
            this.articleTypeId = articleTypeId;
            this.domainName = domainName;
            this.userName = userName;
            this.webFilePath = webFilePath ?? "";
            this.content = content ?? "";
            this.serverRoot = serverRoot;
            this.siteCode = siteCode;
        }

        /// <summary>
        /// Checks the article and gathers its local images (src under this site); false, with GetErrorStr,
        /// when the title or the portal column is missing or an image file is not found.
        /// </summary>
        public bool DealArticleContentFinal()
        {
            files.Clear();
            if (string.IsNullOrEmpty(title)) { error = "文章标题为空！"; return false; }
            Guid type;
            if (!Guid.TryParse(articleTypeId, out type) || type == Guid.Empty) { error = "《" + title + "》未选择门户网站栏目！"; return false; }
            string missing = null;
            finalContent = Regex.Replace(content, "(<img[^>]*?\\ssrc\\s*=\\s*[\"'])([^\"']+)([\"'])", m =>
            {
                string src = m.Groups[2].Value;
                if (missing != null || Regex.IsMatch(src, "^(https?:|data:|//)", RegexOptions.IgnoreCase)) return m.Value;
                string local = Path.Combine(serverRoot, HttpUtility.UrlDecode(src.Split('?')[0]).TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
                if (!File.Exists(local)) { missing = src; return m.Value; }
                string name = Guid.NewGuid().ToString("N") + Path.GetExtension(local);
                files.Add(new { FileName = name, Data = Convert.ToBase64String(File.ReadAllBytes(local)) });
                return m.Groups[1].Value + webFilePath + name + m.Groups[3].Value;
            }, RegexOptions.IgnoreCase);
            if (missing != null) { error = "《" + title + "》的图片未找到：" + missing; return false; }
            return true;
        }

        /// <summary>The article as the portal's SyncWebSite takes it.</summary>
        public string GetArticleJson()
        {
            return JsonConvert.SerializeObject(new
            {
                Title = title,
                Summary = summary,
                Thumb = thumb,
                ArticleTypeId = articleTypeId,
                DomainName = domainName,
                UserName = userName,
                SiteCode = siteCode,
                Content = finalContent ?? content,
                Files = files
            });
        }

        public string GetTitle()
        {
            return title;
        }

        public string GetErrorStr()
        {
            return error;
        }
    }
}
