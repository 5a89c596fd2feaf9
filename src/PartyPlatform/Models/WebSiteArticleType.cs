using System.Web;

namespace ZalraRen.Areas.PartyPlatform.Models
{
    /// <summary>
    /// 文章类型
    /// </summary>
    public class WebSiteArticleType
    {
        /// <summary>
        /// 文章类型id
        /// </summary>
        public string ArticleTypeId { get; set; }

        /// <summary>
        /// 文章类型名称
        /// </summary>
        public string ArticleTypeName { get; set; }

        /// <summary>
        /// 文章类型上级id
        /// </summary>
        public string ArticleTypeParentId { get; set; }

        /// <summary>
        /// 文章类型等级
        /// </summary>
        public string TypeLevel { get; set; }

        /// <summary>
        /// 文章类型是否可选
        /// </summary>
        public bool CanSelected { get; set; }

        /// <summary>
        /// 文章类型路径
        /// </summary>
        public string TypeRoute { get; set; }
    }
}
