/*
 * A feedback report: its title and its sections. ToString renders the sections in SortOrder
 * (lowest first; equal orders keep the order they were added in).
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EasyFeedback
{
    public class Report
    {
        private readonly List<ReportSection> sections = new List<ReportSection>();

        public string Title = string.Empty;

        /// <summary>
        /// Gets the section with this title, adding it with this sort order if the report has none.
        /// </summary>
        public ReportSection AddSection(string title, int sortOrder = 0)
        {
            ReportSection section = sections.Find(s => s.Title == title);
            if (section == null)
            {
                section = new ReportSection(title, sortOrder);
                sections.Add(section);
            }
            return section;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ReportSection section in sections.OrderBy(s => s.SortOrder))
            {
                sb.Append(section);
            }
            return sb.ToString();
        }
    }
}
