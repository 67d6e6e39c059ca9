/*
 * Business-layer pass-through that fetches exception records through LSExceptionDAO and returns
 * its DataSetInfo as is.
 */
using LS.DAL_SQL;
using LS.Model;


namespace GARTATRO.BLL
{
    public class LS_Exception
    {
        private DataSetInfo dsinfo = new DataSetInfo();
        private LSExceptionDAO ExceptionDAO = new LSExceptionDAO();

        // <summary>
        // 查询异常信息
        // </summary>
        public LS.Model.DataSetInfo selectexception()
        {
            // Each call replaces the dsinfo field, so the instance keeps only the latest result.
            dsinfo = ExceptionDAO.SelectException();
            return dsinfo;
        }

    }
}
