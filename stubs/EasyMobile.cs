// Stand-in for the EasyMobile plug-in's native dialog (EasyMobile), not the plug-in: the dialog is
// printed through Debug.Log and stays open until the host answers it with a button index.
using System;
using UnityEngine;

namespace EasyMobile
{
    public static class MobileNativeUI
    {
        public static AlertPopup ShowTwoButtonAlert(string title, string message, string button1, string button2)
        {
            Debug.Log("Dialog: " + title + ": " + message + " [" + button1 + "] [" + button2 + "]");
            return AlertPopup.Open = new AlertPopup();
        }
    }

    public class AlertPopup
    {
        /// <summary>The dialog on screen, for the host to answer; null when none is.</summary>
        public static AlertPopup Open { get; internal set; }

        public event Action<int> OnComplete;

        /// <summary>The user presses a button: 0 the first, 1 the second.</summary>
        public void Answer(int button)
        {
            Debug.Log("Dialog: button " + button + " pressed");
            Open = null;
            OnComplete?.Invoke(button);
        }
    }
}
