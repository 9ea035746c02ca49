/*
 * Base of the parts of a feedback form. The FeedbackForm above the element calls it when the form
 * is opened, closed and submitted.
 */
using UnityEngine;

namespace EasyFeedback
{
    public abstract class FormElement : MonoBehaviour
    {
        private FeedbackForm form;

        /// <summary>
        /// The FeedbackForm this element belongs to (found in its parents).
        /// </summary>
        public FeedbackForm Form
        {
            get
            {
                if (form == null)
                {
                    form = GetComponentInParent<FeedbackForm>();
                }
                return form;
            }
        }

        public abstract void FormOpened();

        public abstract void FormClosed();

        public abstract void FormSubmitted();
    }
}
