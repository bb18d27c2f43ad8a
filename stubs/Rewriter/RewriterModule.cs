// Stand-in for the URL rewriting component the group site was deployed with (registered in Web.config).
// Rules come from /xml/rewriter.config, written by LorvobexHtml.RewriterFile:
// <rewriter><rule><lookfor>regex</lookfor><sendto>target</sendto></rule>...</rewriter>
// The first rule matching Request.Path (case-insensitive) wins; the request's query is appended to the target.
// The file is read again whenever its write time changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace Lorvobex.Rewriter
{
    public class RewriterModule : IHttpModule
    {
        static List<KeyValuePair<Regex, string>> rules = new List<KeyValuePair<Regex, string>>();
        static DateTime rulesTime;
        static readonly object rulesLock = new object();

        public void Init(HttpApplication app)
        {
            app.BeginRequest += (sender, e) => Rewrite(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        static void Rewrite(HttpContext context)
        {
            string path = context.Request.Path;
            foreach (var rule in Rules(context.Server.MapPath("/xml/rewriter.config")))
            {
                Match m = rule.Key.Match(path);
                if (!m.Success) continue;
                string target = m.Result(rule.Value);
                string query = context.Request.Url.Query;
                if (query.Length > 1) target += (target.IndexOf('?') < 0 ? "?" : "&") + query.Substring(1);
                context.RewritePath(target);
                return;
            }
        }

        static List<KeyValuePair<Regex, string>> Rules(string file)
        {
            DateTime time = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
            lock (rulesLock)
            {
                if (time != rulesTime)
                {
                    var list = new List<KeyValuePair<Regex, string>>();
                    if (time != DateTime.MinValue)
                    {
                        var doc = new XmlDocument();
                        doc.Load(file);
                        foreach (XmlNode rule in doc.SelectNodes("/rewriter/rule"))
                            list.Add(new KeyValuePair<Regex, string>(new Regex(rule["lookfor"].InnerText, RegexOptions.IgnoreCase), rule["sendto"].InnerText));
                    }
                    rules = list;
                    rulesTime = time;
                }
                return rules;
            }
        }
    }
}
