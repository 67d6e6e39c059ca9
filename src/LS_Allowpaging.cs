/*
 * Turns a record count, a page size and a requested page into paging data: Allowpage gives the
 * zero-based offset of the first record on the page, and AllowpageList gives HTML for a row of
 * page links. Both round the page count up and clamp the requested page into range first. Errors
 * are caught, logged through ls_exception and reported as nException = 1. A successful call leaves
 * nException at -1, so callers test for values above zero.
 */
using System;
using LS.Model;
using LS.DAL_SQL;
using System.Text;

namespace GARTATRO.BLL
{
    public class LS_Allowpaging
    {
        /// <summary>
        /// Every Allowpage call on this instance returns this same object, so a later call
        /// overwrites what an earlier caller received.
        /// </summary>
        private allowpaging paging = new allowpaging();
        public allowpaging Allowpage(int nRecCount, int Record_Per_Page, int nPage)
        {
            paging.nException = -1;  //成功返回0；失败返回1；
            int nPageCount;
            int nPageStart = 0;
            try
            {
                if (nRecCount > 0)
                {
                    // Rounds up: 23 records at 10 per page give 2 full pages and a remainder of 3,
                    // so 3 pages. A page size of 0 throws here and ends in the catch block.
                    nPageCount = nRecCount / Record_Per_Page;
                    if ((nRecCount % Record_Per_Page) > 0)
                    {
                        nPageCount++;
                    }
                    if (nPage < 1)
                    {
                        nPage = 1;
                    }
                    if (nPage > nPageCount)
                    {
                        nPage = nPageCount;
                    }

                    // With 3 pages and nPage 5, nPage is clamped to 3 and the offset is 10 * 2 =
                    // 20. With no records the offset stays 0.
                    nPageStart = Record_Per_Page * (nPage - 1);
                }

                paging.nPageStart = nPageStart;
            }
            catch (Exception eError)
            {
                ls_exception insex = new ls_exception();
                insex.insexception("LS_Allowpaging.cs Allowpage 3", eError.Message);
                paging.nException = 1;  //成功返回0；失败返回1；
                return paging;
            }

            return paging;
        }

        public allowpaging AllowpageList(int nRecCount, int Record_Per_Page, int nPage, string strPageName, string strConditions)
        {
            // A new local object that hides the field, so AllowpageList shares no state with
            // Allowpage.
            allowpaging paging = new allowpaging();
            paging.nException = -1;  //成功返回0；失败返回1；
            int nPageCount;
            string strHtml = "";
            StringBuilder resultHtml = new StringBuilder();
            int nPageC, nPageS, j;

            try
            {
                if (nRecCount > 0)
                {
                    nPageCount = nRecCount / Record_Per_Page;
                    if ((nRecCount % Record_Per_Page) > 0)
                    {
                        nPageCount++;
                    }
                    if (nPage < 1)
                    {
                        nPage = 1;
                    }
                    if (nPage > nPageCount)
                    {
                        nPage = nPageCount;
                    }

                    // nPageC is the centre and nPageS the end of a window of up to five links,
                    // from nPageC - 2 to nPageS, shifted near either end to stay inside the page
                    // range. With 10 pages, page 5 shows 3 to 7, page 1 shows 1 to 5, and page 10
                    // shows 6 to 10.
                    nPageC = nPage;
                    nPageS = nPage + 2;
                    if (nPage < 3)
                    {
                        nPageC = 3;
                        if (nPageS > nPageCount - 1)
                        {
                            nPageS = nPageCount;
                        }
                        else
                        {
                            if ((nPageC + 2) > nPageCount)
                            {
                                nPageS = nPageCount;
                            }
                            else
                            {
                                nPageS = nPageC + 2;
                            }
                        }
                    }
                    if (nPage > (nPageCount - 2))
                    {
                        nPageS = nPageCount;
                        nPageC = nPageS - 2;
                        // Keeps the loop start nPageC - 2 at 1 when there are fewer than five
                        // pages. With 2 pages and nPage 1, the window becomes 1 to 2.
                        if (nPageC < 3)
                        {
                            nPageC = 3;
                        }
                    }
                    for (j = (nPageC - 2); j <= nPageS; j++)
                    {
                        // strConditions is placed verbatim between '?' and Record_Per_Page, so a
                        // non-empty value must end with its own separator.
                        resultHtml.Append("<a href = '" + strPageName + "?" + strConditions + "Record_Per_Page=" + (Record_Per_Page) + "&page=" + j + "'>");
                        if (j == nPage)
                        {
                            resultHtml.Append("<b >[" + j + "]</b>");
                        }
                        else
                        {
                            resultHtml.Append("[" + j + "]");
                        }
                        resultHtml.Append("</a> &nbsp;");
                    }
                    strHtml = Convert.ToString(resultHtml);

                    // With more than five pages, a page-1 link is prepended when page 1 lies
                    // outside the window, and a last-page link is appended likewise, each joined
                    // with "...". Page 5 of 10 gives [1] ... [3] to [7] ... [10].
                    if (nPageCount > 5)
                    {
                        if (nPage > 3)//1之后有 …
                        {
                            strHtml = "<a href =" + strPageName + "?" + strConditions + "Record_Per_Page=" + Record_Per_Page + "&page=1>[1]</a> ... " + strHtml;
                        }
                        if (nPage < (nPageCount - 2))//最后的 … 之前
                        {
                            strHtml = strHtml + "... <a href =" + strPageName + "?" + strConditions + "Record_Per_Page=" + Record_Per_Page + "&page=" + nPageCount + ">[" + nPageCount + "]</a>";
                        }
                    }
                }

                paging.strHtml = strHtml;
            }
            catch (Exception eError)
            {
                ls_exception insex = new ls_exception();
                insex.insexception("LS_Allowpaging.cs Allowpage", eError.Message);
                paging.nException = 1;  //成功返回0；失败返回1；
                return paging;
            }

            return paging;
        }

    }

}
