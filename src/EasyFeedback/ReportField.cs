/*
 * On form submission, puts the text of the InputField on the same object into the current
 * report as the section SectionTitle at SortOrder; opening and closing the form do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback {
    [RequireComponent(typeof(InputField))]
    public class ReportField : FormField {
        public override void FormClosed() {
        }

        public override void FormOpened() {
        }

        public override void FormSubmitted() {
            Form.CurrentReport.AddSection(SectionTitle, SortOrder).SetText(GetComponent<InputField>().text);
        }
    }
}
