/*
 * Moves focus between InputFields with the keyboard. Tab, with neither Shift key held, goes to
 * Next, and Shift+Tab goes to Previous. Both work only while this object's own InputField has
 * focus.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback
{
    public class TabNext : MonoBehaviour {
        // set this in the inspector
        public InputField Next;
        public InputField Previous;

        /// <summary>
        /// Requires an InputField on this GameObject, because GetComponent is called on every
        /// frame.
        /// </summary>
        void Update() {
            if (Next != null && GetComponent<InputField>().isFocused && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.Tab)) {
                // The current field is deactivated before the next one is selected and activated,
                // so only one field takes typed input.
                GetComponent<InputField>().DeactivateInputField();
                Next.Select();
                Next.ActivateInputField();
            }
            else if (Previous != null && GetComponent<InputField>().isFocused)
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    if (Input.GetKeyDown(KeyCode.Tab))
                    {
                        GetComponent<InputField>().DeactivateInputField();
                        Previous.Select();
                        Previous.ActivateInputField();
                    }
                }
            }
        }
    }
}
