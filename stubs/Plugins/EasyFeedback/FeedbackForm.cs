// Stand-in for the EasyFeedback asset's in-game feedback form. Its report would go to an outside server (Trello);
// here the form only shows and hides, and a submitted report is written to the log and goes nowhere.
using UnityEngine;

namespace EasyFeedback
{
    public class FeedbackForm : MonoBehaviour
    {
        public static bool IS_VISIBLE;

        public void Show()
        {
            IS_VISIBLE = true;
            gameObject.SetActive(true);
            Debug.Log("Feedback form shown (reports are not sent anywhere).");
        }

        // The form's own Cancel button.
        public void Hide()
        {
            IS_VISIBLE = false;
            gameObject.SetActive(false);
        }

        // The form's own Submit button: the report is logged, not sent.
        public void Submit(string summary, string details)
        {
            Debug.Log("Feedback report (not sent): " + summary + "\n" + details);
            Hide();
        }
    }
}
