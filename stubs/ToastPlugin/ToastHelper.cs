// Stand-in for the ToastPlugin Android toast: the text goes to the Unity log instead of the screen.
using UnityEngine;

namespace ToastPlugin
{
    public class ToastHelper
    {
        public static void ShowToast(string text, bool isLong)
        {
            Debug.Log(text);
        }
    }
}
