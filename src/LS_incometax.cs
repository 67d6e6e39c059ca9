/*
 * Turns three numeric strings into one amount and applies a progressive bracketed rate to it,
 * returning the tax as a double.
 */
using LS.Model;
using LS.DAL;

namespace GARTATRO.BLL
{
    public class LS_incometax
    {
        public double incometax(string strShouru, string strBaoxian, string strQizheng)
        {
            // double.Parse throws on null or non-numeric text; the taxable amount is the first
            // value minus the other two.
            double shuijin = double.Parse( strShouru) - double.Parse( strBaoxian) - double.Parse( strQizheng);

            // Each bracket subtracts a constant so results meet at the bounds, e.g. 1500 gives 45
            // either way; 3000 gives 3000*0.1-105=195.
            if (shuijin <= 0)
                return 0;
            else if (shuijin <= 1500)
                return shuijin * 0.03;
            else if (shuijin <= 4500)
                return shuijin * 0.1 - 105;
            else if (shuijin <= 9000)
                return shuijin * 0.2 - 555;
            else if (shuijin <= 35000)
                return shuijin * 0.25 - 1005;
            else if (shuijin <= 55000)
                return shuijin * 0.3 - 2755;
            else if (shuijin <= 80000)
                return shuijin * 0.35 - 5505;
            else
                return shuijin * 0.45 - 13505;
        }
    }
}
