namespace LS.Model
{
    /// <summary>
    /// 事务结果：StrException 为 null 表示成功
    /// </summary>
    public class TransitInfo
    {
        public string StrException { get; set; }

        public int RowsCount { get; set; }
    }
}
