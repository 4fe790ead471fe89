/*
 * Shows a native two-button exit confirmation whenever the Escape key (the Android back button) is
 * released, and quits the application if the first button is chosen.
 */
using UnityEngine;
using EasyMobile;

public class AndroidBackButtonHandler : MonoBehaviour
{
    [Header("Exit Confirmation Dialog")]
    public string title = "Exit Game";
    public string message = "Are you sure you want to exit?";
    public string yesButton = "Yes";
    public string noButton = "No";

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            var alert = MobileNativeUI.ShowTwoButtonAlert(title, message, yesButton, noButton);

            // Nothing is subscribed when the alert call returns null, so the key press then has no
            // effect.
            if (alert != null)
            {
                // The callback receives the index of the pressed button.
                alert.OnComplete += (int button) =>
                {
                    switch (button)
                    {
                        // "Yes" button is pressed
                        case 0:
                            Application.Quit();
                            break;

                        // "No" button is pressed
                        case 1:
                            break;
                    }
                };
            }
        }
    }
}
