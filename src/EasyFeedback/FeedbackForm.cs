/*
 * The feedback form. Show starts a new report and opens the form, Hide closes it, and Submit lets
 * every FormElement fill in the report, posts it to the board service as a card (its name the
 * report's title, its desc the report's sections) and closes the form. Each step calls all the
 * FormElements under the form.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace EasyFeedback
{
    public class FeedbackForm : MonoBehaviour
    {
        [Tooltip("URL of the board service that reports are posted to as cards; empty posts nothing")]
        [SerializeField]
        private string boardURL = string.Empty;

        /// <summary>
        /// The report being filled in.
        /// </summary>
        public Report CurrentReport { get; private set; } = new Report();

        public void Show()
        {
            CurrentReport = new Report();
            foreach (FormElement element in GetComponentsInChildren<FormElement>(true))
            {
                element.FormOpened();
            }
        }

        public void Hide()
        {
            foreach (FormElement element in GetComponentsInChildren<FormElement>(true))
            {
                element.FormClosed();
            }
        }

        public void Submit()
        {
            foreach (FormElement element in GetComponentsInChildren<FormElement>(true))
            {
                element.FormSubmitted();
            }

            if (!string.IsNullOrEmpty(boardURL))
            {
                WWWForm card = new WWWForm();
                card.AddField("name", CurrentReport.Title);
                card.AddField("desc", CurrentReport.ToString());
                StartCoroutine(new AsyncWebRequest().Post(boardURL, card, OnReportPosted));
            }

            Hide();
        }

        private void OnReportPosted(UnityWebRequest request, Exception exception)
        {
            if (exception != null || request.isError)
            {
                Debug.LogWarning("FeedbackForm: Unable to post the report: " + (exception != null ? exception.Message : request.error));
            }
        }
    }
}
