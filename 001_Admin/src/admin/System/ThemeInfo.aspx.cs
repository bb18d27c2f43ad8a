/*
 * Shows and edits the metadata held in a theme's theme.xml. Both handlers take a folder prefix
 * from the tPath request value and append theme.xml to it, so tPath must end with a separator. For
 * example, "/theme/blue/" gives "/theme/blue/theme.xml", and with no tPath the bare name theme.xml
 * is used. The first load fills the id label and the name, author, website and pubdate boxes from
 * the qtheme.* nodes. The button writes the four editable boxes back and returns to
 * ThemeShow.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Lorvobex.Group
{
    public partial class admin_System_ThemeInfo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();


            // Filling the boxes only on the first request keeps posted edits from being
            // overwritten before Button1_Click reads them.
            if (!IsPostBack)
            {

                string xfile = "";
                if (Request["tPath"] != null)
                {
                    xfile = Request["tPath"].ToString();
                }

                Label1.Text = LorvobexFunction.XMLRead(xfile + "theme.xml", "qtheme.id");
                xname.Text = LorvobexFunction.XMLRead(xfile + "theme.xml", "qtheme.name");
                xauthor.Text = LorvobexFunction.XMLRead(xfile + "theme.xml", "qtheme.author");
                xwebsite.Text = LorvobexFunction.XMLRead(xfile + "theme.xml", "qtheme.website");
                xpubdate.Text = LorvobexFunction.XMLRead(xfile + "theme.xml", "qtheme.pubdate");
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            string xfile = "";
            if (Request["tPath"] != null)
            {
                xfile = Request["tPath"].ToString();
            }


            string namestr = xname.Text.ToString();
            string authorstr = xauthor.Text.ToString();
            string websitestr = xwebsite.Text.ToString();
            string pubdatestr = xpubdate.Text.ToString();



            // qtheme.id is never written back, so the id stays as it was read.
            LorvobexFunction.XMLUpdate(xfile + "theme.xml", "qtheme.name", namestr);
            LorvobexFunction.XMLUpdate(xfile + "theme.xml", "qtheme.author", authorstr);
            LorvobexFunction.XMLUpdate(xfile + "theme.xml", "qtheme.website", websitestr);
            LorvobexFunction.XMLUpdate(xfile + "theme.xml", "qtheme.pubdate", pubdatestr);

            Response.Write("<script language='javascript'>alert('" + @"\n" + @"提示：" + @"\n" + @"\n" + "恭喜您，主题信息更新成功！" + @"\n" + "');window.location.href='ThemeShow.aspx';</script>");


        }
    }
}
