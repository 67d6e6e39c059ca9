/*
 * Declares an empty class with no state and only a parameterless constructor.
 */
namespace GARTATRO.BLL
{
    public class LsUpDate
    {
        public LsUpDate()
        {
        }
    }
}
