using LS.DAL_SQL;
using LS.Model;


namespace GARTATRO.BLL
{
    public class LS_Exception
    {
        private datasetinfo dsinfo = new datasetinfo();
        private ls_exception ExceptionDAO = new ls_exception();

        // <summary>
        // 查询异常信息
        // </summary>
        public LS.Model.datasetinfo selectexception()
        {
            // Each call replaces the field with the data-access result, discarding the instance
            // created at construction.
            dsinfo = ExceptionDAO.selectexception();
            return dsinfo;
        }

    }
}
