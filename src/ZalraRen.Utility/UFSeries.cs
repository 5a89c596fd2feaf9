namespace ZalraRen.Utility
{
    /// <summary>A point of a chart series: its value and its name (a pie slice), serialised as it is.</summary>
    public class UFSeries<T1, T2>
    {
        public T1 value { get; set; }
        public T2 name { get; set; }

        public UFSeries(T1 value, T2 name)
        {
            this.value = value;
            this.name = name;
        }
    }
}
