using LS.Model;
using LS.DAL_SQL;
namespace GARTATRO.BLL
{ 
    /// <summary>
    /// System code table control
    /// </summary>
    public class LSCode
    {
        /// <summary>
        /// These result holders are instance fields, so each insCode call overwrites them.
        /// </summary>
        DataSetInfo dsinfo = new DataSetInfo();
        TransitInfo trinfo = new TransitInfo();
        lscodeDAO lscodeDAO = new lscodeDAO();
        /// <summary>
        /// Access to all the system code table
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectCode()
        {
            return lscodeDAO.SelectCode();
        }
        /// <summary>
        /// Access to the specified type of code table
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectCode(string codetype)
        {
            return lscodeDAO.SelectCode(codetype);
        }

        /// <summary>
        /// Do system code modifications were added operation
        /// </summary>
        /// <returns></returns>
        public TransitInfo insCode(string codetype, int codewidth, int fontsize, int space, int codeorder)
        {
            // Saving is an upsert: the type is looked up first, so an existing setting is updated
            // and a missing one added.
            dsinfo = lscodeDAO.SelectCode(codetype);
            // A failed lookup hands its error back in the result, and nothing is written.
            if (dsinfo.StrException != null)
            {
                trinfo.StrException = dsinfo.StrException;
                return trinfo;
            }
            // One or more matching rows means update; zero rows means insert.
            if (dsinfo.Ds.Tables[0].Rows.Count > 0)
            {
                trinfo = lscodeDAO.upCode(codetype, codewidth, fontsize, space, codeorder);
            }
            else {
                trinfo = lscodeDAO.insCode(codetype, codewidth, fontsize, space, codeorder);
            }
             
            return trinfo;
        }
        /// <summary>
        /// Delete the system code table
        /// </summary>
        /// <param name="codetype"></param>
        /// <returns></returns>
        public TransitInfo delCode(string codetype)
        {
            return lscodeDAO.delCode(codetype);
        }
    }
}
