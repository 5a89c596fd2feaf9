using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ZalraRen.Service
{
    /// <summary>
    /// A process definition of the workflow engine, one file App_Data/Workflow/&lt;ProcessDefCode&gt;.xml:
    /// &lt;Process Id Name&gt; with &lt;Activity Id Name Performer Form [End="true"]&gt; (the first one starts the
    /// process) and &lt;Transition From To [Condition]&gt;. A performer is "starter", "role:&lt;TRoleOID&gt;",
    /// "user:&lt;TUserOID&gt;" or "context:&lt;name&gt;" (user ids in a process variable), several joined by ";".
    /// A condition is "name op value" (op = != &gt; &gt;= &lt; &lt;=) clauses joined by " and ", on the process context.
    /// </summary>
    public class WfProcessDef
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<WfActivityDef> Activities { get; set; }
        public List<WfTransitionDef> Transitions { get; set; }

        static string folder;
        /// <summary>Where the definition files are (the web's App_Data/Workflow unless set).</summary>
        public static string Folder
        {
            get { return folder ?? Path.Combine(System.Web.HttpRuntime.AppDomainAppPath ?? "", "App_Data", "Workflow"); }
            set { folder = value; }
        }

        /// <summary>The definition with this code, or null when there is none.</summary>
        public static WfProcessDef Load(string code)
        {
            if (string.IsNullOrEmpty(code) || !Regex.IsMatch(code.Trim(), "^[A-Za-z0-9_]+$")) return null;
            string file = Path.Combine(Folder, code.Trim() + ".xml");
            return File.Exists(file) ? Parse(File.ReadAllText(file)) : null;
        }

        public static WfProcessDef Parse(string xml)
        {
            var root = XDocument.Parse(xml).Root;
            return new WfProcessDef
            {
                Id = (string)root.Attribute("Id"),
                Name = (string)root.Attribute("Name"),
                Activities = root.Elements("Activity").Select(a => new WfActivityDef
                {
                    Id = (string)a.Attribute("Id"),
                    Name = (string)a.Attribute("Name"),
                    Performer = (string)a.Attribute("Performer") ?? "",
                    Form = (string)a.Attribute("Form") ?? "",
                    End = (string)a.Attribute("End") == "true"
                }).ToList(),
                Transitions = root.Elements("Transition").Select(t => new WfTransitionDef
                {
                    From = (string)t.Attribute("From"),
                    To = (string)t.Attribute("To"),
                    Condition = (string)t.Attribute("Condition") ?? ""
                }).ToList()
            };
        }

        public WfActivityDef Start { get { return Activities.First(); } }

        public WfActivityDef Activity(string id)
        {
            return Activities.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// Where a finished activity goes: the target of its first transition whose condition holds on the
        /// context; null (the process ends) when it has none or the target is an end activity.
        /// </summary>
        public WfActivityDef Next(string fromActId, IDictionary<string, string> context)
        {
            var t = Transitions.FirstOrDefault(x => x.From == fromActId && Holds(x.Condition, context));
            var to = t == null ? null : Activity(t.To);
            return to == null || to.End ? null : to;
        }

        /// <summary>Where a return goes: the named activity, else the previous one; an error when that is no activity of the process.</summary>
        public WfActivityDef BackTo(string targetActDefId, string previousActDefId)
        {
            string id = string.IsNullOrWhiteSpace(targetActDefId) ? previousActDefId : targetActDefId.Trim();
            if (string.IsNullOrEmpty(id)) throw new Exception("没有可回退的环节");
            var act = Activity(id);
            if (act == null || act.End) throw new Exception("流程中没有环节" + id);
            return act;
        }

        public static bool Holds(string condition, IDictionary<string, string> context)
        {
            if (string.IsNullOrWhiteSpace(condition)) return true;
            foreach (var clause in Regex.Split(condition, @"\s+and\s+"))
            {
                var m = Regex.Match(clause, @"^\s*(\w+)\s*(!=|>=|<=|=|>|<)\s*(.*?)\s*$");
                if (!m.Success) throw new FormatException("流程条件无法识别: " + clause);
                string left;
                if (!context.TryGetValue(m.Groups[1].Value, out left)) left = "";
                string op = m.Groups[2].Value, right = m.Groups[3].Value;
                decimal l, r;
                int cmp = decimal.TryParse(left, NumberStyles.Number, CultureInfo.InvariantCulture, out l) && decimal.TryParse(right, NumberStyles.Number, CultureInfo.InvariantCulture, out r)
                    ? l.CompareTo(r) : string.CompareOrdinal(left.Trim(), right);
                bool ok = op == "=" ? cmp == 0 : op == "!=" ? cmp != 0 : op == ">" ? cmp > 0 : op == ">=" ? cmp >= 0 : op == "<" ? cmp < 0 : cmp <= 0;
                if (!ok) return false;
            }
            return true;
        }
    }

    public class WfActivityDef
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Performer { get; set; }
        public string Form { get; set; }
        public bool End { get; set; }
    }

    public class WfTransitionDef
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Condition { get; set; }
    }
}
