using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Lorvobex.Group
{
    /// <summary>
    /// 程序的几种属性以及全局性的方法
    /// </summary>
    public class LorvobexVersion
    {
        /// <summary>
        /// Every member is static, so an instance holds no state of its own.
        /// </summary>
        public LorvobexVersion()
        {
        }

        /// <summary>
        /// The name and version are sent as query parameters to the authorization service, while
        /// the three build values are only displayed on the pages.
        /// </summary>
        private static string _mName = "tgroup";
        private static string _mVersion = "1.3.6";
        private static string _BuildName = "玩转点点通社区系统";
        private static string _BuildVersion = "1.3.6";
        private static string _BuildDate = "2015年6月1日";

        /// <summary>
        /// 版权授权
        /// </summary>
        /// <returns></returns>
        private static int GetSubmit()
        {
            // Stays 0 for local addresses and for any failure, so a timeout or an unreachable
            // service never sets the disabled flag.
            int mReturn = 0;
            try
            {
                string mClientDomain = LorvobexFunction.GetClientDomain();
                if ((mClientDomain.IndexOf("localhost") < 0) & (mClientDomain.IndexOf("192.168.") < 0) & (mClientDomain.IndexOf("127.0.0.1") < 0))
                {
                    string mUrl = "http://auth.lorvobex.example/getauth.aspx?AuthDomain=" + mClientDomain + "&SoftName=" + _mName + "&SoftVersion=" + _mVersion;
                    string mResult = "";
                    //解决连接远程链接超时问题
                    System.Net.HttpWebRequest mRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(mUrl);
                    // Limits the wait to 3500 ms; a timeout throws, is caught below, and the
                    // method returns 0.
                    mRequest.Timeout = 3500;
                    System.Net.WebResponse mResponse = mRequest.GetResponse();
                    System.IO.StreamReader stm = new System.IO.StreamReader(mResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                    mResult = stm.ReadToEnd();
                    stm.Close();
                    stm.Dispose();
                    //解决返回代码含有HTML代码的情况
                    mResult = mResult.Replace("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />", "").Trim();
                    // A body that is not an integer throws a FormatException, which is caught, and
                    // the result stays 0.
                    mReturn = Convert.ToInt32(mResult);
                }
            }
            catch
            {
            }
            return mReturn;
        }

        #region 系统主页面
        /// <summary>
        /// 系统主页面：框架、菜单
        /// </summary>
        /// <returns></returns>
        public static string SysMain()
        {
            string mReturn = "";
            try
            {
                mIsDisable = GetSubmit();
                mReturn += "<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n";
                mReturn += "<head>\n";
                mReturn += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n";
                mReturn += "<title>" + _BuildName + " -Powered by lorvobex.example</title>\n";
                mReturn += "<link href=\"skin/syscss.css\" rel=\"stylesheet\" type=\"text/css\" />\n";
                mReturn += "<script type=\"text/javascript\"  src=\"../common/jquery.js\"></script>\n";
                mReturn += "<script type=\"text/javascript\"  src=\"skin/sysmain.js\"></script>\n";
                mReturn += "</head>\n";
                mReturn += "<body>\n";
                mReturn += "<table width=\"100%\"  height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                mReturn += "<tr>\n";
                mReturn += "<td align=\"center\" class=\"theader\"><img src=\"skin/logo.png\" width=\"135\" height=\"35\"></td>\n";
                mReturn += "<td class=\"theader\">";
                // Needs a "tUser" cookie with a "tUserName" value; if either is missing, the null
                // access jumps to the catch, which writes the error and ends the response.
                mReturn += "<div class=\"tleft\"><strong>" + System.Web.HttpUtility.HtmlEncode(System.Web.HttpContext.Current.Request.Cookies["tUser"]["tUserName"].ToString()) + "</strong>&nbsp;[&nbsp;<a href=\"javascript:mgoto();\" onClick=\"javascript:murl('','sysHome.aspx');\" >首页</a>，<a href=\"javascript:mgoto();\" onClick=\"javascript:murl('','System/ModifyPass.aspx');\" >修改密码</a>，<a href=\"javascript:mgoto();\" onClick=\"window.location.href='sysQuit.aspx';return false;\" >退出</a>&nbsp;]&nbsp;</div>";
                mReturn += "<div class=\"tright\"><script language=\"JavaScript\" type=\"text/JavaScript\" src=\"skin/sysdate.js\"></script></div>";
                mReturn += "</td>\n";
                mReturn += "</tr>\n";
                mReturn += "<tr>\n";
                mReturn += "<td valign=\"top\" class=\"tsidebar\">\n";
                mReturn += "<ul class=\"tnav\" id=\"LeftMenu\">\n";
                XmlDocument dom = new XmlDocument();
                // The leading slash makes MapPath resolve from the application root rather than
                // from the current page's folder.
                dom.Load(System.Web.HttpContext.Current.Server.MapPath("/xml/navconfig.config"));
                XmlNodeList nodelist = dom.SelectNodes("/navset/subnav");
                foreach (XmlNode node in nodelist)
                {
                    // Each subnav node needs navst, navlink, navicon and navtitle children, and a
                    // missing one throws. A navst of 1 inserts a separator line before that item.
                    if (Convert.ToInt32(node["navst"].InnerText.ToString()) == 1)
                    {
                        mReturn += "<li  class=\"tline\"></li>\r\n";
                    }
                    // The link text becomes the argument to the client-side murl function, and the
                    // icon is drawn as a left-aligned background image.
                    mReturn += "<li><a href=\"javascript:mgoto();\" onClick=\"murl(this,'" + node["navlink"].InnerText + "');\" onFocus=\"this.blur();\"><span style=\"background-image: url(" + node["navicon"].InnerText + ");background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;display:inline-block;\">" + node["navtitle"].InnerText + "</span></a></li>\r\n";
                }
                mReturn += "</ul>\n";
                mReturn += "</td>\n";
                // The content frame is named divMain and first loads sysHome.aspx.
                mReturn += "<td class=\"tcontent\"><iframe src=\"sysHome.aspx\" style=\"width:100%;height:100%\" frameborder=\"0\"  id=\"divMain\" name=\"divMain\" scrolling=\"auto\"></iframe></td>\n";
                mReturn += "</tr>\n";
                mReturn += "</table>\n";
                mReturn += "</body>\n";
                mReturn += "</html>\n";
            }
            catch (Exception ex)
            {
                // Writes the exception message and ends the response, so the empty string returned
                // below is not rendered.
                System.Web.HttpContext.Current.Response.Write("[尊重创新]<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return mReturn;
        }
        #endregion

        #region 系统首页
        /// <summary>
        /// 系统首页：版本、授权、产品ID、升级提示
        /// </summary>
        /// <returns></returns>
        public static string SysHome()
        {
            string mReturn = "";
            try
            {
                mReturn += "<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n";
                mReturn += "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n";
                mReturn += "<head>\n";
                mReturn += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n";
                mReturn += "<title>" + _BuildName + "</title>\n";
                mReturn += "<style type=\"text/css\">\n";
                mReturn += "<!--\n";
                mReturn += "body{font-size: 12px;color: #333333;margin:0px;}\n";
                mReturn += "a {color:#009900;text-decoration: none;}\n";
                mReturn += "a:hover {text-decoration: underline;}\n";
                mReturn += "-->\n";
                mReturn += "</style>\n";
                mReturn += "</head>\n";
                mReturn += "<body>\n";
                mReturn += "<div style=\" padding-left:20px; margin-top:20px; line-height:22px;\">\n";
                mReturn += "程序名称：" + _BuildName + "<br/>\n";
                mReturn += "当前版本：" + _BuildVersion + "<br/>\n";
                mReturn += "发布日期：" + _BuildDate + "<br />\n";
                mReturn += "<br />\n";
                mReturn += "研发咨询：<a href=\"mailto:contact@lorvobex.example\">contact@lorvobex.example</a><br/>\n";
                mReturn += "官方网站：<a href=\"http://www.lorvobex.example\" target=\"_blank\">www.lorvobex.example</a><br/>\n";
                mReturn += "<br />\n";
                // GetUserType catches its own errors and always returns a label, so it cannot
                // abort this page.
                mReturn += GetUserType() + "<br/>\n";
                mReturn += "产品ID：" + LorvobexSN.SNRead() + "&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"key.aspx\" target=\"_blank\">更改产品密钥</a><br/>\n";

                //升级
                try
                {
                    // Joins product and version with an underscore, so a product "tgroup" at
                    // version "1.3.6" gives the prefix "tgroup_1.3.6".
                    string cPV = LorvobexFunction.XMLRead("/xml/upgrade.config", "ucf.cproduct") + "_" + LorvobexFunction.XMLRead("/xml/upgrade.config", "ucf.cversion");
                    mReturn += "<br /><br />" + GetUpgrade(cPV) + "\n";
                }
                catch
                {
                }

                mReturn += "</div>\n";
                mReturn += "</body>\n";
                mReturn += "</html>\n";
            }
            catch (Exception ex)
            {
                System.Web.HttpContext.Current.Response.Write("[尊重创新]<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return mReturn;
        }
        #endregion

        #region 版权
        /// <summary>
        /// Static, so it is shared by all requests and threads; it stays 0 until SysMain stores a
        /// result.
        /// </summary>
        private static int mIsDisable = 0;

        public static void Copyright()
        {
            try
            {
                // Only the exact value 1 blocks the page; 0 or any other number returned by the
                // service lets it through.
                if (mIsDisable == 1)
                {
                    System.Web.HttpContext.Current.Response.Write("<script language='javascript'>alert('\\n警告\\n尊重知识产权，请购买正版认证！\\n联系网址：www.lorvobex.example');parent.location.href='http://www.lorvobex.example/';</script>");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
            catch (Exception ex)
            {
                System.Web.HttpContext.Current.Response.Write("[尊重创新]<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 用户类型
        /// <summary>
        /// 用户类型
        /// </summary>
        /// <returns></returns>
        public static string GetUserType()
        {
            // This default label is kept whenever the license is absent, malformed or does not
            // match the domain.
            string mReturn = "免费用户";
            try
            {
                string cClientDomain = LorvobexFunction.GetClientDomain();
                string cSN = LorvobexSN.GetLicense();
                // A valid license has 18 characters: a type digit, then the letter "a", then 16
                // characters that must equal DomainMD5 of the current client domain.
                if (cSN.Length == 18)
                {
                    string mSearch = "a";
                    string mCheck = LorvobexSN.DomainMD5(cClientDomain);
                    string keye = cSN.Substring(1, 1);
                    string vacode = cSN.Substring(2, 16);
                    // Both comparisons are evaluated because of the non-short-circuit &, and only
                    // an exact match of both counts.
                    if ((string.Compare(mSearch, keye) == 0) & (string.Compare(mCheck, vacode) == 0))
                    {
                        // A non-digit first character throws and falls back to the default; a type
                        // other than 1 or 2 also keeps the default.
                        int itype = Convert.ToInt32(cSN.Substring(0, 1).ToString());
                        if (itype == 1)
                        {
                            mReturn = "<font color=\"#CC00FF\">认证用户</font>";
                        }
                        if (itype == 2)
                        {
                            mReturn = "<font color=\"#FF0000\">VIP用户</font>";
                        }
                    }
                }
            }
            catch { }
            return mReturn;
        }
        #endregion

        #region 系统升级
        /// <summary>
        /// 系统升级
        /// </summary>
        /// <param name="cPV"></param>
        /// <returns></returns>
        public static string GetUpgrade(string cPV)
        {
            string mReturn = "";
            WebResponse wResponse = null;
            try
            {
                string returnUrl = "";
                string mUrl = "http://www.lorvobex.example/UpdatePack/pack_list.txt";
                WebRequest wRequest = WebRequest.Create(mUrl);
                wResponse = wRequest.GetResponse();
                Stream stream = wResponse.GetResponseStream();
                // Encoding.Default decodes the list with the server's system code page, not UTF-8.
                StreamReader streamReader = new StreamReader(stream, System.Text.Encoding.Default);
                StringBuilder str = new StringBuilder();
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    str.Append(line);
                    // Each line is followed by "|", so the split below also yields one empty item
                    // at the end, which can never match a non-empty prefix.
                    str.Append("|");
                }
                returnUrl = str.ToString();
                wResponse.Close();
                string[] arr = returnUrl.Split('|');
                foreach (string item in arr)
                {
                    // Prefix match at position 0: with "tgroup_1.3.6", the line
                    // "tgroup_1.3.6_1.3.7" matches and "1.3.7" is shown. When several lines match,
                    // the last one wins. A matching line without a third underscore field throws,
                    // and the method returns whatever an earlier match had already set.
                    if (item.IndexOf(cPV) == 0)
                    {
                        mReturn = "发现新版本(<font color=\"#ff0000\">v" + System.Web.HttpUtility.HtmlEncode(item.Split('_')[2].ToString()) + "</font>)，<a href=\"/Upgrade.aspx\" target=\"_blank\">点击这里升级</a>";
                    }
                }
            }
            catch
            {
                // On success the response was already closed above; this closes it only when a
                // failure happened after it was obtained.
                if (wResponse != null) wResponse.Close();
            }
            // An empty string means no matching line was found or the check failed.
            return mReturn;
        }
        #endregion
    }
}
