/*
 * Lists answer items for jqGrid, filtered by keywords and by any of paper, answer card, question
 * and user, or by just one card or one user. It also counts items by correctness. Filters go
 * through BaseBll's KeyWords and Find, and the single-key lists go through FindListByFK with the
 * reference property's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamTestAnswerItemBll : IBaseBll<KExamTestAnswerItem>
    {
        IList<KExamTestAnswerItem> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string paperId, string testCardId, string questionId, string userId);
        IList<KExamTestAnswerItem> FindListByForeignKeys3(ref JqGridParam jqgridparam, string testCardId);
        IList<KExamTestAnswerItem> FindListByForeignKeys4(ref JqGridParam jqgridparam, string userId);
        int GetQuestionCountByIsRight(string isRight);
    }

    public class KExamTestAnswerItemBll : BaseBll<KExamTestAnswerItem>, IKExamTestAnswerItemBll
    {
        /// <summary>The answers with the keywords, of the paper, answer card, question and user when given.</summary>
        public IList<KExamTestAnswerItem> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string paperId, string testCardId, string questionId, string userId)
        {
            var f = KeyWords(keywords);
            // Each given id adds an and-condition on the id of that reference. Paper, card and
            // question ids are ints and the user id is a Guid; text of the wrong form throws.
            if (!string.IsNullOrEmpty(paperId)) f.And("x.PaperId.id = :paper", "paper", int.Parse(paperId));
            if (!string.IsNullOrEmpty(testCardId)) f.And("x.TestCardID.id = :card", "card", int.Parse(testCardId));
            if (!string.IsNullOrEmpty(questionId)) f.And("x.QuestionId.id = :question", "question", int.Parse(questionId));
            if (!string.IsNullOrEmpty(userId)) f.And("x.UserId.id = :user", "user", Guid.Parse(userId));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The answers of one answer card.</summary>
        public IList<KExamTestAnswerItem> FindListByForeignKeys3(ref JqGridParam jqgridparam, string testCardId)
        {
            // The property name is passed as text, spelled TestCardID with capital ID as in the
            // filter above.
            return FindListByFK(ref jqgridparam, "TestCardID", testCardId);
        }

        /// <summary>The answers of one user.</summary>
        public IList<KExamTestAnswerItem> FindListByForeignKeys4(ref JqGridParam jqgridparam, string userId)
        {
            return FindListByFK(ref jqgridparam, "UserId", userId);
        }

        /// <summary>How many answers there are: all of them for "", the right ones for "1", the wrong ones otherwise.</summary>
        public int GetQuestionCountByIsRight(string isRight)
        {
            // For example, "1", "true" or "TRUE" count right answers, while "0", "false" or "no"
            // count wrong ones.
            var q = string.IsNullOrEmpty(isRight)
                ? Session.CreateQuery("select count(*) from KExamTestAnswerItem x")
                : Session.CreateQuery("select count(*) from KExamTestAnswerItem x where x.IsRight = :right").SetParameter("right", isRight == "1" || isRight.ToLower() == "true");
            // The count comes back as a 64-bit number and is narrowed to an int.
            return Convert.ToInt32(q.UniqueResult());
        }
    }
}
