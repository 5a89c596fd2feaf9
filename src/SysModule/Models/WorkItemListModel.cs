/*
 * Carries data for a work-item view: pending items and finished items lists, plus a keyword string
 * and a sort-field string passed along with them.
 */
using ZalraRen.Data;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Areas.SysModule.Models
{
    public  class WorkItemListModel
    {
        [Display(Name = "待办事项")]
        public List<TWorkItemList> workItemList { get;set; }
        [Display(Name = "已办事宜")]
        public List<FinishWorkList> finishWorkList { get; set; }

        public string keyWords { get; set; }
        public string orderField { get; set; }
    }
}
