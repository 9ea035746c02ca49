/*
 * Holds one titled block of report text that callers build up piece by piece. ToString renders it
 * as a markdown heading followed by the body; for example, title "System" with body "OS" becomes
 * "### System", a newline, "OS", then two newlines. SortOrder is stored here for callers to order
 * sections by.
 */
using System.Text;

namespace EasyFeedback
{
   public class ReportSection
   {
        string title;
        StringBuilder sectionText;
        public int SortOrder;

        public string Title { get { return title; } }

        public ReportSection(string title, int sortOrder = 0)
        {
            this.title = title;
            this.SortOrder = sortOrder;
            this.sectionText = new StringBuilder();
        }

        /// <summary>
        /// This overload leaves SortOrder at its default of 0.
        /// </summary>
        public ReportSection(string title, string text)
        {
            this.title = title;
            this.sectionText = new StringBuilder(text);
        }

        public void Append(string text)
        {
            sectionText.Append(text);
        }

        public void AppendLine(string line)
        {
            sectionText.AppendLine(line);
        }

        /// <summary>
        /// Replaces the body entirely instead of appending to it.
        /// </summary>
        public void SetText(string text)
        {
            this.sectionText = new StringBuilder(text);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("### " + title);
            sb.AppendLine(sectionText.ToString());
            return sb.ToString();
        }
    }
}
