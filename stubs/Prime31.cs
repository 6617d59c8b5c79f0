// Stands in for Prime31's Etcetera plug-in for Android (EtceteraAndroid, EtceteraAndroidManager): native
// alerts and web views. Nothing is drawn: what is open is kept, newest last, and shown in the screen
// dump. The device answers with `answer BUTTON TEXT` (the newest alert with that button closes and
// alertButtonClickedEvent gets the text) or `cancel` (Android's back button: the newest alert closes
// with alertCancelledEvent, or the newest web view closes). Host.Reset closes all.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        // A screen line and, for an alert, its buttons (null for a web view).
        static readonly List<(string Line, string[] Buttons)> open = new List<(string, string[])>();

        [ModuleInitializer]
        internal static void Init()
        {
            Host.OnReset += open.Clear;
            Host.ScreenExtras.Add(() => open.Select(o => o.Line).ToList());
            Device.Commands["answer"] = Answer;
            Device.Commands["cancel"] = _ => Cancel();
        }

        public static void showAlert(string title, string message, string positiveButton)
        {
            ShowAlert(title, message, positiveButton);
        }

        public static void showAlert(string title, string message, string positiveButton, string negativeButton)
        {
            ShowAlert(title, message, positiveButton, negativeButton);
        }

        public static void showWebView(string url)
        {
            open.Add(("web view: " + url, null));
        }

        static void ShowAlert(string title, string message, params string[] buttons)
        {
            open.Add(("alert: " + title + ": " + message + " " + string.Join(" ", buttons.Select(b => "[" + b + "]")), buttons));
        }

        static void Answer(string button)
        {
            int i = open.FindLastIndex(o => o.Buttons != null && o.Buttons.Contains(button));
            if (i < 0)
            {
                throw new ArgumentException("no open alert has a button '" + button + "'");
            }
            open.RemoveAt(i);
            EtceteraAndroidManager.RaiseButtonClicked(button);
        }

        static void Cancel()
        {
            if (open.Count == 0)
            {
                throw new ArgumentException("no alert or web view is open");
            }
            bool alert = open[open.Count - 1].Buttons != null;
            open.RemoveAt(open.Count - 1);
            if (alert)
            {
                EtceteraAndroidManager.RaiseCancelled();
            }
        }
    }

    // The handlers stay subscribed across Host.Reset, as the game's static subscribers do.
    public static class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;

        public static event Action alertCancelledEvent;

        // A handler's exception is reported, as Unity logs it; then a frame runs.
        internal static void RaiseButtonClicked(string button)
        {
            Raise(() => alertButtonClickedEvent?.Invoke(button));
        }

        internal static void RaiseCancelled()
        {
            Raise(() => alertCancelledEvent?.Invoke());
        }

        static void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception e)
            {
                Engine.Report("EtceteraAndroidManager: " + e);
            }
            Host.Frame();
        }
    }
}
