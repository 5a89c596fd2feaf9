/*
 * Holds an author's and department's identifiers and names, with a count and a fractional total.
 */
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class AuthorAndNumber
    {
        public string AuthorID;
        public string Author;
        public string DeptName;
        public string DeptID;
        public int number;
        public double integral;
    }
}
