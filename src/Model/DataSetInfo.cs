using System.Data;

namespace LS.Model
{
    /// <summary>
    /// 查询结果：Ds 的第一张表为数据，StrException 为 null 表示成功
    /// </summary>
    public class DataSetInfo
    {
        public DataSet Ds { get; set; }

        public string StrException { get; set; }

        public string StrStaffNum { get; set; }

        public int DsRowsCount { get; set; }
    }
}
