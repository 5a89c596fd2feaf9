namespace Common.Utility
{
    /// <summary>Three values written as JSON (an answer of the mobile Web API: success, code, data).</summary>
    public class dt<T1, T2, T3>
    {
        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }
        public T3 Item3 { get; set; }
        public dt(T1 item1, T2 item2, T3 item3) { Item1 = item1; Item2 = item2; Item3 = item3; }
    }

    /// <summary>A user id written as JSON ({"userid": ...}), the body of WeChat Work's user/convert_to_openid.</summary>
    public class sm<T>
    {
        public T userid { get; set; }
        public sm(T userid) { this.userid = userid; }
    }
}
