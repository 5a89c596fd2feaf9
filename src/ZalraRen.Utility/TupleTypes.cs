namespace ZalraRen.Utility
{
    /// <summary>A pair (id, name) written as JSON: a role of a user.</summary>
    public class rw<T1, T2>
    {
        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }
        public rw(T1 item1, T2 item2) { Item1 = item1; Item2 = item2; }
    }

    /// <summary>A pair (id, name) written as JSON: an organization of a user.</summary>
    public class uz<T1, T2>
    {
        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }
        public uz(T1 item1, T2 item2) { Item1 = item1; Item2 = item2; }
    }
}
