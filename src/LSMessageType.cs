/*
 * Keeps message categories by passing list, delete and write requests to LSMessageTypeDAO. Before
 * writing, it counts existing rows to choose between updating and inserting.
 */
using LS.Model;
using LS.DAL_SQL;

namespace GARTATRO.BLL
{
    public class LSMessageType
    {
        /// <summary>
        /// Reassigned by both write methods and returned to the caller.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        private readonly LSMessageTypeDAO MessagetypeDAO = new LSMessageTypeDAO();
        private readonly LSPublicClassDAO  LsPublicClassDAO= new LSPublicClassDAO();


        /// <summary>
        /// 更新添加类别
        /// </summary>
        /// <param name="MessageType">类别</param>
        /// <param name="Order">排序</param>
        /// <returns></returns>
        public TransitInfo UpdateMessageType(string MessageType, int Order)
        {
            // When ls_messagetype already has a row whose messagetype equals the given name, only
            // that category's order is updated. Otherwise a new category is inserted with the
            // given order.
            if (LsPublicClassDAO.Rows("ls_messagetype", "messagetype", MessageType) > 0)
            {
                trinfo = MessagetypeDAO.UpdateMessageType(MessageType, Order);
            }
            else
            {
                trinfo = MessagetypeDAO.InsMessageType(MessageType, Order);

            }
            return trinfo;

        }

        /// <summary>
        /// 删除消息类别
        /// </summary>
        /// <param name="MessageType">类别</param>
        public TransitInfo DelMessage(string MessageType)
        {
            trinfo = MessagetypeDAO.DelMessage(MessageType);
            return trinfo;
        }

        /// <summary>
        /// 查询消息类别
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectMessageType()
        {

            return MessagetypeDAO.SelectMessageType();
        }
    }
}
