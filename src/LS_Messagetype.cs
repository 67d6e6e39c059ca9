/*
 * Business-layer wrapper over a message-type data access object: each public method forwards to it
 * and returns its result, and the save method checks whether the type exists to choose between
 * update and insert. Results pass through the shared instance fields trinfo and dsinfo, so each
 * call replaces the result the instance held before.
 */
using GARTATRO.DAL_SQL;
using GARTATRO.Model;

namespace GARTATRO.BLL
{
    public class LS_Messagetype
    {
        ls_permissionDAO permissionDAO = new ls_permissionDAO();
        ls_publicclass publicclassDAO = new ls_publicclass();

        datasetinfo dsinfo = new datasetinfo();

        LS_Departmentandpost departmentBLL = new LS_Departmentandpost();

        transitinfo trinfo = new transitinfo();
        ls_messagetypeDAO messagetypeDAO = new ls_messagetypeDAO();
        /*录入或修改消息类型*/
        public transitinfo updatemessagetype(string messagetype, int norder)
        {

            trinfo = messagetypeDAO.selectconn(messagetype);
            // A lookup error is returned as it is, so neither the update nor the insert runs.
            if (trinfo.strException != null)
            {
                return trinfo;
            }
            // A positive row count means the type is already stored, so only its order is updated;
            // zero rows leads to an insert.
            if (trinfo.rowscount > 0)
            {
                trinfo = messagetypeDAO.updatemessagetype(messagetype, norder);
            }
            else
            {
                trinfo = messagetypeDAO.insmessagetypet(messagetype, norder);
            }
            return trinfo;
        }
        /*删除消息类型*/
        public transitinfo delmessage(string messagetype)
        {
            trinfo = messagetypeDAO.delmessage(messagetype);
            return trinfo;
        }
        /*查询消息类型*/
        public datasetinfo selectmessagetype()
        {
            dsinfo = messagetypeDAO.selectmessagetype();
            return dsinfo;
        }
        /*查询是否存在*/
        public transitinfo selectconn(string messagetype)
        {
            trinfo = messagetypeDAO.selectconn(messagetype);
            return trinfo;
        }
}
}
