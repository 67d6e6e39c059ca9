/*
 * Maintains message categories in ls_messagetype. The category name is the key for updates and
 * deletes, and messageorder sets the display order.
 */
using LS.DAL;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 消息类别 ls_messagetype
    /// </summary>
    public class LSMessageTypeDAO
    {
        /// <summary>
        /// 添加类别
        /// </summary>
        public TransitInfo InsMessageType(string MessageType, int Order)
        {
            return SqlHelper.Run("LSMessageTypeDAO.cs InsMessageType",
                "INSERT INTO ls_messagetype (messagetype, messageorder) VALUES (@p0, @p1)", MessageType, Order);
        }

        /// <summary>
        /// 更新类别的排序
        /// </summary>
        public TransitInfo UpdateMessageType(string MessageType, int Order)
        {
            // Changes every row with that name; an unknown name changes nothing.
            return SqlHelper.Run("LSMessageTypeDAO.cs UpdateMessageType",
                "UPDATE ls_messagetype SET messageorder = @p1 WHERE messagetype = @p0", MessageType, Order);
        }

        /// <summary>
        /// 删除消息类别
        /// </summary>
        public TransitInfo DelMessage(string MessageType)
        {
            return SqlHelper.Run("LSMessageTypeDAO.cs DelMessage", "DELETE FROM ls_messagetype WHERE messagetype = @p0", MessageType);
        }

        /// <summary>
        /// 查询消息类别，按排序
        /// </summary>
        public DataSetInfo SelectMessageType()
        {
            // id breaks ties, so categories with equal order stay in insertion order.
            return SqlHelper.Select("LSMessageTypeDAO.cs SelectMessageType", "SELECT * FROM ls_messagetype ORDER BY messageorder, id");
        }
    }
}
