namespace Common.Utility
{
    /// <summary>A user id written as JSON ({"userid": ...}), the body of WeChat Work's user/convert_to_openid.</summary>
    public class UserIdBody<T>
    {
        public T userid { get; set; }
        public UserIdBody(T userid) { this.userid = userid; }
    }
}
