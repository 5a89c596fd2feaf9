/*
 * Computes paging figures for a result set and builds the ordered list of pager links. The static
 * from clamps a requested page, derives the page count and the record range startIndex..endIndex,
 * and wraps them in an instance. calculateThumbnailList then reads that instance's pageNum and
 * pageCount to produce PageIndexModel entries. The setters change single fields without
 * recomputing the others.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalraRen.Support
{
    public class Pagination
    {
        private int pageNum;
        private int pageCount; // 总页数
        private int totalCount; //总条数
        private int startIndex; // 当前页开始记录号
        private int endIndex; // 当前页结束记录号




        public List<PageIndexModel> pageList { get; set; }

        public Pagination(int pageNum, int pageCount, int totalCount, int startIndex, int endIndex)
        {
            this.pageNum = pageNum;
            this.pageCount = pageCount;
            this.totalCount = totalCount;
            this.startIndex = startIndex;
            this.endIndex = endIndex;
        }

        public int getTotalCount()
        {
            return totalCount;
        }

        public void setTotalCount(int totalCount)
        {
            this.totalCount = totalCount;
        }

        public int getStartIndex()
        {
            return startIndex;
        }

        public void setStartIndex(int startIndex)
        {
            this.startIndex = startIndex;
        }

        public int getEndIndex()
        {
            return endIndex;
        }

        public void setEndIndex(int endIndex)
        {
            this.endIndex = endIndex;
        }

        public int getPageNum()
        {
            return pageNum;
        }

        public void setPageNum(int pageNum)
        {
            this.pageNum = pageNum;
        }

        public int getPageCount()
        {
            return pageCount;
        }

        public void setPageCount(int pageCount)
        {
            this.pageCount = pageCount;
        }

        /// <summary>
        /// Never returns less than 1: page 1 or below gives 1, and page 4 gives 3.
        /// </summary>
        public int getFrontPageNum()
        {
            if (pageNum < 2)
            {
                return 1;
            }
            return pageNum - 1;
        }

        /// <summary>
        /// Stops at pageCount: with 5 pages, page 3 gives 4 and page 5 gives 5.
        /// </summary>
        public int getBackPageNum()
        {
            if (pageNum < pageCount)
            {
                return pageNum + 1;
            }
            return pageNum;
        }

        /**
         * 
         * @param totalSize
         *            必需参数 搜索数据总量
         * @param pageSize
         *            每页显示条数
         * @param pageNum
         *            当前页码
         * @return Pagination
         */
        public static Pagination from(int totalSize, int pageSize, int pageNum)
        {
            // When totalSize is 0 or less, these defaults are kept: pageCount stays 0, the range
            // is empty and pageNum is returned as given, even -1.
            int startIndex = 0;
            int endIndex = totalSize;
            int pageCount = 0;

            if (totalSize > 0)
            { // 如果总条数大于0的情况下
                // A pageNum of -1 asks for the last page, and 0 or any other negative becomes page
                // 1. pageSize must be positive here, or the divisions throw.
                if (pageNum < 1)
                {
                    if (pageNum == -1)
                    {
                        pageNum = getPageCount(totalSize, pageSize);
                    }
                    else
                    {
                        pageNum = 1;
                    }
                }
                // 1.pageCount = totalSize / pageSize + 1 即总记录共有多少页
                pageCount = (totalSize - 1) / pageSize + 1;
                // 2.多余重定向第一页的情况
                if ((pageNum - 1) * pageSize >= totalSize)
                {
                    // A page past the end is pulled back to the last page. With 25 records at 10
                    // per page, pageCount is 24/10+1 = 3, so page 5 (offset 40 ≥ 25) becomes page
                    // 3.
                    pageNum = pageCount;
                }
                // 3.startIndex = (pageNum - 1) * pageSize,即开始索引是页数减去1后乘以每页的大小
                if (totalSize <= pageNum * pageSize)
                {// 如果总大小小于等于 每页大小乘以页数
                    // startIndex is zero-based and inclusive, and endIndex is exclusive. The last
                    // page ends at totalSize, so page 3 of 25 spans 20 to 25, while page 2 spans
                    // 10 to 20.
                    startIndex = (pageNum - 1) * pageSize;
                    endIndex = totalSize;
                }
                else
                {
                    startIndex = (pageNum - 1) * pageSize;
                    endIndex = pageNum * pageSize;
                }
            }

            if (pageCount < 1)
            {
                endIndex = 0;
            }
            // 4.封装Page
            return new Pagination(pageNum, pageCount, totalSize, startIndex, endIndex);
        }

        /// <summary>
        /// Ceiling division, matching from's (totalSize - 1) / pageSize + 1 for positive sizes: 25
        /// at 10 per page gives 3, and 20 gives 2.
        /// </summary>
        private static int getPageCount(int totalSize, int pageSize)
        {
            int pageCount;
            if (totalSize % pageSize == 0)
            {
                pageCount = totalSize / pageSize;
            }
            else
            {
                pageCount = totalSize / pageSize + 1;
            }

            return pageCount;
        }

        /// <summary>
        /// Appends '&amp;pageNum=' and the number to the prefix as it stands, so a prefix of ?1=1
        /// and page 4 give ?1=1&amp;pageNum=4.
        /// </summary>
        private string buildPageUrl(string pageParamName, int pageNum)
        {

            return pageParamName + "&pageNum=" + pageNum + "";
        }

        /// <summary>
        /// Here pageSize is the width of the numbered window, not records per page. The result runs
        /// '&lt;&lt;', 'Previous', the numbers with any ellipses, 'Next', '&gt;&gt;'. Among the
        /// numbered entries, only pageNum's is not linkable.
        /// </summary>
        public List<PageIndexModel> calculateThumbnailList(int pageSize, string pageParamName)
        {
            //声明分页对象的List 来保存页码
            List<PageIndexModel> pageIndexModelList = new List<PageIndexModel>(pageSize + 4);
            string url;
            // 首先判断总页数小于我们规定的缩略条数时,那就没什么分页了,直接打印出所有的页码
            if (pageCount <= pageSize + 1)
            { //如果总页数 小于或等于定义的页数+1
                // With a window of 5 and at most 6 pages, every page is listed, since an ellipsis
                // would hide nothing.
                for (int i = 1; i <= pageCount; i++)
                {
                    url = buildPageUrl(pageParamName, i);
                    //调用分页对象 传入页码
                    PageIndexModel pageModel = new PageIndexModel(i, i.ToString(), !(i == pageNum), url, PageIndexModel.PAGEFLAG_PAGE);
                    //分页的list集合加入这个数据便于测试打印
                    pageIndexModelList.Add(pageModel);
                }
            }
            else
            {//总的页数大于指定的分页数时
                // 设置缩略前后各保持多少页
                int temp = (pageSize - 1) / 2;
                //startIndex ~ endIndex 显示的首页和未尾页的页码
                // 页码不会出现负数和页数大于总页数的情况
                int startIndex = pageNum - temp;
                // The window holds (pageSize - 1) / 2 pages on each side of pageNum: with 20
                // pages, a window of 5 and page 10, it covers 8 to 12.
                int endIndex = pageNum + temp;
                // 处理该特殊情况 异常情况的第一个,当页码小于1时
                if (startIndex < 1)
                {
                    // Near the start, the window is pinned to pages 1 to pageSize, so page 2 gives
                    // 1 to 5.
                    startIndex = 1;
                    endIndex = pageSize;
                }
                else if (endIndex > pageCount)
                { // 再来一个异常的情况 就是startIndex大于我们一个规定的页数时
                    // Near the end, it is pinned to the last pageSize pages, so page 19 of 20
                    // gives 16 to 20.
                    startIndex = pageCount - pageSize + 1;
                    endIndex = pageCount;
                }
                // 最后开始

                // 调用判断是否在第一页
                if (startIndex > 1)
                {
                    // Page 1 is added whenever the window leaves it out. The ellipsis follows only
                    // if page 2 is also outside, so window 8..12 yields 1, ..., 8.
                    url = buildPageUrl(pageParamName, 1);
                    PageIndexModel pageModel = new PageIndexModel(1, "1", !(1 == pageNum), url, PageIndexModel.PAGEFLAG_PAGE);
                    pageIndexModelList.Add(pageModel);
                    // 判断首页后是否 小于1 point
                    // 大于2没小于2证明就是第二页了 就没必要继续打印point(...) 了
                    if (startIndex > 2)
                    {
                        pageIndexModelList.Add(new PageIndexModel(0, "...", false, url, PageIndexModel.PAGEFLAG_PAGE));
                    }
                }
                //调用缩略结果的显示 根据循环来循环出显示的大于 
                for (int i = startIndex; i <= endIndex; i++)
                {
                    url = buildPageUrl(pageParamName, i);
                    PageIndexModel pageModel = new PageIndexModel(i, i.ToString(), !(i == pageNum), url, PageIndexModel.PAGEFLAG_PAGE);
                    pageIndexModelList.Add(pageModel);
                }
                // 显示前俩条的point
                // 因为endIndex是当前页显示在前端的页大小,加上页数和总页
                // 当总页小于endIndex 那么证明你是中间页
                // 例如1,2,``3,4,5,6,``,7,8
                // 这里的point就是```
                if (endIndex < pageCount - 1)
                {
                    // The trailing ellipsis appears only if a page lies between the window and the
                    // last page: window 8..12 of 20 gets it, and window 15..19 goes straight to
                    // 20, which the next step adds.
                    pageIndexModelList.Add(new PageIndexModel(0, "...", false));
                }

                // 如果endIndex小于总页数(例如endIndex=10,pageCount=10) 那就证明截取完了,剩下俩
                // 因为在添加point点后我们还剩下了最后一页需要添加
                // 即pageCount 即1,2,..,3...,9,10
                if (endIndex < pageCount)
                {
                    url = buildPageUrl(pageParamName, pageCount);
                    pageIndexModelList.Add(new PageIndexModel(pageCount, pageCount.ToString(), !(pageCount == pageNum), url, PageIndexModel.PAGEFLAG_PAGE));
                }
            }

            // 添加前一页
            url = buildPageUrl(pageParamName, pageNum - 1);
            // Previous and Next use pageNum - 1 and pageNum + 1 with no bound check, so on page 1
            // Previous targets page 0.
            PageIndexModel previousPage = new PageIndexModel(pageNum - 1, "Previous", true, url, PageIndexModel.PAGEFLAG_PREVIOUS_PAGE);
            previousPage.setPrePage(true);

            // 插入上一页
            pageIndexModelList.Insert(0, previousPage); // 在第一个位置插入上一页


            // 添加下一页
            url = buildPageUrl(pageParamName, pageNum + 1);
            PageIndexModel nextPage = new PageIndexModel(pageNum + 1, "Next", true, url, PageIndexModel.PAGEFLAG_NEXT_PAGE);
            nextPage.setNextPage(true);
            pageIndexModelList.Add(nextPage);


            // 添加首页
            url = buildPageUrl(pageParamName, 1);
            // Inserted at index 0 after 'Previous', '<<' ends up first. Its URL targets page 1,
            // while its index holds pageNum - 1.
            PageIndexModel firstPage = new PageIndexModel(pageNum - 1, "<<", true, url, PageIndexModel.PAGEFLAG_FIRST_PAGE);
            firstPage.setPrePage(true);

            // 插入首页
            pageIndexModelList.Insert(0, firstPage); // 在第一个位置插入首页


            // 添加尾页
            url = buildPageUrl(pageParamName, pageCount);
            // Appended after 'Next', '>>' ends up last. Its URL targets pageCount, while its index
            // holds pageNum + 1.
            PageIndexModel lastPage = new PageIndexModel(pageNum + 1, ">>", true, url, PageIndexModel.PAGEFLAG_LAST_PAGE);
            lastPage.setNextPage(true);
            pageIndexModelList.Add(lastPage);

            //返回分页对象List
            return pageIndexModelList;
        }
    }
}
