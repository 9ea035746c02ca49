/*
 * On form submission, copies the text of the InputField on the same object into the current
 * report's title; opening and closing the form do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback {
    [RequireComponent(typeof(InputField))]
    public class ReportTitle : FormElement {
        public override void FormClosed() {
        }

        public override void FormOpened() {
        }

        public override void FormSubmitted() {
            Form.CurrentReport.Title = GetComponent<InputField>().text;
        }
    }
}
