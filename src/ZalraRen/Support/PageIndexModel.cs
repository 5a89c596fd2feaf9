/*
 * Describes one pager entry: the page it targets, its display text, whether it is clickable, its
 * URL and a kind flag. Pagination.calculateThumbnailList builds lists of these. It marks the
 * 'Previous' and '<<' entries with prePage, and the 'Next' and '>>' entries with nextPage.
 */
using System;

namespace ZalraRen.Support
{
    public class PageIndexModel
    {  // 首页

        /// <summary>
        /// These flags tell navigation entries apart from ordinary numbered ones. A model made with
        /// the three-argument constructor keeps flag at 0, which matches none of them.
        /// </summary>
        public const short PAGEFLAG_FIRST_PAGE = 1;
        // 上一页
        public const short PAGEFLAG_PREVIOUS_PAGE = 2;
        // 下一页
        public const short PAGEFLAG_NEXT_PAGE = 3;
        // 尾页
        public const short PAGEFLAG_LAST_PAGE = 4;
        // 普通页码
        public const short PAGEFLAG_PAGE = 5;

        public int index; //页码号,如果是上一页或下一页,该属性为上一页或下一页的页码号
        public string text; //链接显示内容,数字或者上一页或下一页
        public Boolean link = true; //true,可链接; false,不可链接
        public string url; //链接地址
        public short flag { get; set; }
        public bool nextPage = false;
        public bool prePage = false;

        public PageIndexModel(int index, string text, Boolean link, string url, short flag)
        {
            this.index = index;
            this.text = text;
            this.link = link;
            this.url = url;
            this.flag = flag;
        }

        /// <summary>
        /// Leaves url null and flag 0; Pagination uses this constructor for the trailing
        /// non-clickable ellipsis.
        /// </summary>
        public PageIndexModel(int index, string text, Boolean link)
        {
            this.index = index;
            this.text = text;
            this.link = link;
        }

        public int getIndex()
        {
            return index;
        }

        public string getText()
        {
            return text;
        }

        public Boolean isLink()
        {
            return link;
        }

        public string getUrl()
        {
            return url;
        }

        public void setUrl(string url)
        {
            this.url = url;
        }

        public void setNextPage(Boolean nextPage)
        {
            this.nextPage = nextPage;
        }

        public bool isNextPage()
        {
            return this.nextPage;
        }

        public void setPrePage(Boolean prePage)
        {
            this.prePage = prePage;
        }

        public bool isPrePage()
        {
            return this.prePage;
        }

    }
}
