/*
 * Shows and edits the metadata in a theme's theme.xml, found by appending "theme.xml" to the tPath
 * request value. The first load puts the id in a label and five other fields in text boxes. The
 * save writes those five back, one XMLUpdate call each, and returns to ThemeShow.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Lorvobex.Blog
{
    public class admin_System_ThemeInfo : System.Web.UI.Page
    {
        protected Label Label1;
        protected TextBox xversion;
        protected TextBox xname;
        protected TextBox xauthor;
        protected TextBox xwebsite;
        protected TextBox xpubdate;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            LorvobexSystem.security_ifrm();
            LorvobexVersion.Copyright();

            if (!IsPostBack)
            {
                string tPath = "";
                if(Request["tPath"] != null)
                {
                    tPath = Request["tPath"].ToString();
                }

                // The id goes to a Label and Button1_Click never writes it, so the id cannot be
                // changed on this page.
                Label1.Text = LorvobexFunction.XMLRead(tPath + "theme.xml", "ftheme.id");
                xversion.Text = LorvobexFunction.XMLRead(tPath + "theme.xml", "ftheme.version");
                xname.Text = LorvobexFunction.XMLRead(tPath + "theme.xml", "ftheme.name");
                xauthor.Text = LorvobexFunction.XMLRead(tPath + "theme.xml", "ftheme.author");
                xwebsite.Text = LorvobexFunction.XMLRead(tPath + "theme.xml", "ftheme.website");
                xpubdate.Text = LorvobexFunction.XMLRead(tPath + "theme.xml", "ftheme.pubdate");
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // tPath is read from the request again on postback, so the posted URL must still carry
            // it.
            string tPath = "";
            if (Request["tPath"] != null)
            {
                tPath = Request["tPath"].ToString();
            }

            string version = xversion.Text.ToString();
            string name = xname.Text.ToString();
            string author = xauthor.Text.ToString();
            string website = xwebsite.Text.ToString();
            string pubdate = xpubdate.Text.ToString();

            // Each field is its own XMLUpdate call, so an exception part way through leaves the
            // earlier fields already written.
            LorvobexFunction.XMLUpdate(tPath + "theme.xml", "ftheme.version", version);
            LorvobexFunction.XMLUpdate(tPath + "theme.xml", "ftheme.name", name);
            LorvobexFunction.XMLUpdate(tPath + "theme.xml", "ftheme.author", author);
            LorvobexFunction.XMLUpdate(tPath + "theme.xml", "ftheme.website", website);
            LorvobexFunction.XMLUpdate(tPath + "theme.xml", "ftheme.pubdate", pubdate);

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，主题信息更新成功！\\n');window.location.href='ThemeShow.aspx';</script>");
        }
    }
}
