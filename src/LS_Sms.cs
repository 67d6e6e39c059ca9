/*
 * Reads and saves SMS settings through ls_smsDAO, decrypting the stored password when settings are
 * read by status.
 */
using System;
using LS.Model;
using LS.DAL_SQL;

namespace GARTATRO.BLL
{
    public class LS_Sms
    {
        ls_configstring configstringDAO = new ls_configstring();
        ls_smsDAO smsDAO = new ls_smsDAO();
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();

        public datasetinfo selectsmsset()
        {
            dsinfo = smsDAO.selectsmsset();
            return dsinfo;
        }

        public datasetinfo selectsmsset(string strsmsname)
        {
            dsinfo = smsDAO.selectsmsset(strsmsname);
            return dsinfo;
        }

        public datasetinfo selectsmsset_status(string status)
        {
            dsinfo = smsDAO.selectsmsset_status(status);
            // A null DataSet is passed back as it is, without decryption.
            if (dsinfo.ds == null)
            {
                return dsinfo;
            }

            // Table 0 must exist. Only the first row's passwd is decrypted, in place in the
            // returned DataSet, using the key bytes from Decryppassting. A blank passwd is left
            // unchanged.
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                if (dsinfo.ds.Tables[0].Rows[0]["passwd"].ToString().Trim() != "")
                {
                    byte[] encryKey = configstringDAO.Decryppassting();
                    //进行解密
                    dsinfo.ds.Tables[0].Rows[0]["passwd"] = configstringDAO.DecryDatasting(dsinfo.ds.Tables[0].Rows[0]["passwd"].ToString(), encryKey);  //解密
                }
            }
            return dsinfo;
        }

        public transitinfo updatesmsset(string userid, string passwd, string status, string channel, string sign, string smsname)
        {
            // This method does not encrypt passwd; it is passed on exactly as given.
            trinfo = smsDAO.updatesmsset(userid, passwd, status, channel, sign,smsname);

            return trinfo;
        }
    }
}
