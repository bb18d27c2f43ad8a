/*
 * Shows the blog's site settings from /xml/webconfig.config in an admin form and saves the edited
 * values back to that file. Page_Load fills the text boxes and picks one radio button per option
 * only on the first GET, so a postback keeps what the admin typed. Button1_Click reads the same
 * controls, turns each radio pair or triple into 0, 1 or 2, and writes every key back. It then
 * calls LorvobexHtml.UpBuild, records the admin folder name and redirects to this page, which
 * reloads the form from the saved values.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Blog
{
    public partial class admin_System_SysConfig : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();    //内框架风险检测
            LorvobexVersion.Copyright();       //版权
            if (!IsPostBack)
            {
                // Only on the first request; on postback the controls keep the user's edits for
                // Button1_Click.
                SiteTitle.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteTitle"));
                SubTitle.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SubTitle"));
                string url = HttpContext.Current.Request.Url.AbsoluteUri.ToString().Replace("/System/SysConfig.aspx", "");
                url = url.Substring(0, url.LastIndexOf("/"));
                string url0 = LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteUrl");
                // An empty stored SiteUrl falls back to the URL derived from the current request.
                if (String.Compare(url0, "") == 0)
                {
                    SiteUrl.Text = url;
                }
                else
                {
                    if (url0.IndexOf(url) > -1)
                    {
                        SiteUrl.Text = url0;
                    }
                    else
                    {
                        SiteUrl.Text = url;
                    }
                }
                SiteKey.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteKey"));
                SiteDes.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.SiteDes"));
                
                ModelPage.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPage"));
                ModelPost.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelPost"));
                ModelCategory.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelCategory"));
                ModelUser.Text = LorvobexFunction.OutputText(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ModelUser"));
                // Each flag is stored as a number; 0 selects the first button of its pair and any
                // other number selects the second. A value that is not numeric makes
                // Convert.ToInt32 throw a FormatException.
                if (Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CreateAuto")) == 0)
                {
                    RadioButton1.Checked = true;
                }
                else
                {
                    RadioButton2.Checked = true;
                }
                if (Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.ExtPic")) == 0)
                {
                    RadioButton10.Checked = true;
                }
                else
                {
                    RadioButton11.Checked = true;
                }
                if (Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.PostAudit")) == 0)
                {
                    RadioButton3.Checked = true;
                }
                else
                {
                    RadioButton4.Checked = true;
                }
                if (Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.CommentAudit")) == 0)
                {
                    RadioButton5.Checked = true;
                }
                else
                {
                    RadioButton6.Checked = true;
                }
                // RegisterType has three states: 0 selects RadioButton7, 1 selects RadioButton8,
                // and any other number selects RadioButton9.
                if (Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.RegisterType")) == 0)
                {
                    RadioButton7.Checked = true;
                }
                else if (Convert.ToInt32(LorvobexFunction.XMLRead("/xml/webconfig.config", "configuration.RegisterType")) == 1)
                {
                    RadioButton8.Checked = true;
                }
                else
                {
                    RadioButton9.Checked = true;
                }
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Every text value passes through InputText before it is stored, and Page_Load passes
            // it through OutputText when showing it again.
            string sitetitle = LorvobexFunction.InputText(SiteTitle.Text.ToString());
            string subtitle = LorvobexFunction.InputText(SubTitle.Text.ToString());
            string siteurl = LorvobexFunction.InputText(SiteUrl.Text.ToString());
            string sitekey = LorvobexFunction.InputText(SiteKey.Text.ToString());
            string sitedes = LorvobexFunction.InputText(SiteDes.Text.ToString());
            string modelpage = LorvobexFunction.InputText(ModelPage.Text.ToString());
            string modelpost = LorvobexFunction.InputText(ModelPost.Text.ToString());
            string modelcategory = LorvobexFunction.InputText(ModelCategory.Text.ToString());
            string modeluser = LorvobexFunction.InputText(ModelUser.Text.ToString());

            //---替换关键词分隔符---
            sitekey = sitekey.Replace("、", ",");
            // Replaces both the ideographic enumeration comma and the full-width comma with an
            // ASCII comma, so "a、b，c" is saved as "a,b,c".
            sitekey = sitekey.Replace("，", ",");

            // Each flag defaults to 0 and becomes 1 only when the second button of its pair is
            // checked, which matches how Page_Load reads it back.
            int createauto = 0;
            if (RadioButton2.Checked)
            {
                createauto = 1;
            }
            int extpic = 0;
            if (RadioButton11.Checked)
            {
                extpic = 1;
            }
            int postaudit = 0;
            if (RadioButton4.Checked)
            {
                postaudit = 1;
            }
            int commentaudit = 0;
            if (RadioButton6.Checked)
            {
                commentaudit = 1;
            }
            int registertype = 0;
            if (RadioButton8.Checked)
            {
                registertype = 1;
            }
            // Checked after RadioButton8, so if both were checked, 2 would win.
            if (RadioButton9.Checked)
            {
                registertype = 2;
            }

            // Each key is written by its own XMLUpdate call, so a failure partway leaves the
            // earlier keys already changed.
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SiteTitle", sitetitle);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SubTitle", subtitle);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SiteUrl", siteurl);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SiteKey", sitekey);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.SiteDes", sitedes);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ModelPage", modelpage);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ModelPost", modelpost);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ModelCategory", modelcategory);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ModelUser", modeluser);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.CreateAuto", createauto.ToString());
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.ExtPic", extpic.ToString());
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.PostAudit", postaudit.ToString());
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.CommentAudit", commentaudit.ToString());
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.RegisterType", registertype.ToString());
            // Runs after every setting is written, so it works from the new values.
            LorvobexHtml.UpBuild();        //生成静态包

            string url = HttpContext.Current.Request.Url.AbsoluteUri.ToString().Replace("/System/SysConfig.aspx", "");
            url = url.Substring(url.LastIndexOf("/") + 1);
            LorvobexFunction.XMLUpdate("/xml/webconfig.config", "configuration.AdminPath", url.ToString());
            
            // The redirect loads the page as a fresh GET, so Page_Load shows the values just
            // saved.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，博客设置更新成功！\\n');window.location.href='SysConfig.aspx';</script>");
        }
}
}
