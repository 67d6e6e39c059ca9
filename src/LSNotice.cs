using System.Linq;
using System.Data;

using LS.DAL_SQL;
using LS.Model;


namespace GARTATRO.BLL
{
    /// <summary>
    /// Every method passes its arguments straight to LSNoticeDAO. Nothing is validated or clamped
    /// here, so paging values, ids and department names reach the data layer as given.
    /// </summary>
    public class LSNotice
    {
        private readonly LSNoticeDAO NoticeDAO = new LSNoticeDAO();
        private TransitInfo trinfo = new TransitInfo();

        /// <summary>
        ///  查询单一项目的公告数据
        /// </summary>
        /// <param name="Id">项目标识</param>
        /// <returns></returns>
        public DataSetInfo SelectNotice(string Id)
        {
            return NoticeDAO.SelectNotice(Id);
        }

        /// <summary>
        ///  获取已上传的公告附件名
        /// </summary>
        /// <param name="Id">公告主键</param>
        /// <returns></returns>
        public string GetAttachment(string Id)
        {
            return NoticeDAO.GetAttachment(Id);
        }

        /// <summary>
        ///  查询公告数据
        /// </summary>
        /// <param name="PageNum">页数</param>
        /// <param name="PageRows">行数</param>
        /// <param name="Department">部门名称</param>
        /// <returns></returns>
        public DataTable Select(int PageNum, int PageRows, string Department)
        {
            return NoticeDAO.Select(PageNum, PageRows, Department);
        }

        /// <summary>
        /// 查询发布公告数据
        /// </summary>
        /// <param name="PageNum">页数</param>
        /// <param name="PageRows">行数</param>
        /// <param name="ManagerId">管理员标识</param>
        /// <returns></returns>
        public DataTable SelectM(int PageNum, int PageRows, string ManagerId)
        {
            return NoticeDAO.SelectM(PageNum, PageRows, ManagerId);
        }

        /// <summary>
        ///  添加公告数据
        /// </summary>
        /// <param name="NoticeTitle">标题</param>
        /// <param name="NoticeContent">公告内容</param>
        /// <param name="Department">部门名称</param>
        /// <param name="NoticeManages">审核人</param>
        /// <param name="ManagerId">管理员标识</param>
        /// <param name="NoviceView">公告可见范围：是否仅对单一应用可见，多应用公告参照部门名称</param>
        /// <returns></returns>
        public int InsNotice(string NoticeTitle, string NoticeContent, string Department, string NoticeManages, string ManagerId, string NoviceView)
        {
            return NoticeDAO.InsNotice(NoticeTitle, NoticeContent, Department, NoticeManages, ManagerId, NoviceView);
        }

        /// <summary>
        ///  更新发布公告
        /// </summary>
        /// <param name="Id">公告主键</param>
        /// <param name="NoticeTitle">公告标题</param>
        /// <param name="NoticeContent">公告内容</param>
        /// <param name="Department">公告部门名称</param>
        /// <param name="NoticeManages">审核人</param>
        /// <param name="ManagerId">发布管理员标识</param>
        /// <param name="NoviceView">公告可见范围：是否仅对单一应用可见，多应用公告参照部门名称</param>
        /// <returns></returns>
        public TransitInfo Up(int Id, string NoticeTitle, string NoticeContent, string Department, string NoticeManages, string ManagerId, string NoviceView)
        {
            return NoticeDAO.Up(Id, NoticeTitle, NoticeContent, Department, NoticeManages, ManagerId, NoviceView);
        }

        /// <summary>
        ///  删除公告信息
        /// </summary>
        /// <param name="Id">公告主键</param>
        /// <returns></returns>
        public TransitInfo DelNotice(string Id)
        {
            // The result is also kept in the trinfo field, which later calls on this instance
            // overwrite.
            trinfo = NoticeDAO.DelNotice(Id);
            return trinfo;
        }

        /// <summary>
        /// 更新上传的公告附件
        /// </summary>
        /// <param name="Id">公告主键</param>
        /// <param name="Att">已上传附件名</param>
        /// <returns></returns>
        public TransitInfo Up(string Id, string Att)
        {
            return NoticeDAO.Up(Id, Att);
        }
    }
}
